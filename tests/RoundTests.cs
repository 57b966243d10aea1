/*
 * Runs the card round inside the office scene through the inherited helpers. One test plays cards
 * and checks each card's effects, the per-card upkeep, the counter and the money bar. Two others
 * check that mistakes bring out the angry boss and then the chase, and that an IPO finishes the
 * shift.
 */
using UnityEngine;
using Xunit;

public class RoundTests : Office
{
    [Fact]
    public void Job06_CardButtonsApplyEffectsAndUpkeep()
    {
        // A fixed seed keeps the drawn cards the same from run to run.
        Random.InitState(6);
        TalkToBoss();
        SitAtComputer();
        CardData card = Cards.CurrentCard;
        Assert.Contains("[Title] " + card.title, Screen);
        Assert.Contains("[Description] " + card.description, Screen);
        Assert.Contains("[Category] " + card.category.ToString().ToUpper(), Screen);
        Assert.Matches(@"\[Engagement\] [\d.]+[KM] views  \|  \d+[KM] likes", Screen);
        Host.Button("MONETIZE");
        // The round starts at 60 attention and money and 20 brainrot, and each card also takes 2
        // attention and 2 money of upkeep.
        Assert.Equal(60 + card.monetizeAttention - 2, Cards.Attention);
        Assert.Equal(60 + card.monetizeMoney - 2, Cards.Money);
        Assert.Equal(20 + card.monetizeBrainrot, Cards.Brainrot);
        Assert.Contains("[Counter] CARD 2 / 20", Screen);
        Assert.Contains("[Money] MONEY  " + Cards.Money + "  +" + (card.monetizeMoney - 2), Screen);
        Assert.True(Host.Button("MONETIZE"));
        Assert.Contains("[Counter] CARD 3 / 20", Screen);
        // The money bar animates, so the test waits before comparing its fill with Money / 100 to
        // two decimals.
        Host.Wait(1f);
        Assert.Equal(Cards.Money / 100f, Cards.moneyFill.anchorMax.x, 2);
    }

    [Fact]
    public void Job07_QuotaDoneOrMistakesThenTheChase()
    {
        TalkToBoss();
        // The first mistake of this shift leaves the boss glaring through the window and does not
        // start a chase.
        LoseRound();
        Assert.Contains("ОШИБКА! Босс в бешенстве смотрит в окно! (Ошибок: 1)", Screen);
        Assert.Equal("boss_angry", Shift.bossSpriteRenderer.sprite.name);
        Assert.True(Player.windowFigure.activeSelf);
        SitAtComputer();
        // A second failed round while the boss is watching starts the chase, and sitting down is
        // refused during the chase.
        PlayOnly("SUPPRESS");
        Assert.Contains("СТАТУС: ПОГОНЯ!", Screen);
        Assert.Matches("♪ chase_music_[12]", Screen);
        Assert.True(Shift.bossChaserTransform.gameObject.activeSelf);
        Host.Wait(0.5f);
        Host.Press(KeyCode.E);
        Assert.Contains("Нельзя садиться за компьютер во время погони!", Screen);
    }

    [Fact]
    public void Job07_IpoCompletesTheShift()
    {
        CompleteShift();
        Assert.Contains("[Status] СТАТУС: ИДИ К ВЫХОДУ/ЛИФТУ", Screen);
        Host.Press(KeyCode.E);
        Assert.Contains("Норма смены уже выполнена!", Screen);
    }
}
