/*
 * Runs the 3D office loop over three shifts. Start begins the first shift, and the prologue
 * dialogue with the corridor boss unlocks the computer. Sitting down loads the card mini-game
 * scene additively, and the mini-game reports back through OnMiniGameFinished, which either marks
 * the shift complete or counts a mistake that can switch the boss from watching the window to
 * chasing the player. Leaving by the exit door or by a called elevator advances to the next shift
 * behind a black-screen fade, or ends the game with a victory menu; being caught ends it with a
 * game-over menu. Update drives timers, prompts and boss movement every frame, gated by the shared
 * pause, finished and dialogue flags.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Единый игровой оркестратор 3D-части: переходы из коридора в офис, лифт,
/// подсказки, погоня босса, финальное меню.
/// </summary>
public class OfficeShiftManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; a second manager that wakes while another is registered destroys its own
    /// object, so the first one to wake stays the instance.
    /// </summary>
    public static OfficeShiftManager Instance { get; private set; }

    /// <summary>
    /// A shift starts in PrologueCorridor, moves to WatchingWindow when the prologue dialogue ends,
    /// and moves to Chasing when mistakes exceed the shift's limit. AdvanceOrFinishGame puts it
    /// back to PrologueCorridor.
    /// </summary>
    public enum BossState
    {
        PrologueCorridor,
        WatchingWindow,
        Chasing
    }

    [Header("Аудио Система")]
    public AudioSource backgroundAudioSource;
    public AudioSource chaseAudioSource;
    public AudioSource pcMusicAudioSource;
    public AudioClip defaultRoomMusic;
    public AudioClip pcWorkMusic;
    /// <summary>
    /// One entry is picked at random each time a chase starts; if the picked entry is null, no
    /// chase music plays.
    /// </summary>
    public AudioClip[] chaseMusicVariants;

    [Header("Ссылки на игрока и сцену ПК")]
    public HorrorRoomPlayer player;
    public Transform playerSpawnPoint;

    /// <summary>
    /// Loaded additively and later unloaded by this name, so it must match a scene included in the
    /// build.
    /// </summary>
    public string miniGameSceneName = "Main";

    [Header("Объекты в 3D-комнате")]
    public Transform exitDoor;
    public Transform elevator;
    /// <summary>
    /// When this is null, the prologue counts as already done on every shift start.
    /// TriggerBossChase also falls back to it as the chaser.
    /// </summary>
    public GameObject bossCorridorObject;
    /// <summary>
    /// Its Awake position becomes the rest point that the window boss is reset to and sways around.
    /// </summary>
    public Transform bossWindowTransform;
    public Transform bossChaserTransform;
    /// <summary>
    /// Sets where the chaser appears and the fixed height it runs at.
    /// </summary>
    public Transform bossChaseSpawnPoint;

    [Header("Настройки Босса")]
    public float catchDistance = 1.35f;

    /// <summary>
    /// Captured once in Awake, before anything moves the window boss.
    /// </summary>
    private Vector3 initialBossWindowPos;

    [Header("Кастомные Спрайты Босса")]
    public SpriteRenderer bossSpriteRenderer;
    public Sprite normalBossSprite;
    public Sprite angryBossSprite;

    [Header("UI Canvas элементы (Панели и Текст)")]
    public GameObject hudStatusPanel;
    public Text shiftTitleLabel;
    public Text statusLabel;
    public GameObject bossPromptPanel;

    public GameObject dialoguePanel;
    public Text dialogueTextUI;

    public GameObject thoughtPanel;
    public Text thoughtTextUI;

    /// <summary>
    /// Shown after the prologue until the player first sits at the computer, and never during a
    /// chase.
    /// </summary>
    public GameObject pcPointerUI;

    [Header("Панель взаимодействия с объектами ([ E ])")]
    public GameObject interactionPromptPanel;
    public Text interactionPromptText;

    [Header("UI Меню Паузы (Escape)")]
    public GameObject pauseMenuPanel;
    public Button resumeButton;
    public Button pauseQuitButton;

    [Header("UI Финала (Победа / Поражение)")]
    public GameObject finalMenuPanel;
    public Text finalTitleText;
    public Button restartButton;
    public Button quitButton;

    [Header("Экраны загрузки / переходов")]
    public CanvasGroup blackScreenCanvasGroup;
    public Text blackScreenCenterTextUI;

    [Header("Настройка уровней (Смен) - 3 Этапа")]
    public ShiftLevel[] levels = new ShiftLevel[]
    {
        new ShiftLevel { levelName = "Смена 1", cardsPerShift = 20, upkeepAttention = 2, upkeepMoney = 2, maxMistakesBeforeAggro = 1, bossChaseSpeed = 2.2f, elevatorWaitTime = 5f },
        new ShiftLevel { levelName = "Смена 2", cardsPerShift = 23, upkeepAttention = 3, upkeepMoney = 3, maxMistakesBeforeAggro = 1, bossChaseSpeed = 2.6f, elevatorWaitTime = 6f },
        new ShiftLevel { levelName = "Смена 3", cardsPerShift = 25, upkeepAttention = 4, upkeepMoney = 4, maxMistakesBeforeAggro = 0, bossChaseSpeed = 3.0f, elevatorWaitTime = 7f }
    };

    /// <summary>
    /// Public and may hold any value; StartShift and CurrentLevel clamp it before they use it.
    /// </summary>
    public int currentLevelIndex = 0;

    /// <summary>
    /// Set only by a successful mini-game. It unlocks the door and elevator and blocks sitting down
    /// again.
    /// </summary>
    private bool shiftCompleted = false;
    private int mistakesCount = 0;
    private bool metBossInPrologue = false;
    /// <summary>
    /// Decides whether the locked door reports "day not started" or the unmet card quota, and
    /// whether the PC pointer shows.
    /// </summary>
    private bool hasSatAtComputerOnce = false;
    private bool inDialogue = false;
    /// <summary>
    /// Written from outside through SetPlayerInDialogueZone and only acted on before the prologue
    /// is done.
    /// </summary>
    private bool playerInRangeToTalk = false;

    /// <summary>
    /// dialogueStep indexes this array; advancing past the last line ends the dialogue.
    /// </summary>
    private readonly string[] prologueDialogueLines = new string[]
    {
        "БОСС: Опять опаздываешь! Давай работай, отработай смену до конца! (Нажми E / ЛКМ)",
        "БОСС: Марш за компьютер! Выполни полную дневную норму карточек за один раз — тогда пойдёшь домой",
        "БОСС: Я слежу за тобой через окно. Ошибёшься — пощады не жди!"
    };

    private readonly string[] workingBossLines = new string[]
    {
        "БОСС: Чего отвлекаешься? Работай за компьютером!",
        "БОСС: Я слежу за каждым твоим кликом. Не подводи компанию!",
        "БОСС: Норма карточек сама себя не выполнит. Живей!"
    };

    private readonly string[] angryBossLines = new string[]
    {
        "БОСС: Ты издеваешься?! Опять ошибка в отчете! Ещё одна оплошность — и побежишь от меня!",
        "БОСС: Бесполезный работник! Исправляй показатели немедленно!",
        "БОСС: Моё терпение лопнуло! Быстро за работу за ПК!"
    };

    /// <summary>
    /// Index of the prologue line currently shown; reset to 0 on every shift start and dialogue
    /// start.
    /// </summary>
    private int dialogueStep = 0;

    private BossState bossState = BossState.PrologueCorridor;

    /// <summary>
    /// The elevator goes through three states: not called, called with elevatorTimer counting down,
    /// and ready once the timer reaches zero.
    /// </summary>
    private bool elevatorCalled = false;
    private bool elevatorReady = false;
    private float elevatorTimer = 0f;

    /// <summary>
    /// Counts down only outside dialogue; reaching zero fades the current thought out.
    /// </summary>
    private float subtitleTimer = 0f;
    /// <summary>
    /// Guards against loading the mini-game twice, and disables the Escape pause while the PC scene
    /// is open.
    /// </summary>
    private bool miniGameLoaded = false;

    /// <summary>
    /// One debounce timestamp shared by the door and the elevator. Uses unscaled time, so any use
    /// of either blocks both for 0.2 s.
    /// </summary>
    private float lastInteractTime = -1f;
    /// <summary>
    /// Set by the victory and game-over routines; stops Update logic and the Escape pause until
    /// StartShift or a restart clears it.
    /// </summary>
    private bool gameIsFinished = false;
    private bool isPaused = false;

    /// <summary>
    /// Created in Awake. They stay null when their panel is missing, and SetPanelVisible then
    /// switches the panel on or off directly.
    /// </summary>
    private CanvasGroup dialogueCanvasGroup;
    private CanvasGroup thoughtCanvasGroup;
    private CanvasGroup interactionCanvasGroup;

    /// <summary>
    /// One slot per fading panel, so a new fade can stop the previous one instead of two coroutines
    /// fighting over the same alpha.
    /// </summary>
    private Coroutine interactionFadeRoutine;
    private Coroutine thoughtFadeRoutine;
    private Coroutine dialogueFadeRoutine;

    /// <summary>
    /// The clamp keeps an out-of-range currentLevelIndex on the first or last shift. It assumes
    /// levels holds at least one entry.
    /// </summary>
    public ShiftLevel CurrentLevel
    {
        get
        {
            return levels[Mathf.Clamp(currentLevelIndex, 0, levels.Length - 1)];
        }
    }

    public bool IsBossWatchingOrChasing
    {
        get { return bossState == BossState.WatchingWindow || bossState == BossState.Chasing; }
    }

    /// <summary>
    /// Registers the singleton, prepares the fading panels hidden, hides the menus, records the
    /// window boss rest point, and binds the buttons. RemoveAllListeners clears listeners added at
    /// runtime, so handlers are not stacked.
    /// </summary>
    private void Awake()
    {
        // The duplicate returns before touching Instance, UI or buttons, so the registered
        // manager's setup is left intact.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;

        dialogueCanvasGroup = SetupCanvasGroup(dialoguePanel);
        thoughtCanvasGroup = SetupCanvasGroup(thoughtPanel);
        interactionCanvasGroup = SetupCanvasGroup(interactionPromptPanel);

        if (finalMenuPanel != null) finalMenuPanel.SetActive(false);
        if (pauseMenuPanel != null) pauseMenuPanel.SetActive(false);
        if (bossPromptPanel != null) bossPromptPanel.SetActive(false);
        if (pcPointerUI != null) pcPointerUI.SetActive(false);

        if (bossWindowTransform != null)
        {
            initialBossWindowPos = bossWindowTransform.position;
        }

        if (resumeButton != null)
        {
            resumeButton.onClick.RemoveAllListeners();
            resumeButton.onClick.AddListener(TogglePause);
        }
        if (pauseQuitButton != null)
        {
            pauseQuitButton.onClick.RemoveAllListeners();
            pauseQuitButton.onClick.AddListener(QuitGame);
        }
        if (restartButton != null)
        {
            restartButton.onClick.RemoveAllListeners();
            restartButton.onClick.AddListener(OnRestartButtonClicked);
        }
        if (quitButton != null)
        {
            quitButton.onClick.RemoveAllListeners();
            quitButton.onClick.AddListener(QuitGame);
        }
    }

    /// <summary>
    /// Makes sure the panel has a CanvasGroup for alpha fades, then starts it fully transparent and
    /// inactive.
    /// </summary>
    private CanvasGroup SetupCanvasGroup(GameObject panel)
    {
        if (panel == null) return null;
        CanvasGroup cg = panel.GetComponent<CanvasGroup>();
        if (cg == null)
        {
            cg = panel.AddComponent<CanvasGroup>();
        }
        cg.alpha = 0f;
        panel.SetActive(false);
        return cg;
    }

    /// <summary>
    /// Runs after every Awake, so the singleton and canvas groups are ready before the first shift
    /// starts.
    /// </summary>
    private void Start()
    {
        if (player == null)
        {
            player = FindObjectOfType<HorrorRoomPlayer>();
        }

        SpawnPlayerAtPoint();
        StartShift(0);

        if (bossCorridorObject == null)
        {
            metBossInPrologue = true;
        }
    }

    private void SpawnPlayerAtPoint()
    {
        if (player != null && playerSpawnPoint != null)
        {
            player.TeleportTo(playerSpawnPoint.position, playerSpawnPoint.rotation);
        }
    }

    /// <summary>
    /// Resets all per-shift state and then fades in from black showing the shift name. It is called
    /// by Start for the first shift and by NextShiftRoutine after a completed one. It also clears
    /// pause, time scale and the final menu, so it works after a fade-out too.
    /// </summary>
    public void StartShift(int levelIdx)
    {
        gameIsFinished = false;
        isPaused = false;
        Time.timeScale = 1f;

        if (finalMenuPanel != null) finalMenuPanel.SetActive(false);
        if (pauseMenuPanel != null) pauseMenuPanel.SetActive(false);

        // Example: StartShift(5) with three levels clamps to index 2, the last shift.
        currentLevelIndex = Mathf.Clamp(levelIdx, 0, levels.Length - 1);
        shiftCompleted = false;
        mistakesCount = 0;
        metBossInPrologue = bossCorridorObject == null;
        hasSatAtComputerOnce = false;
        inDialogue = false;
        playerInRangeToTalk = false;
        dialogueStep = 0;

        elevatorCalled = false;
        elevatorReady = false;
        elevatorTimer = 0f;
        bossState = BossState.PrologueCorridor;
        SetBossSprite(false);

        // A window or chaser boss that is the same object as the corridor boss is skipped here, so
        // the one shared object stays active for the prologue.
        if (bossWindowTransform != null && bossWindowTransform.gameObject != bossCorridorObject)
        {
            bossWindowTransform.gameObject.SetActive(false);
        }

        if (bossChaserTransform != null && bossChaserTransform.gameObject != bossCorridorObject)
        {
            bossChaserTransform.gameObject.SetActive(false);
        }

        if (bossCorridorObject != null)
        {
            bossCorridorObject.SetActive(true);
        }

        if (pcPointerUI != null) pcPointerUI.SetActive(false);

        SetPanelVisible(dialoguePanel, dialogueCanvasGroup, false);
        SetPanelVisible(thoughtPanel, thoughtCanvasGroup, false);
        SetPanelVisible(interactionPromptPanel, interactionCanvasGroup, false);
        // Matches the panel just hidden, so the next UpdateUIElements starts a fade only when a
        // prompt is actually needed.
        lastInteractionVisible = false;

        if (player != null)
        {
            player.inputBlocked = false;
            if (player.scareLight != null)
            {
                player.scareLight.enabled = false;
            }
            // The player is moved back to the spawn point each shift, with input unblocked after
            // the previous shift's exit blocked it.
            SpawnPlayerAtPoint();
        }

        PlayDefaultRoomMusic();
        // Fades from opaque to clear over 1.2 unscaled seconds while the centre text shows the
        // shift name.
        StartCoroutine(FadeBlackScreen(1f, 0f, 1.2f, CurrentLevel.levelName));
    }

    /// <summary>
    /// Each frame: Escape pause, then the thought timer, prompts, prologue dialogue input, elevator
    /// countdown and boss movement, in that order.
    /// </summary>
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) && !gameIsFinished && !miniGameLoaded)
        {
            TogglePause();
        }

        // Time.timeScale is 0 while paused, but Update still runs; this return freezes the timers
        // and input handling.
        if (isPaused || gameIsFinished) return;

        if (subtitleTimer > 0f && !inDialogue)
        {
            subtitleTimer -= Time.deltaTime;
            if (subtitleTimer <= 0f)
            {
                FadeOutThought();
            }
        }

        UpdateUIElements();

        if (player == null) return;

        if (playerInRangeToTalk && !metBossInPrologue)
        {
            if (RoomControls.UsePressed() || RoomControls.ClickPressed())
            {
                if (!inDialogue)
                {
                    StartPrologueDialogue();
                }
                else
                {
                    dialogueStep++;
                    if (dialogueStep >= prologueDialogueLines.Length)
                    {
                        EndPrologueDialogue();
                    }
                    else
                    {
                        UpdateDialogueUI(prologueDialogueLines);
                    }
                }
            }
        }

        // Uses scaled time, so the countdown freezes while paused. Example: shift 1 starts at 5 s
        // and reports arrival on the first frame the timer is at or below 0.
        if (elevatorCalled && !elevatorReady)
        {
            elevatorTimer -= Time.deltaTime;
            if (elevatorTimer <= 0f)
            {
                elevatorReady = true;
                ShowThought("Лифт прибыл! Нажми [ E ], чтобы уехать!", 2.5f);
            }
        }

        UpdateBossBehavior();
    }

    /// <summary>
    /// Rebuilds the HUD, prompts and pointer every frame from the current flags. No part of it
    /// changes game state.
    /// </summary>
    private void UpdateUIElements()
    {
        // isActiveAndEnabled is false when the component is disabled or its object is inactive,
        // and that hides the HUD and prompts.
        bool isPlayerDisabled = player != null && !player.isActiveAndEnabled;

        if (hudStatusPanel != null)
        {
            hudStatusPanel.SetActive(!isPlayerDisabled && !inDialogue);
            if (!isPlayerDisabled && !inDialogue)
            {
                if (shiftTitleLabel != null)
                {
                    shiftTitleLabel.text = string.Format("{0} (Этап {1}/3)", CurrentLevel.levelName, currentLevelIndex + 1);
                }

                if (statusLabel != null)
                {
                    // A chase overrides a completed quota, which overrides the normal working
                    // status.
                    statusLabel.text = bossState == BossState.Chasing
                        ? "<color=#ff4444>СТАТУС: ПОГОНЯ!</color>"
                        : (shiftCompleted ? "<color=#44ff66>СТАТУС: ИДИ К ВЫХОДУ/ЛИФТУ</color>" : "СТАТУС: РАБОТА");
                }
            }
        }

        // The dialogue takes over the screen: every other prompt is hidden and the rest of the
        // method is skipped.
        if (inDialogue)
        {
            if (bossPromptPanel != null) bossPromptPanel.SetActive(false);
            if (pcPointerUI != null) pcPointerUI.SetActive(false);
            SetPanelVisible(thoughtPanel, thoughtCanvasGroup, false);
            SetPanelVisible(interactionPromptPanel, interactionCanvasGroup, false);
            lastInteractionVisible = false;
            return;
        }

        if (bossPromptPanel != null)
        {
            bool showBossPrompt = !metBossInPrologue && playerInRangeToTalk && !isPlayerDisabled;
            bossPromptPanel.SetActive(showBossPrompt);
        }

        if (pcPointerUI != null)
        {
            bool showPcPointer = metBossInPrologue && !hasSatAtComputerOnce && !isPlayerDisabled && bossState != BossState.Chasing;
            pcPointerUI.SetActive(showPcPointer);
        }

        // The monitor prompt is suppressed during a chase. The door and elevator prompts stay
        // available so the player can flee.
        bool looking = player != null && player.IsLookingAtMonitor && bossState != BossState.Chasing;
        bool lookingExit = player != null && player.IsLookingAtExitDoor;
        bool lookingElev = player != null && player.IsLookingAtElevator;
        bool showInteract = false;

        // Only the first matching target sets the prompt: boss talk, then monitor, then exit door,
        // then elevator.
        if (!isPlayerDisabled)
        {
            if (!metBossInPrologue && playerInRangeToTalk)
            {
                showInteract = true;
                interactionPromptText.text = "[ E ] ПОГОВОРИТЬ С БОССОМ";
            }
            else if (looking)
            {
                showInteract = true;
                interactionPromptText.text = shiftCompleted ? "[ E ] НОРМА ВЫПОЛНЕНА (ИДИ К ВЫХОДУ)" : "[ E ] СЕСТЬ ЗА КОМПЬЮТЕР";
            }
            else if (lookingExit)
            {
                showInteract = true;
                bool exitUnlocked = shiftCompleted || bossState == BossState.Chasing;
                interactionPromptText.text = exitUnlocked ? "[ E ] ОТКРЫТЬ ДВЕРЬ (ВЫХОД)" : "[ E ] ДВЕРЬ ЗАПЕРТА (НУЖНА НОРМА)";
            }
            else if (lookingElev)
            {
                showInteract = true;
                interactionPromptText.text = GetElevatorPrompt();
            }
        }

        // A fade starts only when visibility changes; otherwise a fade coroutine would restart on
        // every frame the prompt stays up.
        if (showInteract != lastInteractionVisible)
        {
            lastInteractionVisible = showInteract;
            SetPanelVisible(interactionPromptPanel, interactionCanvasGroup, showInteract);
        }
        else if (showInteract && interactionPromptText != null && player != null && player.IsLookingAtElevator && elevatorCalled && !elevatorReady)
        {
            interactionPromptText.text = GetElevatorPrompt();
        }
    }

    /// <summary>
    /// The visibility most recently requested for the interaction prompt; compared in
    /// UpdateUIElements so fades start only on changes.
    /// </summary>
    private bool lastInteractionVisible = false;

    /// <summary>
    /// Only has an effect while the prologue is unfinished, because Update and the prompts check
    /// metBossInPrologue first.
    /// </summary>
    public void SetPlayerInDialogueZone(bool inZone)
    {
        playerInRangeToTalk = inZone;
    }

    private void StartPrologueDialogue()
    {
        inDialogue = true;
        dialogueStep = 0;
        SetPanelVisible(dialoguePanel, dialogueCanvasGroup, true);
        SetPanelVisible(thoughtPanel, thoughtCanvasGroup, false);
        SetPanelVisible(interactionPromptPanel, interactionCanvasGroup, false);
        lastInteractionVisible = false;

        if (bossPromptPanel != null) bossPromptPanel.SetActive(false);
        if (pcPointerUI != null) pcPointerUI.SetActive(false);

        UpdateDialogueUI(prologueDialogueLines);
    }

    /// <summary>
    /// The bounds check keeps a step past the end from throwing; EndPrologueDialogue handles that
    /// case instead.
    /// </summary>
    private void UpdateDialogueUI(string[] lines)
    {
        if (dialogueTextUI != null && dialogueStep < lines.Length)
        {
            dialogueTextUI.text = lines[dialogueStep];
        }
    }

    /// <summary>
    /// inDialogue is cleared first, so the ShowThought call at the end is not ignored.
    /// </summary>
    private void EndPrologueDialogue()
    {
        inDialogue = false;
        SetPanelVisible(dialoguePanel, dialogueCanvasGroup, false);
        if (dialogueTextUI != null) dialogueTextUI.text = "";

        metBossInPrologue = true;

        // The corridor boss is hidden only when a separate window boss exists. Otherwise it is the
        // one object SetBossWatchingWindow turns back on.
        if (bossCorridorObject != null && bossWindowTransform != null && bossWindowTransform.gameObject != bossCorridorObject)
        {
            bossCorridorObject.SetActive(false);
        }

        SetBossWatchingWindow();
        ShowThought("Смена началась! Садись за ПК и отработай всю норму карточек до конца.", 2.5f);
    }

    /// <summary>
    /// Puts the boss at the window: it hides a separate chaser, moves the window boss back to its
    /// rest point, shows the player's window figure and turns the scare light off.
    /// </summary>
    private void SetBossWatchingWindow()
    {
        bossState = BossState.WatchingWindow;
        SetBossSprite(false);

        if (bossChaserTransform != null && bossWindowTransform != null && bossChaserTransform.gameObject != bossWindowTransform.gameObject)
        {
            bossChaserTransform.gameObject.SetActive(false);
        }

        if (bossWindowTransform != null)
        {
            bossWindowTransform.position = initialBossWindowPos;
            bossWindowTransform.gameObject.SetActive(true);
        }
        else if (bossCorridorObject != null)
        {
            bossCorridorObject.SetActive(true);
        }

        if (player != null && player.windowFigure != null)
            player.windowFigure.SetActive(true);

        if (player != null && player.scareLight != null)
            player.scareLight.enabled = false;
    }

    /// <summary>
    /// If the requested sprite is not assigned, the renderer keeps whatever sprite it already
    /// shows.
    /// </summary>
    private void SetBossSprite(bool isAngry)
    {
        if (bossSpriteRenderer != null)
        {
            if (isAngry && angryBossSprite != null)
            {
                bossSpriteRenderer.sprite = angryBossSprite;
            }
            else if (!isAngry && normalBossSprite != null)
            {
                bossSpriteRenderer.sprite = normalBossSprite;
            }
        }
    }

    /// <summary>
    /// Moves the boss for the current state; the prologue state does nothing. player is non-null
    /// here because Update returns earlier when it is missing.
    /// </summary>
    private void UpdateBossBehavior()
    {
        if (bossState == BossState.WatchingWindow)
        {
            Transform t = (bossWindowTransform != null) ? bossWindowTransform : (player.windowFigure != null ? player.windowFigure.transform : null);
            if (t != null)
            {
                Vector3 pos = initialBossWindowPos;
                // Only x follows the player, smoothed; y and z stay pinned to the rest point.
                // Example: rest x = 4 and player x = 10 give a target x of 5.5, and each frame
                // closes 5·dt of the remaining gap.
                pos.x = Mathf.Lerp(t.position.x, initialBossWindowPos.x + player.transform.position.x * 0.15f, Time.deltaTime * 5f);
                t.position = pos;

                Vector3 lookDir = player.transform.position - t.position;
                lookDir.y = 0f;
                // Skips LookRotation when the boss is within 0.1 units of the player horizontally,
                // where the direction is too short to aim by.
                if (lookDir.sqrMagnitude > 0.01f)
                {
                    Quaternion targetRot = Quaternion.LookRotation(lookDir);
                    t.rotation = Quaternion.Slerp(t.rotation, targetRot, Time.deltaTime * 10f);
                }
            }
        }
        else if (bossState == BossState.Chasing)
        {
            // The light flickers between intensity 0.5 and 3.5 as the sine swings.
            if (player.scareLight != null) player.scareLight.intensity = 2f + Mathf.Sin(Time.time * 14f) * 1.5f;

            if (bossChaserTransform == null) return;

            // The chaser runs at a fixed height, taken from the spawn point when one is set, so it
            // does not climb toward the player's y.
            float chaseY = bossChaseSpawnPoint != null ? bossChaseSpawnPoint.position.y : bossChaserTransform.position.y;
            Vector3 targetPos = new Vector3(player.transform.position.x, chaseY, player.transform.position.z);
            Vector3 dir = (targetPos - bossChaserTransform.position).normalized;

            // Straight-line pursuit at bossChaseSpeed units per second. Example: shift 3 at speed
            // 3 and 60 fps moves 0.05 units per frame.
            bossChaserTransform.position += dir * (CurrentLevel.bossChaseSpeed * Time.deltaTime);

            if (dir.sqrMagnitude > 0.01f)
            {
                bossChaserTransform.rotation = Quaternion.Slerp(bossChaserTransform.rotation, Quaternion.LookRotation(dir), Time.deltaTime * 8f);
            }

            Vector3 playerPosFlat = new Vector3(player.transform.position.x, 0f, player.transform.position.z);
            Vector3 bossPosFlat = new Vector3(bossChaserTransform.position.x, 0f, bossChaserTransform.position.z);
            // Catching starts GameOverRoutine, which sets gameIsFinished before its first yield,
            // so Update stops and the catch does not fire again.
            if (Vector3.Distance(playerPosFlat, bossPosFlat) <= catchDistance)
            {
                OnPlayerCaughtByBoss();
            }
        }
    }

    /// <summary>
    /// The checks run in order: chase, prologue, quota already done. Each refusal explains itself
    /// with a thought. Passing marks the player as seated once and hides the pointer.
    /// </summary>
    public bool CanSitAtComputer()
    {
        if (bossState == BossState.Chasing)
        {
            ShowThought("Нельзя садиться за компьютер во время погони!", 2.5f);
            return false;
        }
        if (!metBossInPrologue)
        {
            ShowThought("Сначала поговори с боссом в коридоре (нажми E рядом с ним).", 2.5f);
            return false;
        }
        if (shiftCompleted && bossState != BossState.Chasing)
        {
            ShowThought("Норма смены уже выполнена! Иди к выходу или лифту.", 2.5f);
            return false;
        }

        hasSatAtComputerOnce = true;
        if (pcPointerUI != null) pcPointerUI.SetActive(false);
        return true;
    }

    public void TryUseExitDoor()
    {
        // Debounce: a second door or elevator use within 0.2 unscaled seconds is ignored.
        if (Time.unscaledTime - lastInteractTime < 0.2f) return;
        lastInteractTime = Time.unscaledTime;

        // The door stays locked until the prologue is done and either the quota is met or a chase
        // is running. A chase therefore opens it without finishing the cards.
        if (!metBossInPrologue || (!shiftCompleted && bossState != BossState.Chasing))
        {
            if (!hasSatAtComputerOnce)
            {
                ShowThought("«Рабочий день ещё не начат»", 2.5f);
            }
            else
            {
                ShowThought(string.Format("Дверь заперта! Норма карточек не выполнена ({0} шт).", CurrentLevel.cardsPerShift), 2.5f);
            }
            return;
        }

        AdvanceOrFinishGame(true, "ДЕНЬ ЗАВЕРШЕН УСПЕШНО!");
    }

    /// <summary>
    /// Needs three kinds of presses: the first calls the elevator, presses while it travels report
    /// the time left, and a press after arrival leaves. Example: shift 2 waits 6 s. The same
    /// prologue and quota or chase gates as the door apply.
    /// </summary>
    public void TryUseElevator()
    {
        if (Time.unscaledTime - lastInteractTime < 0.2f) return;
        lastInteractTime = Time.unscaledTime;

        if (!metBossInPrologue)
        {
            ShowThought("«Рабочий день ещё не начат»", 2.5f);
            return;
        }

        if (!shiftCompleted && bossState != BossState.Chasing)
        {
            ShowThought(string.Format("Сначала доделай все карточки смены за ПК ({0} шт)!", CurrentLevel.cardsPerShift), 2.5f);
            return;
        }

        if (!elevatorCalled)
        {
            elevatorCalled = true;
            elevatorTimer = CurrentLevel.elevatorWaitTime;
            // F0 rounds the wait time to whole seconds, for example 6.0 becomes "6".
            ShowThought(string.Format("Лифт вызван! Держись {0:F0} сек.!", elevatorTimer), 2.5f);
        }
        else if (elevatorReady)
        {
            AdvanceOrFinishGame(true, "ЭВАКУАЦИЯ НА ЛИФТЕ УСПЕШНА!");
        }
        else
        {
            ShowThought(string.Format("Жди! Лифт приедет через {0:F1} сек.", elevatorTimer), 2.5f);
        }
    }

    /// <summary>
    /// Returns the prompt for the current elevator state. While the elevator travels, the countdown
    /// is formatted to one decimal, for example "ЛИФТ ЕДЕТ... 3.4 СЕК".
    /// </summary>
    public string GetElevatorPrompt()
    {
        if (!elevatorCalled)
        {
            return "[ E ] ВЫЗВАТЬ ЛИФТ";
        }
        if (!elevatorReady)
        {
            return string.Format("ЛИФТ ЕДЕТ... {0:F1} СЕК", elevatorTimer);
        }
        return "[ E ] ВОЙТИ В ЛИФТ (ВЫХОД)";
    }

    /// <summary>
    /// Switches to the PC music before loading. A load that is already running or finished makes
    /// this call return at once.
    /// </summary>
    public void OpenComputerMiniGame()
    {
        if (miniGameLoaded) return;
        PlayPCWorkMusic();
        StartCoroutine(LoadMiniGameRoutine());
    }

    /// <summary>
    /// The flag is set before the first yield, so calls during the load are ignored. After loading,
    /// the cursor is freed and the current shift's card count and upkeep values are passed to
    /// GameManager.
    /// </summary>
    private IEnumerator LoadMiniGameRoutine()
    {
        miniGameLoaded = true;

        AsyncOperation op = SceneManager.LoadSceneAsync(miniGameSceneName, LoadSceneMode.Additive);
        // A null operation skips the waiting loop, and the routine continues straight to the
        // cursor setup.
        if (op != null)
        {
            while (!op.isDone)
            {
                yield return null;
            }
        }

        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;

        if (GameManager.Instance != null)
        {
            GameManager.Instance.ConfigureAndStartFromOffice(
                CurrentLevel.cardsPerShift,
                CurrentLevel.upkeepAttention,
                CurrentLevel.upkeepMoney);
        }
    }

    /// <summary>
    /// Clears the flag even if the scene is not loaded, and unloads it only when it is.
    /// PlayDefaultRoomMusic stops every source first, which includes the PC music.
    /// </summary>
    public void CloseComputerMiniGame()
    {
        if (!miniGameLoaded) return;
        miniGameLoaded = false;

        if (SceneManager.GetSceneByName(miniGameSceneName).isLoaded)
        {
            SceneManager.UnloadSceneAsync(miniGameSceneName);
        }

        PlayDefaultRoomMusic();
    }

    /// <summary>
    /// The mini-game is closed and the player stood up before the outcome is applied. Success
    /// completes the shift. A failure counts a mistake: with a limit of 1, the first failure only
    /// scares and the second chases. The BrainrotApocalypse ending always chases.
    /// </summary>
    public void OnMiniGameFinished(bool success, Ending ending)
    {
        CloseComputerMiniGame();

        if (player != null)
        {
            player.ForceStandUp();
        }

        if (success)
        {
            shiftCompleted = true;
            SetBossSprite(false);
            ShowThought("Правильно, исправляй ошибки и работай! Вся норма выполнена, иди к выходу или лифту.", 2.5f);
            return;
        }

        mistakesCount++;

        if (mistakesCount > CurrentLevel.maxMistakesBeforeAggro || ending == Ending.BrainrotApocalypse)
        {
            TriggerBossChase();
        }
        else
        {
            if (player != null)
            {
                player.TriggerScare();
            }
            SetBossSprite(true);
            ShowThought(string.Format("ОШИБКА! Босс в бешенстве смотрит в окно! (Ошибок: {0})", mistakesCount), 2.5f);
        }
    }

    /// <summary>
    /// A repeated call during a chase only repeats the warning. Otherwise it switches to the chase:
    /// angry sprite, chase music, a fallback chaser when none is assigned, window boss hidden,
    /// scare light on, and the chaser placed at the spawn point.
    /// </summary>
    private void TriggerBossChase()
    {
        if (bossState == BossState.Chasing)
        {
            ShowThought("Босс преследует тебя — БЕГИ К ДВЕРИ ИЛИ ЛИФТУ!", 2.5f);
            return;
        }

        bossState = BossState.Chasing;
        SetBossSprite(true);
        PlayChaseMusic();

        // Fallback order for the chaser: the corridor boss, then the window boss. The result stays
        // assigned for later shifts.
        if (bossChaserTransform == null)
        {
            if (bossCorridorObject != null)
            {
                bossChaserTransform = bossCorridorObject.transform;
            }
            else if (bossWindowTransform != null)
            {
                bossChaserTransform = bossWindowTransform;
            }
        }

        // The window boss is hidden only when it is a different object from the chaser, so a
        // shared object remains visible.
        if (bossWindowTransform != null && bossChaserTransform != null && bossWindowTransform.gameObject != bossChaserTransform.gameObject)
        {
            bossWindowTransform.gameObject.SetActive(false);
        }

        if (player != null && player.scareLight != null) player.scareLight.enabled = true;

        if (bossChaserTransform != null)
        {
            if (bossChaseSpawnPoint != null)
            {
                bossChaserTransform.position = bossChaseSpawnPoint.position;
            }
            bossChaserTransform.gameObject.SetActive(true);
        }

        ShowThought("БОСС В ЯРОСТИ И БЕЖИТ ЗА ТОБОЙ! Беги к выходу или лифту!", 2.5f);
    }

    /// <summary>
    /// Closes any open mini-game, silences all audio, stands the player up and blocks input before
    /// the game-over fade.
    /// </summary>
    private void OnPlayerCaughtByBoss()
    {
        if (miniGameLoaded) CloseComputerMiniGame();

        StopAllAudio();
        if (player != null)
        {
            player.ForceStandUp();
            player.inputBlocked = true;
        }

        StartCoroutine(GameOverRoutine("БОСС ПОЙМАЛ ТЕБЯ! ТЫ УВОЛЕН. НАЧИНАЙ С САМОГО НАЧАЛА."));
    }

    /// <summary>
    /// Ends the current shift. Resetting the boss state stops UpdateBossBehavior from moving the
    /// chaser during the fade, since gameIsFinished stays false on the next-shift path. Example:
    /// index 1 of 3 leads to the next shift, and index 2 leads to victory.
    /// </summary>
    private void AdvanceOrFinishGame(bool success, string message)
    {
        StopAllAudio();
        bossState = BossState.PrologueCorridor;
        if (player != null) player.inputBlocked = true;

        if (currentLevelIndex < levels.Length - 1)
        {
            StartCoroutine(NextShiftRoutine(message));
        }
        else
        {
            StartCoroutine(VictoryRoutine(message));
        }
    }

    /// <summary>
    /// Fades to black over one second with the message, then StartShift resets the state and fades
    /// back in.
    /// </summary>
    private IEnumerator NextShiftRoutine(string title)
    {
        yield return StartCoroutine(FadeBlackScreen(0f, 1f, 1f, title + "\nПереход к следующей смене..."));
        StartShift(currentLevelIndex + 1);
    }

    /// <summary>
    /// Sets gameIsFinished before the fade so Update stops at once.
    /// </summary>
    private IEnumerator VictoryRoutine(string title)
    {
        gameIsFinished = true;
        if (player != null) player.inputBlocked = true;

        yield return StartCoroutine(FadeBlackScreen(0f, 1f, 1f, title + "\nУРА! ВСЕ СМЕНЫ УСПЕШНО ОТРАБОТАНЫ!"));

        // The black screen stays opaque but stops blocking raycasts, so the final menu's buttons
        // can receive clicks.
        if (blackScreenCanvasGroup != null)
        {
            blackScreenCanvasGroup.blocksRaycasts = false;
            blackScreenCanvasGroup.interactable = false;
            if (blackScreenCenterTextUI != null) blackScreenCenterTextUI.text = "";
        }

        // Freezes scaled time; the menu still works because UI fades here use unscaled time.
        Time.timeScale = 0f;
        if (finalMenuPanel != null)
        {
            if (finalTitleText != null) finalTitleText.text = "УРА! ВЫ УСПЕШНО ПРОШЛИ ВСЕ 3 ЭТАПА!";
            finalMenuPanel.SetActive(true);
            Canvas.ForceUpdateCanvases();
        }

        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
    }

    /// <summary>
    /// Mirrors VictoryRoutine with the game-over title. The screen stays black behind the final
    /// menu while letting clicks through.
    /// </summary>
    private IEnumerator GameOverRoutine(string title)
    {
        gameIsFinished = true;
        if (player != null) player.inputBlocked = true;

        yield return StartCoroutine(FadeBlackScreen(0f, 1f, 1f, title));

        if (blackScreenCanvasGroup != null)
        {
            blackScreenCanvasGroup.blocksRaycasts = false;
            blackScreenCanvasGroup.interactable = false;
            if (blackScreenCenterTextUI != null) blackScreenCenterTextUI.text = "";
        }

        Time.timeScale = 0f;
        if (finalMenuPanel != null)
        {
            if (finalTitleText != null) finalTitleText.text = "ИГРА ОКОНЧЕНА: БОСС ПОЙМАЛ ВАС!";
            finalMenuPanel.SetActive(true);
            Canvas.ForceUpdateCanvases();
        }

        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
    }

    /// <summary>
    /// Called from Escape and from the resume button. Resuming locks and hides the cursor again.
    /// </summary>
    public void TogglePause()
    {
        isPaused = !isPaused;
        Time.timeScale = isPaused ? 0f : 1f;
        if (pauseMenuPanel != null)
        {
            pauseMenuPanel.SetActive(isPaused);
            Canvas.ForceUpdateCanvases();
        }
        Cursor.lockState = isPaused ? CursorLockMode.None : CursorLockMode.Locked;
        Cursor.visible = isPaused;
    }

    /// <summary>
    /// timeScale is restored before the reload because it is global and is not reset by loading a
    /// scene. The active scene is reloaded from scratch.
    /// </summary>
    private void OnRestartButtonClicked()
    {
        Time.timeScale = 1f;
        isPaused = false;
        gameIsFinished = false;
        if (finalMenuPanel != null) finalMenuPanel.SetActive(false);
        if (pauseMenuPanel != null) pauseMenuPanel.SetActive(false);
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

    /// <summary>
    /// Application.Quit has no effect in the Unity editor.
    /// </summary>
    private void QuitGame()
    {
        Application.Quit();
    }

    /// <summary>
    /// Stops every source before looping the room clip, so PC and chase music end here too.
    /// </summary>
    private void PlayDefaultRoomMusic()
    {
        StopAllAudio();
        if (backgroundAudioSource != null && defaultRoomMusic != null)
        {
            backgroundAudioSource.clip = defaultRoomMusic;
            backgroundAudioSource.loop = true;
            backgroundAudioSource.Play();
        }
    }

    /// <summary>
    /// Stops only the background source and leaves the chase source untouched. Without a PC source
    /// or clip, it falls back to the background source or the room clip.
    /// </summary>
    private void PlayPCWorkMusic()
    {
        if (backgroundAudioSource != null && backgroundAudioSource.isPlaying)
        {
            backgroundAudioSource.Stop();
        }

        AudioSource src = (pcMusicAudioSource != null) ? pcMusicAudioSource : backgroundAudioSource;
        AudioClip clip = (pcWorkMusic != null) ? pcWorkMusic : defaultRoomMusic;

        if (src != null && clip != null)
        {
            src.clip = clip;
            src.loop = true;
            src.Play();
        }
    }

    /// <summary>
    /// Random.Range with ints excludes the upper bound, so every index from 0 to Length-1 can be
    /// picked.
    /// </summary>
    private void PlayChaseMusic()
    {
        StopAllAudio();
        if (chaseAudioSource != null && chaseMusicVariants != null && chaseMusicVariants.Length > 0)
        {
            int randomIndex = UnityEngine.Random.Range(0, chaseMusicVariants.Length);
            AudioClip selectedClip = chaseMusicVariants[randomIndex];
            if (selectedClip != null)
            {
                chaseAudioSource.clip = selectedClip;
                chaseAudioSource.loop = true;
                chaseAudioSource.Play();
            }
        }
    }

    private void StopAllAudio()
    {
        if (backgroundAudioSource != null) backgroundAudioSource.Stop();
        if (pcMusicAudioSource != null) pcMusicAudioSource.Stop();
        if (chaseAudioSource != null) chaseAudioSource.Stop();
    }

    /// <summary>
    /// Fades the overlay using unscaled time, so it still runs at timeScale 0. Fading toward
    /// visible activates the overlay and blocks input from the start. Example: 0 to 1 over 1 s
    /// gives alpha 0.5 after 0.5 s. Ending fully clear clears the text and deactivates the overlay.
    /// Without a canvas group, the routine finishes at once and callers continue.
    /// </summary>
    private IEnumerator FadeBlackScreen(float from, float to, float duration, string text)
    {
        if (blackScreenCanvasGroup != null)
        {
            if (to > 0.01f) blackScreenCanvasGroup.gameObject.SetActive(true);

            blackScreenCanvasGroup.blocksRaycasts = to > 0.01f;
            blackScreenCanvasGroup.interactable = to > 0.01f;

            if (blackScreenCenterTextUI != null)
            {
                blackScreenCenterTextUI.text = text;
            }

            float elapsed = 0f;
            while (elapsed < duration)
            {
                elapsed += Time.unscaledDeltaTime;
                // Lerp clamps its factor, so the last frame's overshoot of elapsed past duration
                // stays at the target alpha.
                blackScreenCanvasGroup.alpha = Mathf.Lerp(from, to, elapsed / duration);
                yield return null;
            }

            blackScreenCanvasGroup.alpha = to;
            if (to <= 0.01f)
            {
                blackScreenCanvasGroup.blocksRaycasts = false;
                blackScreenCanvasGroup.interactable = false;
                if (blackScreenCenterTextUI != null) blackScreenCenterTextUI.text = "";
                blackScreenCanvasGroup.gameObject.SetActive(false);
            }
            else
            {
                blackScreenCanvasGroup.blocksRaycasts = true;
                blackScreenCanvasGroup.interactable = true;
            }
        }
    }

    /// <summary>
    /// Ignored during dialogue or when the panel or its text is missing. Each call restarts
    /// subtitleTimer, so the newest thought replaces the older one for its full duration.
    /// </summary>
    public void ShowThought(string text, float duration = 2.5f)
    {
        if (inDialogue) return;

        if (thoughtPanel != null && thoughtTextUI != null)
        {
            thoughtTextUI.text = text;
            SetPanelVisible(thoughtPanel, thoughtCanvasGroup, true);
            subtitleTimer = duration;
        }
    }

    /// <summary>
    /// The text is cleared immediately, so the panel fades out empty.
    /// </summary>
    private void FadeOutThought()
    {
        SetPanelVisible(thoughtPanel, thoughtCanvasGroup, false);
        if (thoughtTextUI != null) thoughtTextUI.text = "";
    }

    /// <summary>
    /// A panel without a canvas group switches instantly. The dialogue, thought and interaction
    /// panels fade through their own coroutine slot. Any other panel snaps its alpha and active
    /// state.
    /// </summary>
    private void SetPanelVisible(GameObject panel, CanvasGroup cg, bool visible)
    {
        if (panel == null) return;

        if (cg == null)
        {
            panel.SetActive(visible);
            return;
        }

        if (panel == interactionPromptPanel)
        {
            if (interactionFadeRoutine != null) StopCoroutine(interactionFadeRoutine);
            interactionFadeRoutine = StartCoroutine(FadePanelRoutine(panel, cg, visible));
            return;
        }

        if (panel == thoughtPanel)
        {
            if (thoughtFadeRoutine != null) StopCoroutine(thoughtFadeRoutine);
            thoughtFadeRoutine = StartCoroutine(FadePanelRoutine(panel, cg, visible));
            return;
        }

        if (panel == dialoguePanel)
        {
            if (dialogueFadeRoutine != null) StopCoroutine(dialogueFadeRoutine);
            dialogueFadeRoutine = StartCoroutine(FadePanelRoutine(panel, cg, visible));
            return;
        }

        panel.SetActive(visible);
        cg.alpha = visible ? 1f : 0f;
    }

    /// <summary>
    /// Fades from the current alpha, so an interrupted fade continues smoothly. Example: a fade-out
    /// interrupted at 0.6 goes from 0.6 to 0 over 0.25 unscaled seconds. A fade-in activates the
    /// panel first, and a fade-out deactivates it only after reaching 0.
    /// </summary>
    private IEnumerator FadePanelRoutine(GameObject panel, CanvasGroup cg, bool visible, float duration = 0.25f)
    {
        if (visible)
        {
            panel.SetActive(true);
            float startAlpha = cg.alpha;
            float elapsed = 0f;
            while (elapsed < duration)
            {
                elapsed += Time.unscaledDeltaTime;
                cg.alpha = Mathf.Lerp(startAlpha, 1f, elapsed / duration);
                yield return null;
            }
            cg.alpha = 1f;
        }
        else
        {
            float startAlpha = cg.alpha;
            float elapsed = 0f;
            while (elapsed < duration)
            {
                elapsed += Time.unscaledDeltaTime;
                cg.alpha = Mathf.Lerp(startAlpha, 0f, elapsed / duration);
                yield return null;
            }
            cg.alpha = 0f;
            panel.SetActive(false);
        }
    }
}
