using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts a scene as the example does, and reads what the scripts keep private.
public abstract class Game : IDisposable
{
    protected Game(string scene = "Office")
    {
        Host.Reset();
        Scenes.Register();
        Host.Load(scene);
        Host.Wait(0.1f);
    }

    public void Dispose() => Assert.Empty(Host.Errors);

    protected static OfficeShiftManager Shift => OfficeShiftManager.Instance;
    protected static HorrorRoomPlayer Player => Shift.player;
    protected static GameManager Cards => GameManager.Instance;
    protected static string Screen => Host.Screen();

    protected static T Get<T>(object target, string field) =>
        (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);

    protected static T Find<T>(string name) where T : Component =>
        UnityEngine.Object.FindObjectsByType<T>(FindObjectsSortMode.None).First(c => c.name == name);

    protected static void Turn(float degrees) => Host.Mouse(degrees / Player.mouseSensitivity, 0f);

    // Walk into the corridor boss's zone and hear him out.
    protected static void TalkToBoss()
    {
        Host.Hold(1f, KeyCode.W);
        for (int i = 0; i < 4; i++) Host.Press(KeyCode.E);
    }

    protected static void SitAtComputer()
    {
        Turn(90f);
        Host.Hold(1f, KeyCode.W);
        Host.Press(KeyCode.E);
        Host.Wait(1f);
    }

    // The README's careful play: suppress past 60 brainrot, else raise the lower of attention and money.
    protected static void PlayCarefully()
    {
        while (Cards != null && Cards.IsPlaying)
        {
            Assert.True(Host.Button(Cards.Brainrot > 60 ? "SUPPRESS" : Cards.Attention < Cards.Money ? "PROMOTE" : "MONETIZE"));
        }
    }

    protected static void PlayOnly(string button)
    {
        while (Cards != null && Cards.IsPlaying) Assert.True(Host.Button(button));
    }
}

public abstract class Office : Game
{
    // From the spawn point: the talk, the computer and the whole quota, ending up standing by the desk.
    protected static void CompleteShift()
    {
        TalkToBoss();
        SitAtComputer();
        PlayCarefully();
        Host.Wait(1f);
    }

    protected static void UseExitDoor()
    {
        Turn(180f);
        Host.Hold(4f, KeyCode.W);
        Host.Press(KeyCode.E);
    }

    protected static void CallElevator()
    {
        Turn(121.6f);
        Host.Hold(1f, KeyCode.W);
        Host.Press(KeyCode.E);
    }

    // Loses a round with careless play; the second loss in shift 1 starts the chase.
    protected static void LoseRound(bool andWalkBack = true)
    {
        SitAtComputer();
        PlayOnly("SUPPRESS");
        if (!andWalkBack) return;
        Host.Wait(1f);
        Turn(180f);
        Host.Hold(1f, KeyCode.W);
        Turn(90f);
    }
}
