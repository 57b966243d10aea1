/*
 * Drives the office scene through the inherited Game helpers: Host simulates time, keys and
 * clicks, and Screen holds the rendered text, GUI and music. ShiftTests cover the start of a
 * shift, walking and sprinting with the stamina bar, and the boss dialogue that puts him at the
 * window. ComputerTests check that the elevator and the exit door stay locked until the boss is
 * talked to and the card quota is met. They also check that sitting at the computer loads the
 * "Main" card scene on top of the office, and that Escape unloads it and brings back the office
 * music.
 */
using UnityEngine;
using Xunit;

public class ShiftTests : Game
{
    [Fact]
    public void Job01_ShiftStartsFromBlackWithHudMusicAndElevator()
    {
        Assert.Contains("[BlackScreenText] Смена 1", Screen);
        // The black intro screen clears after about 2.5 s, and then the HUD, the office hum and
        // the elevator door appear.
        Host.Wait(2.5f);
        Assert.Contains("[ShiftTitle] Смена 1 (Этап 1/3)", Screen);
        Assert.Contains("[Status] СТАТУС: РАБОТА", Screen);
        Assert.DoesNotContain("BlackScreenText", Screen);
        Assert.Contains("♪ office_hum", Screen);
        Assert.Equal(new Vector3(0f, 0f, -2f), Player.transform.position);
        Assert.Equal(1.1f, Find<ElevatorArrival>("ElevatorDoor").transform.localPosition.z);
    }

    [Fact]
    public void Job02_WalkLookSprintAndStaminaBar()
    {
        Host.Wait(1.5f);
        Assert.Contains("GUI \"+\"", Screen);
        Assert.DoesNotContain("GUI white", Screen);
        // Facing -90° makes forward the -x direction, so walking for 1 s moves the player from x =
        // 0 to -2.4.
        Turn(-90f);
        Host.Hold(1f, KeyCode.W);
        Assert.Equal(-2.4f, Player.transform.position.x, 1);
        // Sprinting covers 4.8 units in 1 s, twice the walking speed, and drains stamina, so the
        // white bar shrinks to 107 px.
        Host.Hold(1f, KeyCode.W, KeyCode.LeftShift);
        Assert.Equal(-7.2f, Player.transform.position.x, 1);
        Assert.Contains("GUI white 107x10", Screen);
    }

    [Fact]
    public void Job03_TalkToTheBossThenHeWatchesFromTheWindow()
    {
        Host.Hold(1f, KeyCode.W);
        Assert.Contains("[PromptText] [ E ] ПОГОВОРИТЬ С БОССОМ", Screen);
        // E or a mouse click moves the dialogue on. After the last line the corridor boss is
        // hidden and the window boss appears.
        Host.Press(KeyCode.E);
        Assert.Contains("Опять опаздываешь", Screen);
        Host.Press(KeyCode.E);
        Assert.Contains("Марш за компьютер", Screen);
        Host.Click();
        Assert.Contains("Я слежу за тобой через окно", Screen);
        Host.Press(KeyCode.E);
        Host.Wait(0.5f);
        Assert.Contains("Смена началась!", Screen);
        Assert.True(Shift.IsBossWatchingOrChasing);
        Assert.False(Shift.bossCorridorObject.activeSelf);
        Assert.Contains("→ BossWindow (boss_normal)", Screen);
    }
}

public class ComputerTests : Game
{
    [Fact]
    public void Job04_DoorAndElevatorLockedBeforeTheWork()
    {
        // The elevator behind the start refuses calls before the boss talk. After the talk it
        // refuses until all 20 cards are done.
        Turn(180f);
        Host.Hold(0.5f, KeyCode.W);
        Assert.Contains("[PromptText] [ E ] ВЫЗВАТЬ ЛИФТ", Screen);
        Host.Press(KeyCode.E);
        Assert.Contains("«Рабочий день ещё не начат»", Screen);
        Host.Hold(0.5f, KeyCode.S);
        Turn(180f);
        TalkToBoss();
        Turn(180f);
        Host.Hold(1f, KeyCode.W);
        Host.Press(KeyCode.E);
        Assert.Contains("Сначала доделай все карточки смены за ПК (20 шт)!", Screen);
        Host.Hold(1f, KeyCode.S);
        Turn(90f);
        Host.Hold(3.5f, KeyCode.W);
        // The exit door lies 3.5 s of walking to the side and stays locked for the same reasons.
        // Standing up from the computer without finishing does not open it either.
        Assert.Contains("[PromptText] [ E ] ДВЕРЬ ЗАПЕРТА (НУЖНА НОРМА)", Screen);
        Host.Press(KeyCode.E);
        Assert.Contains("«Рабочий день ещё не начат»", Screen);
        Host.Hold(3.5f, KeyCode.S);
        Turn(90f);
        SitAtComputer();
        Host.Press(KeyCode.Escape);
        Host.Wait(1f);
        Turn(180f);
        Host.Hold(4f, KeyCode.W);
        Host.Press(KeyCode.E);
        Assert.Contains("Дверь заперта! Норма карточек не выполнена (20 шт).", Screen);
    }

    [Fact]
    public void Job05_SitLoadsTheCardGameAndEscapeStandsUp()
    {
        Turn(60f);
        Host.Hold(1f, KeyCode.W);
        Host.Press(KeyCode.E);
        // Sitting down before the boss talk is refused and leaves the player standing.
        Assert.Contains("Сначала поговори с боссом", Screen);
        Assert.False(Player.sitting);
        Host.Hold(1f, KeyCode.S);
        Turn(-60f);
        TalkToBoss();
        SitAtComputer();
        Assert.True(Player.sitting);
        Assert.True(Vector3.Distance(Player.sittingCameraPoint.position, Player.viewCamera.transform.position) < 0.01f);
        Assert.Contains("[Counter] CARD 1 / 20", Screen);
        Assert.Equal(2, Cards.upkeepAttention);
        // The card scene must not add a second camera or EventSystem to the office.
        Assert.Single(Object.FindObjectsByType<Camera>(FindObjectsSortMode.None));
        Assert.Single(Object.FindObjectsByType<UnityEngine.EventSystems.EventSystem>(FindObjectsSortMode.None));
        Assert.Contains("♪ pc_work_music", Screen);
        Assert.DoesNotContain("office_hum", Screen);
        Host.Press(KeyCode.Escape);
        Host.Wait(1f);
        Assert.False(Player.sitting);
        // Escape unloads "Main", so the Cards reference becomes null and no pause screen is left
        // behind.
        Assert.True(Cards == null);
        Assert.False(UnityEngine.SceneManagement.SceneManager.GetSceneByName("Main").isLoaded);
        Assert.Contains("♪ office_hum", Screen);
        Assert.DoesNotContain("ПАУЗА", Screen);
    }
}
