using UnityEngine;
using Xunit;

public class CardGameTests : Game
{
    public CardGameTests() : base("Main") { }

    [Fact]
    public void Job15_MenuHowToBackAndQuit()
    {
        Assert.Contains("[Logo] ALGORITHMIC APOCALYPSE", Screen);
        Assert.Contains("<Play>\n<HowTo>\n<Quit>", Screen);
        Assert.True(Host.Button("HowTo"));
        Assert.Contains("[HowToText] Every card is a piece of content", Screen);
        Assert.DoesNotContain("<Play>", Screen);
        Assert.True(Host.Button("Back"));
        Assert.Contains("<Play>", Screen);
        Assert.True(Host.Button("Quit"));
        Assert.True(Host.QuitRequested);
    }

    [Fact]
    public void Job16_StandaloneRoundToAnEndingRestartAndMenu()
    {
        Host.Button("Play");
        Assert.Contains("[Counter] CARD 1 / 20", Screen);
        Assert.Equal(3, Cards.upkeepMoney);
        PlayOnly("SUPPRESS");
        Host.Wait(0.5f);
        Assert.Equal(Ending.Bankruptcy, Get<Ending>(Cards, "currentEnding"));
        Assert.Contains("[EndingTitle] THE FEED HAS ENDED", Screen);
        Assert.DoesNotContain("<PROMOTE>", Screen);
        Assert.True(Host.Button("Restart"));
        Assert.Contains("[Counter] CARD 1 / 20\n", Screen);
        Assert.Equal(60, Cards.Money);
        PlayOnly("SUPPRESS");
        Host.Wait(0.5f);
        Assert.True(Host.Button("Menu"));
        Assert.True(Host.QuitRequested);
    }

    [Fact]
    public void Job17_BrainrotEffectsByStageAndResetForANewRound()
    {
        Random.InitState(17);
        Host.Button("Play");
        BrainrotEffects effects = Cards.effects;
        Host.Wait(7f);
        Assert.DoesNotContain("NotificationText", Screen);
        Assert.Equal(Vector2.zero, effects.shakeRoot.anchoredPosition);
        while (Cards.Brainrot <= 30) Host.Button("PROMOTE");
        for (int i = 0; i < 100 && Object.FindObjectOfType<Notification>() == null; i++) Host.Wait(0.1f);
        Assert.Matches(@"\[NotificationText\] (NEW TREND DETECTED|USERS ARE WATCHING|ADVERTISEMENT REVENUE \+15%|CEO APPROVES YOUR DECISION)", Screen);
        Notification note = Object.FindObjectOfType<Notification>();
        Host.Wait(2.2f);
        Assert.InRange(note.GetComponent<CanvasGroup>().alpha, 0.01f, 0.99f);
        Host.Wait(0.5f);
        Assert.True(note == null);
        while (Cards.Brainrot <= 70) Host.Button("PROMOTE");
        Host.Wait(0.5f);
        Assert.True(effects.scanlines.color.a > 0.07f);
        while (Cards.IsPlaying) Host.Button("PROMOTE");
        Assert.True(effects.apocalypse);
        float shake = 0f, flash = 0f;
        bool corrupted = false;
        for (int i = 0; i < 60; i++)
        {
            Host.Wait(0.1f);
            shake = System.Math.Max(shake, effects.shakeRoot.anchoredPosition.magnitude);
            flash = System.Math.Max(flash, System.Math.Min(effects.flash.color.a, effects.glitchBar.color.a));
            corrupted |= effects.titleText.text.EndsWith("_ERR0R.exe");
        }
        Assert.True(shake > 5f && flash > 0.14f && corrupted);
        Host.Wait(10f);
        Assert.Contains("[EndingTitle]", Screen);
        Assert.True(effects.notificationLayer.childCount > 1);
        Host.Button("Restart");
        Assert.False(effects.apocalypse);
        Assert.Equal(0f, effects.scanlines.color.a);
        Assert.Equal(0, effects.notificationLayer.childCount);
        Assert.Equal(Cards.CurrentCard.title, effects.titleText.text);
    }
}
