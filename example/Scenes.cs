/*
 * Builds the two scenes in code and registers each builder under its scene name with SceneManager,
 * which runs the builder when that scene loads; Register has to run before the first load. The
 * card assets are read once, at registration. Each Unity YAML .asset file is parsed line by line,
 * its class is found by matching its m_Script guid against the .cs.meta files, and its public
 * string, int and enum fields are filled by reflection. BuildOffice and BuildMain make objects
 * through the small helpers at the end, then assign them to the fields of each scene's managers.
 * Every load of Main reuses the one card array and notification prefab made at registration.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// The two scenes as the Unity editor would have saved them, built in code, with every reference wired.
public static class Scenes
{
    /// <summary>
    /// Work that must be done once runs here, before any scene exists. A missing Assets or
    /// Assets/Cards folder throws out of this method, so no scene gets registered.
    /// </summary>
    public static void Register()
    {
        CardData[] cards = LoadCards(Path.Combine(AppContext.BaseDirectory, "Assets"));
        GameObject notification = NotificationPrefab();
        SceneManager.Register("Office", BuildOffice);
        // The lambda captures cards and notification, so each load of Main wires the same CardData
        // objects and the same prefab rather than reading the files again.
        SceneManager.Register("Main", () => BuildMain(cards, notification));
    }

    // --- "Office": the 3D room (metres; the player spawns facing north) ---

    static void BuildOffice()
    {
        // Each scene adds its own EventSystem; Host.Button clicks nothing while
        // EventSystem.current is null.
        Ui("EventSystem", null).AddComponent<EventSystem>();
        OfficeShiftManager shift = new GameObject("OfficeShiftManager").AddComponent<OfficeShiftManager>();
        // Three separate sources sit at the manager's own position, so each of the three tracks
        // has a source of its own.
        shift.backgroundAudioSource = Place("RoomMusic", shift.transform, Vector3.zero).AddComponent<AudioSource>();
        shift.pcMusicAudioSource = Place("PcMusic", shift.transform, Vector3.zero).AddComponent<AudioSource>();
        shift.chaseAudioSource = Place("ChaseMusic", shift.transform, Vector3.zero).AddComponent<AudioSource>();
        shift.defaultRoomMusic = new AudioClip("office_hum", 60f);
        shift.pcWorkMusic = new AudioClip("pc_work_music", 60f);
        shift.chaseMusicVariants = new[] { new AudioClip("chase_music_1", 60f), new AudioClip("chase_music_2", 60f) };

        GameObject body = Place("Player", null, new Vector3(0f, 0f, -2f));
        body.tag = "Player";
        HorrorRoomPlayer player = body.AddComponent<HorrorRoomPlayer>();
        shift.player = player;
        shift.playerSpawnPoint = Place("PlayerSpawn", null, new Vector3(0f, 0f, -2f)).transform;
        // SetParent keeps local values, so the camera sits 1.6 m above the body's origin, which is
        // on the floor at y 0.
        player.viewCamera = Place("PlayerCamera", body.transform, new Vector3(0f, 1.6f, 0f)).AddComponent<Camera>();
        player.monitorRoot = Solid("Monitor", null, new Vector3(4.5f, 1.3f, 0.5f), Vector3.zero, new Vector3(0.3f, 0.8f, 1.2f)).transform;
        player.sittingCameraPoint = Place("SittingCameraPoint", null, new Vector3(3.9f, 1.35f, 0.5f)).transform;
        // A yaw of 90° turns forward to +x, which Host.Screen prints as heading 90. A ray from
        // (3.9, 1.35, 0.5) along +x meets the Monitor box, which spans x 4.35 to 4.65, y 0.9 to
        // 1.7 and z -0.1 to 1.1, at 0.45 m.
        player.sittingCameraPoint.rotation = Quaternion.Euler(0f, 90f, 0f);
        player.windowLookTarget = Place("WindowLookTarget", null, new Vector3(0f, 1.6f, 8f)).transform;
        player.windowFigure = Solid("WindowFigure", null, new Vector3(-1.5f, 1.6f, 8.6f), Vector3.zero, new Vector3(0.8f, 1.8f, 0.1f));
        player.scareLight = Place("ScareLight", null, new Vector3(0f, 3f, 5f)).AddComponent<Light>();

        // The collider's center is raised by half its height, so the 2.5 m box stands on the
        // floor, from y 0 to 2.5, rather than being half buried.
        shift.exitDoor = Solid("ExitDoor", null, new Vector3(-10f, 0f, 0.5f), new Vector3(0f, 1.25f, 0f), new Vector3(0.2f, 2.5f, 2f)).transform;
        GameObject elevator = Solid("Elevator", null, new Vector3(0f, 0f, -3.5f), new Vector3(0f, 1.25f, 0f), new Vector3(0.2f, 2.5f, 2.4f));
        // After the yaw, the box's 2.4 m width runs along world x and its 0.2 m thickness along z,
        // so it makes a wall from z -3.6 to -3.4, 1.5 m behind the spawn point.
        elevator.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
        shift.elevator = elevator.transform;
        // The door is a child of the elevator, so its local position and box are given in the
        // elevator's rotated frame.
        GameObject door = Solid("ElevatorDoor", elevator.transform, new Vector3(-0.15f, 0f, 1.1f), new Vector3(0f, 1.2f, 0f), new Vector3(0.1f, 2.4f, 1.1f));
        // Nothing in this method adds an AudioSource to the door, so this line depends on
        // ElevatorArrival bringing one with it.
        door.AddComponent<ElevatorArrival>().GetComponent<AudioSource>().clip = new AudioClip("elevator_ding", 1.5f);

        GameObject corridorBoss = Solid("BossCorridor", null, new Vector3(0f, 0f, 1f), new Vector3(0f, 1f, 0f), new Vector3(3f, 2f, 2f));
        // As a trigger, the box gets enter and exit messages to BossTriggerZone when the player
        // passes through. Physics tests only the controller's position: at (0, 0, z) the local
        // point is (0, -1, z - 1) against half sizes (1.5, 1, 1), so the player is inside from z 0
        // to 2, that is 2 m north of the spawn point. Rays still hit triggers, so looking north
        // from the spawn view at (0, 1.6, -2) reports BossCorridor at 2 m.
        corridorBoss.GetComponent<BoxCollider>().isTrigger = true;
        corridorBoss.AddComponent<BossTriggerZone>();
        shift.bossCorridorObject = corridorBoss;
        GameObject windowBoss = Solid("BossWindow", null, new Vector3(0f, 1.6f, 9f), Vector3.zero, new Vector3(1f, 2f, 0.2f));
        shift.bossWindowTransform = windowBoss.transform;
        // Host.Screen names a hit collider's sprite, so giving the window's collider a
        // SpriteRenderer lets the printed view tell the normal boss sprite from the angry one.
        shift.bossSpriteRenderer = windowBoss.AddComponent<SpriteRenderer>();
        shift.normalBossSprite = new Sprite("boss_normal");
        shift.angryBossSprite = new Sprite("boss_angry");
        shift.bossChaserTransform = Solid("BossChaser", null, new Vector3(6f, 0f, 2.5f), new Vector3(0f, 1f, 0f), new Vector3(0.8f, 2f, 0.8f)).transform;
        // The chase spawn point is a separate object at the chaser's starting spot, so that spot
        // stays known after the chaser moves.
        shift.bossChaseSpawnPoint = Place("BossChaseSpawn", null, new Vector3(6f, 0f, 2.5f)).transform;

        Transform canvas = Ui("OfficeCanvas", null).transform;
        shift.hudStatusPanel = Ui("HUD", canvas);
        // Labels made with empty text get their text set at run time; until then they show
        // nothing.
        shift.shiftTitleLabel = Label("ShiftTitle", shift.hudStatusPanel.transform, "");
        shift.statusLabel = Label("Status", shift.hudStatusPanel.transform, "");
        shift.bossPromptPanel = Ui("BossPrompt", canvas);
        Label("BossPromptText", shift.bossPromptPanel.transform, "БОСС ЖДЁТ ТЕБЯ");
        shift.dialoguePanel = Ui("Dialogue", canvas);
        shift.dialogueTextUI = Label("DialogueText", shift.dialoguePanel.transform, "");
        shift.thoughtPanel = Ui("Thought", canvas);
        shift.thoughtTextUI = Label("ThoughtText", shift.thoughtPanel.transform, "");
        shift.pcPointerUI = Ui("PcPointer", canvas);
        Label("PcPointerText", shift.pcPointerUI.transform, "→ ТВОЙ КОМПЬЮТЕР");
        shift.interactionPromptPanel = Ui("InteractionPrompt", canvas);
        shift.interactionPromptText = Label("PromptText", shift.interactionPromptPanel.transform, "");

        shift.pauseMenuPanel = Ui("PauseMenu", canvas);
        Label("PauseTitle", shift.pauseMenuPanel.transform, "ПАУЗА");
        shift.resumeButton = Button("Resume", shift.pauseMenuPanel.transform);
        // Both menus have a button named Quit. Host.Button takes the first shown button with that
        // name, so which one is clicked depends on which panel is shown.
        shift.pauseQuitButton = Button("Quit", shift.pauseMenuPanel.transform);
        shift.finalMenuPanel = Ui("FinalMenu", canvas);
        shift.finalTitleText = Label("FinalTitle", shift.finalMenuPanel.transform, "");
        shift.restartButton = Button("Restart", shift.finalMenuPanel.transform);
        shift.quitButton = Button("Quit", shift.finalMenuPanel.transform);

        // The black screen is made last, so in Unity's sibling order it draws over every other
        // panel on this canvas.
        GameObject black = Ui("BlackScreen", canvas);
        shift.blackScreenCanvasGroup = black.AddComponent<CanvasGroup>();
        shift.blackScreenCenterTextUI = Label("BlackScreenText", black.transform, "");
    }

    // --- "Main": the card game on the office PC ---

    static void BuildMain(CardData[] cards, GameObject notificationPrefab)
    {
        // Host.Screen reports the first enabled camera it finds, so this scene has just this one.
        Place("MainCamera", null, Vector3.zero).AddComponent<Camera>();
        Ui("EventSystem", null).AddComponent<EventSystem>();
        GameManager game = new GameObject("GameManager").AddComponent<GameManager>();
        game.allCards = cards;
        Transform canvas = Ui("MainCanvas", null).transform;

        // The menu is the only top-level panel created active; the how-to, game and ending panels
        // pass false to Ui, so only the menu shows on load.
        game.menuPanel = Ui("Menu", canvas);
        Label("Logo", game.menuPanel.transform, "ALGORITHMIC APOCALYPSE");
        Label("Tagline", game.menuPanel.transform, "You are the algorithm. You decide what the world sees.");
        game.playButton = Button("Play", game.menuPanel.transform);
        game.howToButton = Button("HowTo", game.menuPanel.transform);
        game.quitButton = Button("Quit", game.menuPanel.transform);

        game.howToPanel = Ui("HowToPanel", canvas, false);
        Label("HowToText", game.howToPanel.transform, "Every card is a piece of content: PROMOTE it, MONETIZE it or SUPPRESS it. "
            + "Running the feed costs attention and money on every card, and past 70 brainrot the audience drains away. "
            + "Keep ATTENTION and MONEY above 0 and BRAINROT under 100 until the last card to reach the IPO.");
        game.howToBackButton = Button("Back", game.howToPanel.transform);

        game.gamePanel = Ui("Game", canvas, false);
        // Screen is the one parent of the background, content and overlay layers, so shaking
        // Screen moves all of them together.
        RectTransform screen = (RectTransform)Ui("Screen", game.gamePanel.transform).transform;
        RectTransform background = (RectTransform)Ui("Background", screen).AddComponent<Image>().transform;
        RectTransform content = (RectTransform)Ui("Content", screen).transform;
        game.cardRect = (RectTransform)Ui("Card", content).transform;
        game.cardPanelBackground = game.cardRect.gameObject.AddComponent<Image>();
        game.customCardPanelSprite = new Sprite("card_panel");
        game.categoryBg = Ui("CategoryBg", game.cardRect).AddComponent<Image>();
        game.categoryText = Label("Category", game.categoryBg.transform, "");
        game.thumbnail = Ui("Thumbnail", game.cardRect).AddComponent<Image>();
        game.titleText = Label("Title", game.cardRect, "");
        game.descriptionText = Label("Description", game.cardRect, "");
        game.engagementText = Label("Engagement", game.cardRect, "");
        // Fill hands back the bar's fill rect and, through out, the label of the same stat, so
        // each stat needs a single call.
        game.attentionFill = Fill("Attention", content, out game.attentionLabel);
        game.moneyFill = Fill("Money", content, out game.moneyLabel);
        game.brainrotFill = Fill("Brainrot", content, out game.brainrotLabel);
        game.counterText = Label("Counter", content, "");
        game.promoteButton = Button("PROMOTE", content);
        game.monetizeButton = Button("MONETIZE", content);
        game.suppressButton = Button("SUPPRESS", content);
        game.promoteButtonSprite = new Sprite("button_promote");
        game.monetizeButtonSprite = new Sprite("button_monetize");
        game.suppressButtonSprite = new Sprite("button_suppress");

        game.endingPanel = Ui("Ending", canvas, false);
        game.endingBackground = game.endingPanel.AddComponent<Image>();
        game.endingTitle = Label("EndingTitle", game.endingPanel.transform, "THE FEED HAS ENDED");
        game.endingBody = Label("EndingBody", game.endingPanel.transform, "The algorithm has made its last choice.");
        game.endingStats = Label("EndingStats", game.endingPanel.transform, "");
        game.restartButton = Button("Restart", game.endingPanel.transform);
        game.endingMenuButton = Button("Menu", game.endingPanel.transform);

        BrainrotEffects effects = new GameObject("BrainrotEffects").AddComponent<BrainrotEffects>();
        game.effects = effects;
        // GameManager and BrainrotEffects hold references to each other, and both links are set
        // here.
        effects.game = game;
        effects.shakeRoot = screen;
        effects.jitterTargets = new[] { background, content, game.cardRect };
        effects.titleText = game.titleText;
        effects.descriptionText = game.descriptionText;
        // The notification layer and the overlays are added after Content, so in sibling order
        // they draw over the card.
        effects.notificationLayer = (RectTransform)Ui("Notifications", screen).transform;
        effects.notificationPrefab = notificationPrefab;
        effects.scanlines = Ui("Scanlines", screen).AddComponent<Image>();
        effects.flash = Ui("Flash", screen).AddComponent<Image>();
        effects.glitchBar = Ui("GlitchBar", screen).AddComponent<Image>();
    }

    // A prefab is an asset: made outside any scene, it gets no messages until instantiated.
    static GameObject NotificationPrefab()
    {
        GameObject prefab = Ui("Notification", null);
        prefab.AddComponent<CanvasGroup>();
        prefab.AddComponent<Notification>().label = Label("NotificationText", prefab.transform, "");
        return prefab;
    }

    // --- card assets: CardData in Unity's YAML, the class found through m_Script's guid and the .cs.meta files ---

    public static CardData[] LoadCards(string assets)
    {
        // Each guid maps to the file name without ".cs.meta", for example "CardData.cs.meta" gives
        // "CardData". Two meta files with the same guid make ToDictionary throw ArgumentException.
        // A meta file with no guid line yields a null key and also throws.
        Dictionary<string, string> scripts = Directory.GetFiles(assets, "*.cs.meta", SearchOption.AllDirectories)
            .ToDictionary(meta => Value(File.ReadAllLines(meta), "guid"), meta => Path.GetFileName(meta).Replace(".cs.meta", ""));
        // Ordinal sorting keeps the card order the same on every machine; it compares characters
        // one by one, so "Card10.asset" comes before "Card2.asset". The cast throws if any asset's
        // script is some class other than CardData.
        return Directory.GetFiles(Path.Combine(assets, "Cards"), "*.asset").OrderBy(f => f, StringComparer.Ordinal)
            .Select(f => (CardData)LoadAsset(File.ReadAllLines(f), scripts)).ToArray();
    }

    static ScriptableObject LoadAsset(string[] lines, Dictionary<string, string> scripts)
    {
        // The m_Script value is an inline map; the group takes the word after "guid: ". An asset
        // with no guid entry gives an empty string, which throws KeyNotFoundException on the next
        // line, and an asset with no m_Script line passes null to Regex.Match, which throws.
        string guid = Regex.Match(Value(lines, "m_Script"), @"guid: (\w+)").Groups[1].Value;
        // The name from the meta file carries no namespace, so the class must be in the global
        // namespace of CardData's assembly; the true argument makes a missing type throw rather
        // than return null.
        Type type = typeof(CardData).Assembly.GetType(scripts[guid], true);
        ScriptableObject asset = ScriptableObject.CreateInstance(type);
        asset.name = Value(lines, "m_Name");
        foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            // Each public instance field is looked up by its own name as a YAML key.
            string value = Value(lines, field.Name);
            // A key that is absent leaves the field at its default. "{fileID: 0}" is how Unity's
            // YAML writes a null reference, so such a field is skipped too. Other references, and
            // fields of any type but string, int or enum, match no branch below and stay unset.
            if (value == null || value.StartsWith("{fileID: 0}")) continue;
            // A single-quoted scalar loses its quotes and has its doubled quotes turned back into
            // one, so 'It''s' becomes It's. Any other string is stored as it stands on the line.
            if (field.FieldType == typeof(string)) field.SetValue(asset, value.StartsWith("'") ? value.Trim('\'').Replace("''", "'") : value);
            else if (field.FieldType == typeof(int)) field.SetValue(asset, int.Parse(value));
            else if (field.FieldType.IsEnum) field.SetValue(asset, Enum.ToObject(field.FieldType, int.Parse(value)));
        }
        return asset;
    }

    /// <summary>
    /// Lines are matched after trimming, so indented keys count, and the first match wins. For
    /// example, "  title: Hello" with key "title" gives "Hello", and "title:" gives an empty
    /// string. Null comes back when no line has the key. The colon in the test keeps "m_Name" from
    /// matching a longer key such as "m_NameX".
    /// </summary>
    static string Value(string[] lines, string key) => lines.Select(l => l.Trim()).Where(l => l.StartsWith(key + ":"))
        .Select(l => l.Substring(key.Length + 1).Trim()).FirstOrDefault();

    // --- helpers that stand for the editor's hierarchy ---

    static GameObject Place(string name, Transform parent, Vector3 localPosition)
    {
        GameObject go = new GameObject(name);
        // With worldPositionStays false, the local position set next is taken relative to the
        // parent; a null parent makes the object a root.
        go.transform.SetParent(parent, false);
        go.transform.localPosition = localPosition;
        return go;
    }

    static GameObject Solid(string name, Transform parent, Vector3 localPosition, Vector3 center, Vector3 size)
    {
        GameObject go = Place(name, parent, localPosition);
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.center = center;
        // The center offsets the box from the object's origin, and the size is its full extent on
        // each axis, not half of it.
        box.size = size;
        return go;
    }

    static GameObject Ui(string name, Transform parent, bool active = true)
    {
        // Passing RectTransform to the constructor gives every UI object a RectTransform, so
        // callers can cast its transform.
        GameObject go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        // An object made inactive does not receive Awake until it becomes active in a loaded
        // scene. Children added to it later stay active themselves but are inactive in the
        // hierarchy.
        go.SetActive(active);
        return go;
    }

    static Text Label(string name, Transform parent, string text)
    {
        Text label = Ui(name, parent).AddComponent<Text>();
        label.text = text;
        return label;
    }

    static Button Button(string name, Transform parent)
    {
        GameObject go = Ui(name, parent);
        go.AddComponent<Image>();
        return go.AddComponent<Button>();
    }

    static RectTransform Fill(string stat, Transform parent, out Text label)
    {
        // For stat "Attention", this makes AttentionBar with two children, the label Attention and
        // the image AttentionFill, and returns the fill's rect for sizing.
        GameObject bar = Ui(stat + "Bar", parent);
        label = Label(stat, bar.transform, "");
        return (RectTransform)Ui(stat + "Fill", bar.transform).AddComponent<Image>().transform;
    }
}
