/*
 * Turns the game's brainrot level into escalating chaos on a UI panel: shaking, corrupted card
 * text, pop-up notifications and coloured overlays. Each frame, Update reads Stage (1 to 4) and
 * the brainrot value from the assigned GameManager and hands them to four separate updaters, each
 * with its own countdown timer. When a timer runs out, its updater picks fresh random offsets or
 * text, or spawns a notification; between those ticks, positions and alphas ease smoothly. The
 * apocalypse flag forces the top stage, and RefreshCardText and ResetEffects force an immediate
 * text rewrite or a return to calm.
 */
using UnityEngine;
using UnityEngine.UI;

public class BrainrotEffects : MonoBehaviour
{
    public GameManager game;

    [Header("Things that shake / move")]
    public RectTransform shakeRoot;          // whole camera panel
    public RectTransform[] jitterTargets;    // background, screen content, card

    [Header("Card text that gets corrupted")]
    public Text titleText;
    public Text descriptionText;

    [Header("Notifications")]
    public RectTransform notificationLayer;
    public GameObject notificationPrefab;

    [Header("Overlays")]
    public Image scanlines;
    public Image flash;
    public Image glitchBar;

    /// <summary>
    /// Overrides the game state: it forces stage 4 and treats brainrot as 100 until ResetEffects
    /// clears it.
    /// </summary>
    [HideInInspector] public bool apocalypse;

    /// <summary>
    /// Stage 2 notifications draw from this list and show it unaltered.
    /// </summary>
    private static readonly string[] CalmMessages =
    {
        "NEW TREND DETECTED",
        "USERS ARE WATCHING",
        "ADVERTISEMENT REVENUE +15%",
        "CEO APPROVES YOUR DECISION"
    };

    /// <summary>
    /// Stage 3 and 4 notifications draw from this list, glitched at 10% and tilted.
    /// </summary>
    private static readonly string[] ChaosMessages =
    {
        "WARNING: TOO MUCH BRAINROT",
        "WHY ARE PEOPLE WATCHING THIS?",
        "YOUR ATTENTION SPAN HAS BEEN SOLD",
        "ALGORITHM.EXE HAS STOPPED THINKING",
        "SIGMA ALERT: 14 HOURS OF NPC",
        "SHAREHOLDERS ARE PROUD OF YOU",
        "ERROR: BRAIN NOT FOUND",
        "USERS ARE WATCHING",
        "CEO APPROVES YOUR DECISION"
    };

    /// <summary>
    /// One colour is picked per flash and is reused to tint that flash's glitch bar.
    /// </summary>
    private static readonly Color[] FlashColors =
    {
        new Color(1f, 0.15f, 0.65f),
        new Color(0.2f, 1f, 0.45f),
        new Color(1f, 0.9f, 0.15f),
        new Color(0.1f, 0.95f, 1f)
    };

    /// <summary>
    /// Fallback characters for Leet when a letter has no look-alike symbol.
    /// </summary>
    private const string NoiseChars = "#%&*?/\\<>";

    /// <summary>
    /// Offsets that the shake eases toward; targets[i] belongs to jitterTargets[i].
    /// </summary>
    private Vector2 rootTarget;
    private Vector2[] targets;
    /// <summary>
    /// Each timer counts down by frame time, and its effect re-rolls only once it reaches zero.
    /// </summary>
    private float shakeTimer;
    private float textTimer;
    private float notifTimer;
    private float flashTimer;

    /// <summary>
    /// Brainrot 0–30 or not playing gives stage 1, 31–70 gives stage 2 and above 70 gives stage 3,
    /// so 70 is stage 2 and 71 is stage 3. Apocalypse is checked first, so it wins even when the
    /// game is not playing.
    /// </summary>
    private int Stage
    {
        get
        {
            if (apocalypse) return 4;
            if (!game.IsPlaying) return 1;

            int b = game.Brainrot;
            if (b <= 30) return 1;
            if (b <= 70) return 2;
            return 3;
        }
    }

    private void Awake()
    {
        // Sized once here to match jitterTargets, because UpdateShake indexes both arrays with the
        // same i.
        targets = new Vector2[jitterTargets.Length];
    }

    private void Update()
    {
        int stage = Stage;
        // The raw value scales intensity within a stage; apocalypse pins it at 100.
        float b = apocalypse ? 100f : game.Brainrot;
        float dt = Time.deltaTime;

        UpdateShake(stage, b, dt);
        UpdateText(stage, b, dt);
        UpdateNotifications(stage, dt);
        UpdateOverlays(stage, dt);
    }

    // --- jitter ---------------------------------------------------------

