using UnityEngine;
using Xunit;

public class ExitTests : Office
{
    [Fact]
    public void Job08_CaughtByTheBossEndsTheGameAndRestartGoesBackToShift1()
    {
        TalkToBoss();
        LoseRound();
        LoseRound(false);
        Vector3 from = Shift.bossChaserTransform.position;
        Host.Wait(0.5f);
        Assert.Equal(1.1f, Vector3.Distance(from, Shift.bossChaserTransform.position), 1);
        Host.Wait(3f);
        Assert.Contains("[FinalTitle] ИГРА ОКОНЧЕНА: БОСС ПОЙМАЛ ВАС!", Screen);
        Assert.Contains("<Restart>\n<Quit>", Screen);
        Assert.Equal(0f, Time.timeScale);
        Assert.True(Host.Button("Restart"));
        Assert.Contains("[BlackScreenText] Смена 1", Screen);
        Assert.Equal(new Vector3(0f, 0f, -2f), Player.transform.position);
        Assert.False(Shift.IsBossWatchingOrChasing);
    }

    [Fact]
    public void Job09_ExitDoorDuringTheChaseLeadsToTheNextShift()
    {
        TalkToBoss();
        LoseRound();
        LoseRound(false);
        Host.Wait(0.6f);
        Turn(180f);
        Host.Hold(2f, KeyCode.W, KeyCode.LeftShift);
        Host.Wait(2f); // the boss is 3 m behind as the door opens, and it takes 1 s
        Host.Press(KeyCode.E);
        Host.Wait(0.5f);
        Assert.Contains("[BlackScreenText] ДЕНЬ ЗАВЕРШЕН УСПЕШНО! / Переход к следующей смене...", Screen);
        Host.Wait(2f);
        Assert.Contains("[ShiftTitle] Смена 2 (Этап 2/3)", Screen);
        Assert.DoesNotContain("FinalTitle", Screen);
        Assert.False(Shift.IsBossWatchingOrChasing);
    }

    [Fact]
    public void Job10_ElevatorArrivesAfterTheShiftsWait()
    {
        CompleteShift();
        CallElevator();
        Assert.Contains("[ThoughtText] Лифт вызван! Держись 5 сек.!", Screen);
        Host.Wait(2f);
        Assert.Matches(@"\[PromptText\] ЛИФТ ЕДЕТ\.\.\. [23][.,]\d СЕК", Screen);
        Host.Wait(3.2f);
        Assert.Contains("Лифт прибыл! Нажми [ E ], чтобы уехать!", Screen);
        Assert.Contains("[PromptText] [ E ] ВОЙТИ В ЛИФТ (ВЫХОД)", Screen);
        Host.Press(KeyCode.E);
        Host.Wait(0.5f);
        Assert.Contains("ЭВАКУАЦИЯ НА ЛИФТЕ УСПЕШНА!", Screen);
        Host.Wait(2f);
        Assert.Contains("[ShiftTitle] Смена 2 (Этап 2/3)", Screen);
    }

    [Fact]
    public void Job11_AllThreeShiftsWin()
    {
        CompleteShift();
        UseExitDoor();
        Host.Wait(3f);
        CompleteShift();
        CallElevator();
        Host.Wait(6.5f);
        Host.Press(KeyCode.E);
        Host.Wait(3f);
        Assert.Contains("Смена 3 (Этап 3/3)", Screen);
        Assert.Equal(25, Shift.CurrentLevel.cardsPerShift);
        CompleteShift();
        UseExitDoor();
        Host.Wait(1.5f);
        Assert.Contains("[FinalTitle] УРА! ВЫ УСПЕШНО ПРОШЛИ ВСЕ 3 ЭТАПА!", Screen);
        Assert.True(Host.Button("Quit"));
        Assert.True(Host.QuitRequested);
    }
}
