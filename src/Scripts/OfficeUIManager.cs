/*
 * Drives the office HUD, the pause panel and the final panel. Awake makes this component the
 * static Instance, hides the pause and final panels, and wires each button either to
 * OfficeShiftManager (TogglePause, or StartShift(0)) or to quitting. Update polls
 * OfficeShiftManager every frame for the level name and chase state, and shows them in the HUD
 * labels.
 */
using UnityEngine;
using UnityEngine.UI;

public class OfficeUIManager : MonoBehaviour
{
    [Header("Панели интерфейса")]
    public GameObject hudPanel;
    public GameObject pauseMenuPanel;
    public GameObject finalMenuPanel;

    [Header("Элементы управления и текста")]
    public Text statusLabel;
    public Text shiftTitleLabel;
    public Text finalTitleText;
    public Button resumeButton;
    public Button pauseQuitButton;
    public Button restartButton;
    public Button finalQuitButton;

    public static OfficeUIManager Instance { get; private set; }

    private void Awake()
    {
        Instance = this;

        if (pauseMenuPanel != null) pauseMenuPanel.SetActive(false);
        if (finalMenuPanel != null) finalMenuPanel.SetActive(false);

        if (resumeButton != null)
        {
            // Runtime listeners are cleared before one is added, so a click never runs a handler
            // twice if one was already attached in code.
            resumeButton.onClick.RemoveAllListeners();
            resumeButton.onClick.AddListener(() => {
                if (OfficeShiftManager.Instance != null) OfficeShiftManager.Instance.TogglePause();
            });
        }

        if (pauseQuitButton != null)
        {
            pauseQuitButton.onClick.RemoveAllListeners();
            pauseQuitButton.onClick.AddListener(QuitGame);
        }

        if (restartButton != null)
        {
            restartButton.onClick.RemoveAllListeners();
            restartButton.onClick.AddListener(() => {
                // Restart hides the final panel itself, then starts the shift again from level
                // index 0.
                if (finalMenuPanel != null) finalMenuPanel.SetActive(false);
                if (OfficeShiftManager.Instance != null) OfficeShiftManager.Instance.StartShift(0);
            });
        }

        if (finalQuitButton != null)
        {
            finalQuitButton.onClick.RemoveAllListeners();
            finalQuitButton.onClick.AddListener(QuitGame);
        }
    }

    public void ShowPauseMenu(bool show)
    {
        if (pauseMenuPanel != null) pauseMenuPanel.SetActive(show);
    }

    public void ShowFinalMenu(bool show, string titleText = "")
    {
        if (finalMenuPanel != null)
        {
            finalMenuPanel.SetActive(show);
            // An empty or omitted title leaves the previous text in place.
            if (finalTitleText != null && !string.IsNullOrEmpty(titleText)) finalTitleText.text = titleText;
        }
    }

    private void Update()
    {
        if (OfficeShiftManager.Instance != null)
        {
            // This is rewritten each frame, so the label follows level changes with no event
            // needed.
            if (shiftTitleLabel != null) shiftTitleLabel.text = OfficeShiftManager.Instance.CurrentLevel.levelName;
            
            if (statusLabel != null)
            {
                bool chases = OfficeShiftManager.Instance.IsBossWatchingOrChasing;
                // The red colour tag shows only if the Text has rich text enabled.
                statusLabel.text = chases ? "<color=#ff4444>СТАТУС: ПОГОНЯ!</color>" : "СТАТУС: РАБОТА";
            }
        }
    }

    private void QuitGame()
    {
        // Application.Quit does nothing when run inside the Unity Editor.
        Application.Quit();
    }
}