    private void UpdateShake(int stage, float b, float dt)
    {
        shakeTimer -= dt;
        if (shakeTimer <= 0f)
        {
            if (stage == 1)
            {
                // Stage 1 zeroes every target each 0.2 s, so everything eases back to rest.
                shakeTimer = 0.2f;
                rootTarget = Vector2.zero;
                for (int i = 0; i < targets.Length; i++) targets[i] = Vector2.zero;
            }
            else if (stage == 2)
            {
                // Only 40% of stage 2 re-rolls move anything, and then each element moves with 50%
                // odds. At b = 50 the element radius is 4 + 20 * 0.1 = 6.
                shakeTimer = Random.Range(0.4f, 0.9f);
                bool active = Random.value < 0.4f;
                rootTarget = active ? Random.insideUnitCircle * 2f : Vector2.zero;
                for (int i = 0; i < targets.Length; i++)
                {
                    targets[i] = active && Random.value < 0.5f
                        ? Random.insideUnitCircle * (4f + (b - 30f) * 0.1f)
                        : Vector2.zero;
                }
            }
            else if (stage == 3)
            {
                shakeTimer = 0.3f;
                // At b = 100 the root radius is 3 + 30 * 0.15 = 7.5 and the element radius is 8 +
                // 30 * 0.4 = 20.
                rootTarget = Random.insideUnitCircle * (3f + (b - 70f) * 0.15f);
                for (int i = 0; i < targets.Length; i++)
                    targets[i] = Random.insideUnitCircle * (8f + (b - 70f) * 0.4f);
            }
            else
            {
                shakeTimer = 0.05f;
                rootTarget = Random.insideUnitCircle * 25f;
                for (int i = 0; i < targets.Length; i++) targets[i] = Random.insideUnitCircle * 60f;
            }
        }

        // This is the fraction of the remaining distance covered this frame; at 60 fps 12 * 0.016
        // is about 0.19. It is capped at 1 so a long frame lands on the target instead of
        // overshooting.
        float lerpSpeed = Mathf.Min(1f, (stage == 4 ? 30f : 12f) * dt);
        shakeRoot.anchoredPosition = Vector2.Lerp(shakeRoot.anchoredPosition, rootTarget, lerpSpeed);
        for (int i = 0; i < jitterTargets.Length; i++)
        {
            jitterTargets[i].anchoredPosition = Vector2.Lerp(jitterTargets[i].anchoredPosition, targets[i], lerpSpeed);
        }
    }

    public void RefreshCardText()
    {
        // With the timer at zero, the next UpdateText rewrites the card text at once instead of
        // waiting out the current delay.
        textTimer = 0f;
    }

    // --- text corruption ------------------------------------------------

    private void UpdateText(int stage, float b, float dt)
    {
        CardData card = game.CurrentCard;
        // Without a card, the text is left as it is and the timer is not advanced.
        if (card == null) return;

        textTimer -= dt;
        if (textTimer > 0f) return;

        if (stage == 1)
        {
            // Stage 1 restores clean text every 0.3 s, which also undoes any corruption left over
            // after brainrot falls.
            textTimer = 0.3f;
            titleText.text = card.title;
            descriptionText.text = card.description;
            return;
        }

        float chance;
        bool nuke = false;
        if (stage == 2)
        {
            textTimer = Random.Range(0.3f, 0.6f);
            // In 65% of stage 2 ticks the text stays clean. Otherwise, at b = 50 the chance is
            // 0.06 + 20 * 0.004 = 0.14 per title character.
            if (Random.value > 0.35f)
            {
                titleText.text = card.title;
                descriptionText.text = card.description;
                return;
            }
            chance = 0.06f + (b - 30f) * 0.004f;
        }
        else if (stage == 3)
        {
            textTimer = 0.2f;
            // At b = 100 the chance reaches 0.2 + 30 * 0.01 = 0.5, and 15% of ticks replace the
            // title with ExtremeTitle.
            chance = 0.2f + (b - 70f) * 0.01f;
            nuke = Random.value < 0.15f;
        }
        else
        {
            textTimer = 0.07f;
            chance = 0.45f;
            nuke = Random.value < 0.4f;
        }

        titleText.text = nuke ? ExtremeTitle(card.title) : Glitch(card.title, chance);
        // The description uses 60% of the title's chance, so it stays more readable.
        descriptionText.text = Glitch(card.description, chance * 0.6f);
    }

    /// <summary>
    /// Each character except spaces and newlines is swapped through Leet independently with
    /// probability chance; a chance of 0 returns the text unchanged.
    /// </summary>
    public static string Glitch(string text, float chance)
    {
        var sb = new System.Text.StringBuilder(text.Length);
        foreach (char c in text)
        {
            if (c != ' ' && c != '\n' && Random.value < chance)
                sb.Append(Leet(c));
            else
                sb.Append(c);
        }
        return sb.ToString();
    }

    private static string ExtremeTitle(string text)
    {
        // For example, "cat video" becomes "CAT_VIDEO", then 30% of its characters are glitched
        // and the suffix is appended.
        return Glitch(text.ToUpper().Replace(' ', '_'), 0.3f) + "_ERR0R.exe";
    }

