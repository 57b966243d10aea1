/*
 * Runs a card-choice mini-game: each turn a card from allCards is shown, and one of three buttons
 * applies that card's attention, money and brainrot changes, minus upkeep. Play ends when a stat
 * hits a limit or totalCards cards have been played. Draw refills and shuffles the deck when it
 * runs out, NextCard fills the card UI, and ChooseRoutine applies the stats, animates, and then
 * shows either the next card or an ending. Update eases the bars toward the real stats and briefly
 * shows the last change. When an OfficeShiftManager instance exists, the office starts the game
 * through ConfigureAndStartFromOffice and receives the endings instead of this script's menu and
 * ending panel.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;

public class GameManager : MonoBehaviour
{
    [Header("Content")]
    public CardData[] allCards;

    [Header("Panels")]
    public GameObject menuPanel;
    public GameObject howToPanel;
    public GameObject gamePanel;
    public GameObject endingPanel;

    [Header("Menu buttons")]
    public Button playButton;
    public Button howToButton;
    public Button quitButton;
    public Button howToBackButton;

    [Header("Stats UI")]
    public RectTransform attentionFill;
    public RectTransform moneyFill;
    public RectTransform brainrotFill;
    public Text attentionLabel;
    public Text moneyLabel;
    public Text brainrotLabel;
    public Text counterText;

    [Header("Card UI")]
    public RectTransform cardRect;
    public Image thumbnail;
    public Image categoryBg;
    public Text categoryText;
    public Text titleText;
    public Text descriptionText;
    public Text engagementText;

    [Header("Action buttons")]
    public Button promoteButton;
    public Button monetizeButton;
    public Button suppressButton;

    [Header("Ending UI (Совместимость с билдером)")]
    public Image endingBackground;
    public Text endingTitle;
    public Text endingBody;
    public Text endingStats;
    public Button restartButton;
    public Button endingMenuButton;

    [Header("Кастомные спрайты для кнопок мини-игры")]
    public Sprite promoteButtonSprite;
    public Sprite monetizeButtonSprite;
    public Sprite suppressButtonSprite;

    public Image cardPanelBackground;
    public Sprite customCardPanelSprite;

    [Header("Level Difficulty")]
    public int totalCards = 20;

    [Header("Balance")]
    public int upkeepAttention = 3;
    public int upkeepMoney = 3;
    public int brainrotAttentionDrain = 3;
    public int brainrotDrainThreshold = 70;

    [Header("Effects")]
    public BrainrotEffects effects;

    /// <summary>
    /// Cards are taken from the end; an empty list makes Draw refill and reshuffle it from
    /// allCards.
    /// </summary>
    private readonly List<CardData> deck = new List<CardData>();
    private static readonly Color Cyan = new Color(0.10f, 0.95f, 1f);
    private static readonly Color Yellow = new Color(1f, 0.90f, 0.15f);
    private static readonly Color Pink = new Color(1f, 0.15f, 0.65f);

    /// <summary>
    /// Bar values that Update eases toward the real stats each frame, so the bars slide instead of
    /// jumping.
    /// </summary>
    private float displayAttention, displayMoney, displayBrainrot;
    /// <summary>
    /// Net change from the last choice, shown beside each label until deltaTimer runs out.
    /// </summary>
    private int deltaAttention, deltaMoney, deltaBrainrot;
    private float deltaTimer;
    /// <summary>
    /// True while ChooseRoutine is running, so extra clicks during the animation are ignored.
    /// </summary>
    private bool busy;
    /// <summary>
    /// Kept so the continue button can report the same ending that ShowEnding produced.
    /// </summary>
    private Ending currentEnding = Ending.None;

    public static GameManager Instance { get; private set; }
    public int Attention { get; private set; }
    public int Money { get; private set; }
    public int Brainrot { get; private set; }
    public int CardNumber { get; private set; }
    public bool IsPlaying { get; private set; }
    public CardData CurrentCard { get; private set; }

    void Awake()
    {
        Instance = this;

        // Отключаем конфликтующие камеры и EventSystem'ы автомата
        if (OfficeShiftManager.Instance != null)
        {
            // 1. Ищем и выключаем второй лишний фоновый вид из автомата
            Camera[] cams = UnityEngine.Object.FindObjectsByType<Camera>(FindObjectsSortMode.None);
            foreach (Camera c in cams)
            {
                // Every camera except the office player's view camera is deactivated.
                if (c != OfficeShiftManager.Instance.player.viewCamera) c.gameObject.SetActive(false);
            }

            // 2. Чистим второй EventSystem от автомата
            EventSystem[] systems = UnityEngine.Object.FindObjectsByType<EventSystem>(FindObjectsSortMode.None);
            if (systems.Length > 1)
            {
                // Keeps the first EventSystem in the returned array and deactivates the rest,
                // leaving one to handle UI input.
                for (int i = 1; i < systems.Length; i++) systems[i].gameObject.SetActive(false);
            }
        }

        if (playButton != null) playButton.onClick.AddListener(StartGame);
        if (howToButton != null) howToButton.onClick.AddListener(() => { menuPanel.SetActive(false); howToPanel.SetActive(true); });
        if (howToBackButton != null) howToBackButton.onClick.AddListener(() => { howToPanel.SetActive(false); menuPanel.SetActive(true); });
        if (quitButton != null) quitButton.onClick.AddListener(QuitGame);

        // Indices 0, 1 and 2 select the promote, monetize and suppress branches in ChooseRoutine.
        if (promoteButton != null) promoteButton.onClick.AddListener(() => Choose(0));
        if (monetizeButton != null) monetizeButton.onClick.AddListener(() => Choose(1));
        if (suppressButton != null) suppressButton.onClick.AddListener(() => Choose(2));

        if (restartButton != null) restartButton.onClick.AddListener(OnRestartOrContinueClicked);
        if (endingMenuButton != null) endingMenuButton.onClick.AddListener(QuitGame);

        ApplyCustomButtonSprites();
    }

    public void ApplyCustomButtonSprites()
    {
        if (promoteButton != null && promoteButtonSprite != null)
            promoteButton.GetComponent<Image>().sprite = promoteButtonSprite;
        
        if (monetizeButton != null && monetizeButtonSprite != null)
            monetizeButton.GetComponent<Image>().sprite = monetizeButtonSprite;
        
        if (suppressButton != null && suppressButtonSprite != null)
            suppressButton.GetComponent<Image>().sprite = suppressButtonSprite;

        if (cardPanelBackground != null && customCardPanelSprite != null)
            cardPanelBackground.sprite = customCardPanelSprite;
    }

    void Start()
    {
        // Standalone play opens the menu; under the office manager the game waits for
        // ConfigureAndStartFromOffice.
        if (OfficeShiftManager.Instance == null) ShowMenu();
    }

    public void ConfigureAndStartFromOffice(int cardsCount, int attUpkeep, int monUpkeep)
    {
        // Card count is kept at least 1; the upkeep values are used as given, so a negative upkeep
        // adds to the stat each turn.
        this.totalCards = Mathf.Max(1, cardsCount);
        this.upkeepAttention = attUpkeep;
        this.upkeepMoney = monUpkeep;
        StartGame();
    }

    void Update()
    {
        // At 60 fps this is about 0.13, so each frame closes roughly 13% of the gap; frames longer
        // than 0.125 s make Lerp snap straight to the target.
        float speed = Time.deltaTime * 8f;
        displayAttention = Mathf.Lerp(displayAttention, Attention, speed);
        displayMoney = Mathf.Lerp(displayMoney, Money, speed);
        displayBrainrot = Mathf.Lerp(displayBrainrot, Brainrot, speed);
        // Stats run 0 to 100, so 45 becomes a fill fraction of 0.45.
        SetFill(attentionFill, displayAttention / 100f);
        SetFill(moneyFill, displayMoney / 100f);
        SetFill(brainrotFill, displayBrainrot / 100f);

        deltaTimer -= Time.deltaTime;
        // deltaTimer is set to 1.2 s by ChooseRoutine, so the change text disappears about that
        // long after a choice.
        if (deltaTimer <= 0f) { deltaAttention = deltaMoney = deltaBrainrot = 0; }

        if (attentionLabel != null) attentionLabel.text = "ATTENTION  " + Mathf.RoundToInt(displayAttention) + Delta(deltaAttention, true);
        if (moneyLabel != null) moneyLabel.text = "MONEY  " + Mathf.RoundToInt(displayMoney) + Delta(deltaMoney, true);
        // Brainrot passes false, so a rise is shown in red and a fall in green.
        if (brainrotLabel != null) brainrotLabel.text = "BRAINROT  " + Mathf.RoundToInt(displayBrainrot) + Delta(deltaBrainrot, false);
    }

    public void ShowMenu()
    {
        // Stops a running ChooseRoutine or animation so nothing continues after leaving the game.
        StopAllCoroutines();
        busy = false;
        IsPlaying = false;
        currentEnding = Ending.None;
        
        if (effects != null) effects.ResetEffects();

        if (menuPanel != null) menuPanel.SetActive(true);
        if (howToPanel != null) howToPanel.SetActive(false);
        if (gamePanel != null) gamePanel.SetActive(false);
        if (endingPanel != null) endingPanel.SetActive(false);
    }

    public void StartGame()
    {
        StopAllCoroutines();
        busy = false;
        // Display values are set too, so the bars start at these numbers instead of easing from
        // old ones.
        Attention = 60; Money = 60; Brainrot = 20;
        displayAttention = 60f; displayMoney = 60f; displayBrainrot = 20f;
        deltaAttention = deltaMoney = deltaBrainrot = 0;
        CardNumber = 0;
        // Clearing forces a fresh shuffle on the first Draw of every game.
        deck.Clear();
        currentEnding = Ending.None;

        if (effects != null) effects.ResetEffects();

        if (menuPanel != null) menuPanel.SetActive(false);
        if (howToPanel != null) howToPanel.SetActive(false);
        if (endingPanel != null) endingPanel.SetActive(false);
        if (gamePanel != null) gamePanel.SetActive(true);

        IsPlaying = true;
        // NextCard raises CardNumber from 0 to 1 for the first card.
        NextCard();
        if (cardRect != null) StartCoroutine(ScaleTo(cardRect, 0.6f, 1f, 0.2f));
    }

    // Кнопка продолжения подчиняется мозгу Шефа
    private void OnRestartOrContinueClicked()
    {
        // Only the IPO ending counts as a win for the office manager.
        if (OfficeShiftManager.Instance != null)
        {
            OfficeShiftManager.Instance.OnMiniGameFinished(currentEnding == Ending.IPO, currentEnding);
        }
        else
        {
            StartGame();
        }
    }

    // Кнопка "Меню" подчиняется мозгу Шефа
    private void QuitGame()
    {
        if (OfficeShiftManager.Instance != null)
        {
            OfficeShiftManager.Instance.CloseComputerMiniGame();
            OfficeShiftManager.Instance.player.ForceStandUp();
        }
        else
        {
            Application.Quit();
        }
    }

    CardData Draw()
    {
        // allCards must hold at least one card, otherwise the index below points before the start
        // of an empty list.
        if (deck.Count == 0)
        {
            deck.AddRange(allCards);
            // Fisher–Yates shuffle: for 5 cards, i runs 4 down to 1 and swaps each slot with a
            // random j in 0..i, so every order is equally likely.
            for (int i = deck.Count - 1; i > 0; i--)
            {
                int j = Random.Range(0, i + 1);
                CardData t = deck[i]; deck[i] = deck[j]; deck[j] = t;
            }
        }
        CardData card = deck[deck.Count - 1];
        deck.RemoveAt(deck.Count - 1);
        return card;
    }

    void NextCard()
    {
        CardNumber++;
        CurrentCard = Draw();
        if (thumbnail != null) thumbnail.sprite = CurrentCard.image;
        if (titleText != null) titleText.text = CurrentCard.title;
        if (descriptionText != null) descriptionText.text = CurrentCard.description;
        // Shows the enum name in capitals.
        if (categoryText != null) categoryText.text = CurrentCard.category.ToString().ToUpper();

        if (categoryBg != null)
        {
            // Post is cyan, Viral is yellow and any other category is pink.
            categoryBg.color = CurrentCard.category == ContentType.Post ? Cyan
                : CurrentCard.category == ContentType.Viral ? Yellow : Pink;
        }
        if (engagementText != null) engagementText.text = FakeEngagement(CurrentCard.category);
        if (counterText != null) counterText.text = "CARD " + CardNumber + " / " + totalCards;
        if (effects != null) effects.RefreshCardText();
    }

    string FakeEngagement(ContentType type)
    {
        // Numbers are random and for display only; the integer Random.Range excludes its maximum,
        // so views here are 12K to 399K.
        if (type == ContentType.Post) return Random.Range(12, 400) + "K views  |  " + Random.Range(1, 40) + "K likes";
        // Dividing 10..98 by 10 gives 1.0M to 9.8M views.
        if (type == ContentType.Viral) return (Random.Range(10, 99) / 10f) + "M views  |  " + Random.Range(100, 900) + "K likes";
        return Random.Range(10, 99) + "M views  |  " + Random.Range(1, 9) + "M likes";
    }

    void Choose(int action) { if (!IsPlaying || busy) return; StartCoroutine(ChooseRoutine(action)); }

    IEnumerator ChooseRoutine(int action)
    {
        busy = true;
        // The card is captured once, so the whole turn uses the same card's values.
        CardData c = CurrentCard;
        int att, mon, brain;
        Button chosen;
        if (action == 0) { att = c.promoteAttention; mon = c.promoteMoney; brain = c.promoteBrainrot; chosen = promoteButton; }
        else if (action == 1) { att = c.monetizeAttention; mon = c.monetizeMoney; brain = c.monetizeBrainrot; chosen = monetizeButton; }
        else { att = c.suppressAttention; mon = c.suppressMoney; brain = c.suppressBrainrot; chosen = suppressButton; }

        if (chosen != null) StartCoroutine(Punch(chosen.transform));

        // Upkeep is charged on every choice, whichever button was pressed.
        att -= upkeepAttention; mon -= upkeepMoney;
        // Checks brainrot after this card's change, before clamping. For example, Brainrot 65 plus
        // 10 is 75, above 70, so attention loses another 3. A promote of +5 attention then nets 5
        // − 3 − 3 = −1.
        if (Brainrot + brain > brainrotDrainThreshold) att -= brainrotAttentionDrain;

        Attention = Mathf.Clamp(Attention + att, 0, 100);
        Money = Mathf.Clamp(Money + mon, 0, 100);
        Brainrot = Mathf.Clamp(Brainrot + brain, 0, 100);
        // The deltas are the unclamped changes, so a label can show +8 even when the stat only
        // rose to the 100 cap.
        deltaAttention = att; deltaMoney = mon; deltaBrainrot = brain; deltaTimer = 1.2f;

        yield return new WaitForSeconds(0.15f);
        Ending end = CheckEnding();

        // The apocalypse ending stops play at once and gives the effects 1.8 s to play before the
        // ending; busy stays true so no further choice starts.
        if (end == Ending.BrainrotApocalypse)
        {
            IsPlaying = false;
            if (effects != null) effects.apocalypse = true;
            yield return new WaitForSeconds(1.8f);
            ShowEnding(end);
            yield break;
        }

        // The card shrinks to nothing before either an ending or the next card is shown.
        if (cardRect != null) yield return StartCoroutine(ScaleTo(cardRect, 1f, 0f, 0.12f));
        if (end != Ending.None) { ShowEnding(end); yield break; }

        NextCard();
        if (cardRect != null) yield return StartCoroutine(ScaleTo(cardRect, 0.6f, 1f, 0.15f));
        // Choices are accepted again only after the new card has finished growing in.
        busy = false;
    }

    Ending CheckEnding()
    {
        // Checks run in priority order: brainrot first, then money, attention and card count.
        // Finishing the last card with money at 0 therefore gives Bankruptcy, not IPO.
        if (Brainrot >= 100) return Ending.BrainrotApocalypse;
        if (Money <= 0) return Ending.Bankruptcy;
        if (Attention <= 0) return Ending.AudienceLost;
        // CardNumber counts cards shown, so with 20 cards the choice on card 20 ends in IPO.
        if (CardNumber >= totalCards) return Ending.IPO;
        return Ending.None;
    }

    void ShowEnding(Ending e)
    {
        currentEnding = e;
        IsPlaying = false;
        bool playerWon = (e == Ending.IPO);

        // Under the office manager the panels are left as they are, and the manager decides what
        // to show.
        if (OfficeShiftManager.Instance != null)
        {
            OfficeShiftManager.Instance.OnMiniGameFinished(playerWon, e);
        }
        else
        {
            if (gamePanel != null) gamePanel.SetActive(false);
            if (endingPanel != null) endingPanel.SetActive(true);
        }
    }

    /// <summary>
    /// Sets only the horizontal max anchor to the clamped fraction and keeps the top anchor at 1.
    /// </summary>
    static void SetFill(RectTransform fill, float amount) { if (fill != null) fill.anchorMax = new Vector2(Mathf.Clamp01(amount), 1f); }
    /// <summary>
    /// Green when the sign matches upIsGood, red otherwise; for example, −4 with upIsGood true
    /// gives red "-4", and positive values get an explicit plus.
    /// </summary>
    static string Delta(int d, bool upIsGood) { if (d == 0) return ""; string color = (d > 0) == upIsGood ? "#33ff66" : "#ff4466"; return "  <color=" + color + ">" + (d > 0 ? "+" : "") + d + "</color>"; }
    /// <summary>
    /// The final assignment sets the exact end scale, since the loop stops before k reaches the
    /// full duration.
    /// </summary>
    IEnumerator ScaleTo(Transform t, float from, float to, float duration) { for (float k = 0f; k < duration; k += Time.deltaTime) { t.localScale = Vector3.one * Mathf.Lerp(from, to, k / duration); yield return null; } t.localScale = Vector3.one * to; }
    /// <summary>
    /// The sine rises from 0 to 1 and back, so the button swells to 1.15 at mid-time and then
    /// returns to scale 1.
    /// </summary>
    IEnumerator Punch(Transform t) { float duration = 0.12f; for (float k = 0f; k < duration; k += Time.deltaTime) { t.localScale = Vector3.one * (1f + 0.15f * Mathf.Sin(k / duration * Mathf.PI)); yield return null; } t.localScale = Vector3.one; }
}
