/*
 * Checks game rules against the card scene and the office. CardRules loads "Main", presses Play,
 * and writes GameManager properties through reflection so that each rule starts from an exact
 * state. It calls the private CheckEnding directly to test the order in which endings win.
 * BossRules uses the office helpers to test chase triggers, the catch distance, a shift without a
 * corridor boss, and the elevator countdown.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class CardRules : Game
{
    public CardRules() : base("Main") { Host.Button("Play"); }

    /// <summary>
    /// Writes a public GameManager property on the current Cards instance by name, so its setter
    /// must be reachable through reflection.
    /// </summary>
    static void Set(string property, object value) => typeof(GameManager).GetProperty(property).SetValue(Cards, value);

    /// <summary>
    /// The rows show the priority: brainrot 100 wins even at zero money, then zero money, then zero
    /// attention. IPO needs all three clear and card 20, so card 19 gives None.
    /// </summary>
    [Theory]
    [InlineData(100, 0, 0, 1, Ending.BrainrotApocalypse)]
    [InlineData(99, 0, 0, 1, Ending.Bankruptcy)]
    [InlineData(99, 1, 0, 1, Ending.AudienceLost)]
    [InlineData(99, 1, 1, 20, Ending.IPO)]
    [InlineData(99, 1, 1, 19, Ending.None)]
    public void CheckEndingOrder(int brainrot, int money, int attention, int card, Ending expected)
    {
        Set("Brainrot", brainrot);
        Set("Money", money);
        Set("Attention", attention);
        Set("CardNumber", card);
        MethodInfo check = typeof(GameManager).GetMethod("CheckEnding", BindingFlags.Instance | BindingFlags.NonPublic);
        Assert.Equal(expected, check.Invoke(Cards, null));
    }

    [Theory]
    [InlineData(64, false)]
    [InlineData(65, true)]
    public void UpkeepAlwaysAndAttentionDrainPast70Brainrot(int brainrot, bool drained)
    {
        CardData dance = Cards.allCards.Single(c => c.name == "DanceChallenge");
        Set("CurrentCard", dance);
        Set("Brainrot", brainrot);
        Set("Attention", 50);
        Set("Money", 50);
        Host.Button("PROMOTE");
        Assert.Equal(50 + dance.promoteAttention - 3 - (drained ? 3 : 0), Cards.Attention);
        Assert.Equal(50 + dance.promoteMoney - 3, Cards.Money);
        Assert.Equal(brainrot + dance.promoteBrainrot, Cards.Brainrot);
    }

    [Fact]
    public void MonetizingEveryCardLosesTheAudience()
    {
        // Monetizing alone wears attention down to zero before card 20, so the ending is
        // AudienceLost.
        PlayOnly("MONETIZE");
        Host.Wait(0.5f);
        Assert.Equal(Ending.AudienceLost, Get<Ending>(Cards, "currentEnding"));
    }

    [Fact]
    public void GlitchLeetsLettersAndNoisesTheRestButKeepsSpacesAndLines()
    {
        Assert.Equal("Sale at 10", BrainrotEffects.Glitch("Sale at 10", 0f));
        Assert.Equal("@3 10$7\n@", BrainrotEffects.Glitch("AE IOST\na", 1f));
        Assert.All(BrainrotEffects.Glitch("xyz", 1f), c => Assert.Contains(c, "#%&*?/\\<>"));
    }
}

public class BossRules : Office
{
    [Theory]
    [InlineData(0, Ending.Bankruptcy, false)]
    [InlineData(1, Ending.AudienceLost, false)]
    [InlineData(2, Ending.Bankruptcy, true)]
    [InlineData(0, Ending.BrainrotApocalypse, true)]
    public void FirstMistakeChasesOnlyPastTheShiftsAllowanceOrOnApocalypse(int shift, Ending ending, bool chase)
    {
        Shift.StartShift(shift);
        Shift.OnMiniGameFinished(false, ending);
        Assert.Equal(chase, Shift.IsBossWatchingOrChasing);
    }

    [Theory]
    [InlineData(1.3f, true)]
    [InlineData(1.4f, false)]
    public void CaughtWithinTheCatchDistanceOnTheFloor(float distance, bool caught)
    {
        Shift.levels[0].bossChaseSpeed = 0f;
        Shift.OnMiniGameFinished(false, Ending.BrainrotApocalypse);
        Shift.bossChaserTransform.position = Player.transform.position + new Vector3(distance, 3f, 0f);
        Host.Wait(0.1f);
        Assert.Equal(caught, Get<bool>(Shift, "gameIsFinished"));
    }

    [Fact]
    public void WithoutACorridorBossTheNextShiftNeedsNoTalk()
    {
        // With the corridor boss gone, shift 1 goes straight to the computer, and its quota is 23
        // cards.
        Shift.bossCorridorObject.SetActive(false);
        Shift.bossCorridorObject = null;
        Shift.StartShift(1);
        Host.Hold(1f, KeyCode.W);
        SitAtComputer();
        Assert.Contains("[Counter] CARD 1 / 23", Screen);
    }

    [Fact]
    public void ElevatorCalledDuringTheChaseWaitsTheShiftsTime()
    {
        // Shift 2 gives the elevator 7 seconds. After about 1.2 s the second call reports roughly
        // 5.8 s left.
        Shift.StartShift(2);
        TalkToBoss();
        Shift.OnMiniGameFinished(false, Ending.Bankruptcy);
        Shift.TryUseElevator();
        Host.Wait(0.1f);
        Assert.Contains("Лифт вызван! Держись 7 сек.!", Screen);
        Host.Wait(1f);
        Shift.TryUseElevator();
        Host.Wait(0.1f);
        Assert.Matches(@"Жди! Лифт приедет через 5[.,]\d сек\.", Screen);
    }
}
