using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class PauseTests : Office
{
    [Fact]
    public void Job12_EscapePausesResumeGoesOnQuitEnds()
    {
        Host.Press(KeyCode.Escape);
        Assert.Contains("[PauseTitle] ПАУЗА", Screen);
        Assert.Contains("<Resume>\n<Quit>", Screen);
        Assert.Equal(0f, Time.timeScale);
        Host.Hold(1f, KeyCode.W);
        Assert.Equal(-2f, Player.transform.position.z);
        Assert.True(Host.Button("Resume"));
        Assert.DoesNotContain("ПАУЗА", Screen);
        Host.Hold(1f, KeyCode.W);
        Assert.Equal(0.4f, Player.transform.position.z, 1);
        Host.Press(KeyCode.Escape);
        Assert.True(Host.Button("Quit"));
        Assert.True(Host.QuitRequested);
    }

    [Fact]
    public void Job13_ScareOnFAndOnTheFirstLookAtTheWindowAfterTheComputer()
    {
        Host.Press(KeyCode.F);
        Assert.True(Player.windowFigure.activeSelf);
        Assert.Contains("| light ScareLight", Screen);
        Host.Wait(1.5f);
        Assert.False(Player.windowFigure.activeSelf);
        Assert.DoesNotContain("ScareLight", Screen);
        TalkToBoss();
        SitAtComputer();
        Host.Press(KeyCode.Escape);
        Host.Wait(1f);
        Assert.DoesNotContain("ScareLight", Screen);
        Turn(-107.5f);
        Assert.Contains("| light ScareLight", Screen);
    }

    [Fact]
    public void Job14_OfficeUIManagerBesideTheOffice()
    {
        OfficeUIManager ui = null;
        SceneManager.Register("OfficeUI", () =>
        {
            ui = new GameObject("OfficeUIManager").AddComponent<OfficeUIManager>();
            ui.hudPanel = Panel("UiHud");
            ui.pauseMenuPanel = Panel("UiPause");
            ui.finalMenuPanel = Panel("UiFinal");
            ui.shiftTitleLabel = Panel("UiShift", ui.hudPanel).AddComponent<Text>();
            ui.statusLabel = Panel("UiStatus", ui.hudPanel).AddComponent<Text>();
            ui.finalTitleText = Panel("UiFinalTitle", ui.finalMenuPanel).AddComponent<Text>();
            ui.resumeButton = Panel("UiResume", ui.pauseMenuPanel).AddComponent<Button>();
            ui.pauseQuitButton = Panel("UiPauseQuit", ui.pauseMenuPanel).AddComponent<Button>();
            ui.restartButton = Panel("UiRestart", ui.finalMenuPanel).AddComponent<Button>();
            ui.finalQuitButton = Panel("UiFinalQuit", ui.finalMenuPanel).AddComponent<Button>();
        });
        SceneManager.LoadSceneAsync("OfficeUI", LoadSceneMode.Additive);
        Host.Wait(0.1f);
        Assert.Same(ui, OfficeUIManager.Instance);
        Assert.Contains("[UiShift] Смена 1\n[UiStatus] СТАТУС: РАБОТА", Screen);
        Assert.DoesNotContain("<UiResume>", Screen);
        ui.ShowPauseMenu(true);
        Assert.True(Host.Button("UiResume"));
        Assert.Equal(0f, Time.timeScale);
        ui.ShowPauseMenu(false);
        Shift.StartShift(2);
        ui.ShowFinalMenu(true, "КОНЕЦ");
        Host.Wait(0.1f);
        Assert.Contains("[UiFinalTitle] КОНЕЦ\n<UiRestart>\n<UiFinalQuit>", Screen);
        Assert.True(Host.Button("UiRestart"));
        Assert.Equal(0, Shift.currentLevelIndex);
        Assert.DoesNotContain("UiFinalTitle", Screen);
        ui.ShowPauseMenu(true);
        Assert.True(Host.Button("UiPauseQuit"));
        Assert.True(Host.QuitRequested);
    }

    static GameObject Panel(string name, GameObject parent = null)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent != null ? parent.transform : null, false);
        return go;
    }
}