    private static char Leet(char c)
    {
        // Matching ignores case, so the uppercased text from ExtremeTitle still maps to symbols;
        // any other character, digits included, becomes random noise.
        switch (char.ToLower(c))
        {
            case 'a': return '@';
            case 'e': return '3';
            case 'i': return '1';
            case 'o': return '0';
            case 's': return '$';
            case 't': return '7';
            default: return NoiseChars[Random.Range(0, NoiseChars.Length)];
        }
    }

    // --- notifications --------------------------------------------------

    private void UpdateNotifications(int stage, float dt)
    {
        if (stage == 1)
        {
            // Re-arming the timer every frame in stage 1 means the first notification after
            // reaching stage 2 still waits 3–6 s.
            notifTimer = Random.Range(3f, 6f);
            return;
        }

        notifTimer -= dt;
        if (notifTimer > 0f) return;

        // Notifications come every 6–10 s in stage 2, every 1.5–3 s in stage 3 and every 0.25 s in
        // stage 4.
        notifTimer = stage == 2 ? Random.Range(6f, 10f)
                   : stage == 3 ? Random.Range(1.5f, 3f)
                   : 0.25f;

        SpawnNotification(stage);
    }

    private void SpawnNotification(int stage)
    {
        // Spawned under notificationLayer, whose children ResetEffects destroys; offsets range
        // ±650 by ±330 from the anchor.
        GameObject go = Instantiate(notificationPrefab, notificationLayer);
        RectTransform rt = (RectTransform)go.transform;
        rt.anchoredPosition = new Vector2(Random.Range(-650f, 650f), Random.Range(-330f, 330f));

        string message;
        if (stage == 2)
        {
            message = CalmMessages[Random.Range(0, CalmMessages.Length)];
        }
        else
        {
            message = ChaosMessages[Random.Range(0, ChaosMessages.Length)];
            message = Glitch(message, 0.1f);
            rt.localRotation = Quaternion.Euler(0f, 0f, Random.Range(-10f, 10f));
        }

        // The prefab must carry a Notification component.
        go.GetComponent<Notification>().SetText(message);
    }

    // --- scanlines + random flashes / glitch bars ------------------------

    private void UpdateOverlays(int stage, float dt)
    {
        // Scanline alpha eases toward 0, 0.07, 0.16 or 0.3 for stages 1 to 4, so changes fade in
        // rather than jump.
        float targetAlpha = stage == 4 ? 0.3f : stage == 3 ? 0.16f : stage == 2 ? 0.07f : 0f;
        SetAlpha(scanlines, Mathf.Lerp(scanlines.color.a, targetAlpha, 3f * dt));

        flashTimer -= dt;
        // The timer keeps counting down during stage 1, so the first flash can fire as soon as
        // stage 2 begins.
        if (flashTimer <= 0f && stage > 1)
        {
            flashTimer = stage == 3 ? Random.Range(0.6f, 1.5f)
                       : stage == 2 ? Random.Range(3f, 6f)
                       : 0.1f;

            Color c = FlashColors[Random.Range(0, FlashColors.Length)];

            // Fading at 2 per second, a stage 4 flash at 0.35 lasts about 0.18 s, and the 0.5
            // glitch bar fading at 3 per second lasts about 0.17 s.
            float flashAlpha = stage == 4 ? 0.35f : stage == 3 ? 0.14f : 0.06f;
            flash.color = new Color(c.r, c.g, c.b, flashAlpha);

            // random horizontal glitch band
            float y = Random.Range(0.05f, 0.95f);
            glitchBar.rectTransform.anchorMin = new Vector2(0f, y);
            // The band spans 0.5–4% of the height, starting between 5% and 95% of the way up.
            glitchBar.rectTransform.anchorMax = new Vector2(1f, y + Random.Range(0.005f, 0.04f));
            glitchBar.color = new Color(c.r, c.g, c.b, 0.5f);
        }

        SetAlpha(flash, Mathf.MoveTowards(flash.color.a, 0f, dt * 2f));
        SetAlpha(glitchBar, Mathf.MoveTowards(glitchBar.color.a, 0f, dt * 3f));
    }

    private static void SetAlpha(Image img, float a)
    {
        Color c = img.color;
        c.a = a;
        img.color = c;
    }

    /// <summary>
    /// Returns everything to calm at once. The shake and text timers at 0 re-roll on the next
    /// frame, while a flash timer of 2 holds off flashes for two seconds.
    /// </summary>
    public void ResetEffects()
    {
        apocalypse = false;
        shakeTimer = 0f;
        textTimer = 0f;
        flashTimer = 2f;

        rootTarget = Vector2.zero;
        // Checked because this can run before Awake has created the array.
        if (targets != null)
        {
            for (int i = 0; i < targets.Length; i++) targets[i] = Vector2.zero;
        }
        shakeRoot.anchoredPosition = Vector2.zero;
        foreach (var rt in jitterTargets) rt.anchoredPosition = Vector2.zero;

        SetAlpha(scanlines, 0f);
        SetAlpha(flash, 0f);
        SetAlpha(glitchBar, 0f);

        foreach (Transform child in notificationLayer) Destroy(child.gameObject);
    }
}
