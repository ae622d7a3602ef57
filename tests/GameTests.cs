/*
 * Exercises the game end to end by issuing Program.Run commands ("start", "tap", "adv", "wait N")
 * and stepping frames with Player.Frame, then checking the Stage statics, the current Scene and
 * the text written to the console. Each test gets a fresh GameTests instance whose constructor
 * resets the Stage statics and singletons, captures console output and calls Scenes.Register and
 * Player.Load(0), so runs must not overlap; the assembly attribute disables parallel tests for
 * that reason. Certain strips the randomness from the stage and background data before a round
 * starts, and RunUntil advances the game one frame at a time until a condition holds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using State = Stage.StageState;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    readonly StringWriter m_Out = new StringWriter();

    /// <summary>
    /// The Stage counters and singletons are static and outlive a test, so every test starts by
    /// zeroing them; ScoreDelta starts at 1, which the success and failure tests compare against.
    /// </summary>
    public GameTests()
    {
        Stage.TotalScore = Stage.PrevTotalScore = Stage.TotalPlays = Stage.TotalSucc = Stage.ThisRoundPlays = 0;
        Stage.ScoreDelta = 1;
        Stage.IsLastSucc = false;
        Stage.Singleton = null;
        Scene.TheBgmPlayer = null;
        // Sound, ad and status messages reach the console, so assertions such as "sound Charge"
        // search this writer.
        Console.SetOut(m_Out);
        Scenes.Register();
        Player.Load(0);
    }

    /// <summary>
    /// These shorthands are evaluated on each use because a restart or level-up replaces the Scene,
    /// as the NotSame assertions show.
    /// </summary>
    static Scene Game => Scene.Singleton;
    static Glass Item => Game.MyItem.GetComponent<Glass>();
    static State Now => Stage.Singleton.Success;

    /// <summary>
    /// Zeroing the switch-walk, fake, interrupt and cancel chances and giving all weight to the
    /// first cat and item makes each round play the same way; hitChance 0 keeps the cat from ever
    /// breaking the glass.
    /// </summary>
    static void Certain(float hitChance = 1)
    {
        foreach (var stage in Scenes.Stages) {
            stage.SwitchWalkChance = stage.FakeChance = stage.InterruptChance = stage.CancelChance = 0;
            stage.RepeatTimes = 1;
            stage.CatsChance = new[] { 1f, 0f };
            stage.ItemChance = new[] { 1f, 0f };
        }
        foreach (var bg in Scenes.Bgs.Backgrounds)
            bg.HitChance = hitChance;
    }

    /// <summary>
    /// Each pass runs one frame; after 1000 frames the test fails instead of looping forever.
    /// </summary>
    static void RunUntil(Func<bool> done)
    {
        for (int frames = 0; !done(); ++frames) {
            Assert.True(frames < 1000, "the game never got there");
            Player.Frame();
        }
    }

    /// <summary>
    /// Tapping while the cat is still charging counts as an early miss, as the "charge" case of
    /// MissIsAFailure checks.
    /// </summary>
    static void Fail()
    {
        Certain();
        Program.Run("start");
        RunUntil(() => Now == State.Ready);
        Program.Run("tap");
    }

    /// <summary>
    /// Single throws unless exactly one icon is active, so this also checks that the other icons
    /// are hidden.
    /// </summary>
    static string Shown(params Image[] icons)
    {
        return icons.Single(icon => icon.gameObject.activeSelf).name;
    }

    [Fact]
    public void StartButtonLoadsTheGame()
    {
        Assert.EndsWith("title", Program.Status());
        Program.Run("start");
        Assert.False(Scenes.Title);
        Assert.Equal(State.None, Now);
        var x = Game.MyCat.transform.localPosition.x;
        Program.Run("wait 0.5");
        Assert.True(Game.MyCat.transform.localPosition.x > x);
    }

    /// <summary>
    /// An item weight of {0, 1} forces item 1, and with 25 plays this round the test expects stage
    /// and background 1; RepeatTimes 2 lets Restart replay the same stage object as its second
    /// repeat.
    /// </summary>
    [Fact]
    public void RoundIsSetUpFromTheData()
    {
        foreach (var stage in Scenes.Stages) {
            stage.CatsChance = new[] { 1f, 0f };
            stage.ItemChance = new[] { 0f, 1f };
        }
        Scenes.Stages[1].RepeatTimes = 2;
        Stage.ThisRoundPlays = 25;
        Program.Run("start");

        var stage1 = Stage.Singleton;
        // The running stage is a separate object from the data entry, so changes made during play
        // leave Scenes.Stages unchanged.
        Assert.NotSame(Scenes.Stages[1], stage1);
        Assert.Equal(0.5f, stage1.Difficulty);
        Assert.Same(Scenes.Bgs.Backgrounds[1].Tex, Game.Background.texture);
        Assert.Equal(Scenes.Bgs.Backgrounds[1].HitChance, Game.MyCat.HitChance);
        Assert.Same(Scenes.Bgs.Backgrounds[1].Bgm, Scene.TheBgmPlayer.clip);
        Assert.Same(Scenes.Items.Items[1].Texture, Game.MyItem.sprite);
        Assert.Equal(3, Item.HP);
        Assert.Equal(1, stage1.ItemExtraScore);
        Assert.Equal(0.5f, stage1.CurrRhythm);
        Assert.True(Game.MyCat.Accessors[0].gameObject.activeSelf);

        Game.ResPanel.Restart();
        Program.Run("wait 0.04");
        Assert.Same(stage1, Stage.Singleton);
        Assert.Equal(2, stage1.CurrentRepeat);
        // The background music must be requested once even though the stage was restarted.
        Assert.Single(Regex.Matches(m_Out.ToString(), "sound GardenBgm"));

        // Each reload with AutoHP must give a hit count from 1 up to MaxHits.
        for (int i = 0; i < 12; ++i) {
            Player.Load(1);
            Item.AutoHP = true;
            Item.name = "Glass" + i;
            Player.Frame();
            Assert.InRange(Item.HP, 1, Stage.Singleton.MaxHits);
        }
    }

    [Fact]
    public void ScoreRisesWhileTheGlassStands()
    {
        // With hit chance 0 the glass is never broken, so the score keeps rising by 2 per step;
        // the second step follows the first after 0.5 s, with up to 0.04 s of frame slack.
        Certain(0);
        foreach (var stage in Scenes.Stages)
            stage.ItemChance = new[] { 0f, 1f };
        Program.Run("start");
        RunUntil(() => Stage.TotalScore > 0);
        var first = Time.time;
        Assert.Equal(2, Stage.TotalScore);
        RunUntil(() => Stage.TotalScore > 2);
        Assert.Equal(4, Stage.TotalScore);
        Assert.InRange(Time.time - first, 0.5f, 0.54f);
        // The score labels are updated one frame after the score changes.
        Player.Frame();
        Assert.Equal("4", Game.Score.text);
        Assert.Equal("+2", Item.ScoreTxt.text);
        Assert.True(Item.ScoreTxt.enabled);
    }

    [Fact]
    public void CatWalksChargesAndBreaksTheGlass()
    {
        Certain();
        Program.Run("start");
        RunUntil(() => Now == State.Ready);
        // The cat stops within 12 units of HitX; the glass is at sibling index 1 while the cat
        // charges and at 2 once it walks again.
        Assert.InRange(Game.MyCat.transform.localPosition.x, Game.MyCat.HitX - 12, Game.MyCat.HitX + 12);
        Assert.True(Game.MyCat.Tip.gameObject.activeSelf);
        Assert.Equal(1, Item.transform.GetSiblingIndex());
        Assert.EndsWith("sound Charge", m_Out.ToString().Trim());

        RunUntil(() => Item.HP == 0);
        Assert.Equal(State.Early, Now);
        Assert.Matches("sound Hit(.|\n)*sound Crash", m_Out.ToString());
        Assert.Equal(Item.HitPos, Item.transform.localPosition);
        Player.Frame();
        Assert.True(Game.MyCat.Tip.RhythmRing.gameObject.activeSelf);
    }

    [Theory]
    [InlineData(false, "Succ")]
    [InlineData(true, "Perfect")]
    public void TapOnTheBeatIsASuccess(bool onTheBeat, string tipIcon)
    {
        Certain();
        Program.Run("start");
        // With onTheBeat the tap waits until CurrTiming is within one fixed step of zero, which
        // should earn the Perfect icon; otherwise the first Succ frame gives the plain Succ icon.
        RunUntil(() => Now == State.Succ && (!onTheBeat || Mathf.Abs(Stage.Singleton.CurrTiming) <= Time.fixedDeltaTime));
        Program.Run("tap");

        Assert.EndsWith("result Succ", Program.Status());
        Assert.Contains("sound Succ", m_Out.ToString());
        // A success raises ScoreDelta from its reset value of 1 to 2.
        Assert.Equal(2, Stage.ScoreDelta);
        Assert.Equal(new[] { 1, 1, 1 }, new[] { Stage.TotalPlays, Stage.TotalSucc, Stage.ThisRoundPlays });
        Assert.Equal(Game.MyCat.Tip.SuccColor, Game.MyCat.Tip.RhythmRing.color);
        var tip = Game.FinTip;
        Assert.Equal(tipIcon, Shown(tip.IconEarly, tip.IconSucc, tip.IconLate, tip.IconPerfect));
    }

    [Theory]
    [InlineData("charge", "Early", "Early", "Early")]
    [InlineData("early", "Early", "Early", "Early")]
    [InlineData("none", "Late", "Late", "Late")]
    public void MissIsAFailure(string tapWhen, string sound, string panelIcon, string tipIcon)
    {
        Certain();
        // ScoreDelta starts at 3 so the failure can be seen resetting it to 1.
        Stage.ScoreDelta = 3;
        Program.Run("start");
        if (tapWhen == "none") {
            RunUntil(() => Now == State.Stopped);
            // After Stopped one more frame is needed before the late result is shown.
            Player.Frame();
        }
        else {
            RunUntil(() => Now == (tapWhen == "charge" ? State.Ready : State.Early));
            Program.Run("tap");
        }

        var panel = Game.ResPanel;
        Assert.Equal(panelIcon, Shown(panel.IconSucc, panel.IconLate, panel.IconEarly));
        Assert.Contains("sound " + sound, m_Out.ToString());
        // A failure empties TotalScore, keeps the lost score in PrevTotalScore for the panel and
        // leaves ThisRoundPlays at 0.
        Assert.Equal(new[] { 0, 1, 0, 1 }, new[] { Stage.TotalScore, Stage.ScoreDelta, Stage.ThisRoundPlays, Stage.TotalPlays });
        Assert.True(Stage.PrevTotalScore > 0);
        Assert.Equal(panel.TotalScore.text, Stage.PrevTotalScore.ToString());
        Assert.Equal(Game.MyCat.Tip.FailColor, Game.MyCat.Tip.RhythmRing.color);
        var tip = Game.FinTip;
        Assert.Equal(tipIcon, Shown(tip.IconEarly, tip.IconSucc, tip.IconLate, tip.IconPerfect));
    }

    [Fact]
    public void TapAfterSuccessStartsTheNextRoundLevelledUp()
    {
        Certain();
        Program.Run("start");
        RunUntil(() => Now == State.Succ);
        Program.Run("tap");
        // The first tap after a success records the result; the second starts a new Scene whose
        // glass begins at ShrinkScale and is back to full size within 0.2 s.
        var round = Game;
        Program.Run("tap");

        Assert.NotSame(round, Game);
        Assert.Equal(State.None, Now);
        Assert.Equal(Vector3.one * Item.ShrinkScale, Item.transform.localScale);
        Player.Frame();
        Assert.Equal("Lv up!", Item.ScoreTxt.text);
        Program.Run("wait 0.2");
        Assert.Equal(Vector3.one, Item.transform.localScale);
    }

    [Fact]
    public void AfterAFailureTapOpensThePanelThenRestarts()
    {
        Fail();
        // Fail already spent one tap recording the miss; this one opens the result panel and hides
        // the screen button, and the next starts a new round with a full-size glass.
        Program.Run("tap");
        Assert.True(Game.ResPanel.gameObject.activeSelf);
        Assert.False(Game.ScreenButton.activeSelf);
        Assert.Contains("total " + Stage.PrevTotalScore, Program.Status());

        var round = Game;
        Program.Run("tap");
        Assert.NotSame(round, Game);
        Assert.False(Game.ResPanel.gameObject.activeSelf);
        Assert.Equal(Vector3.one, Item.transform.localScale);
    }

    [Fact]
    public void AdBringsTheScoreBack()
    {
        Fail();
        var previous = Stage.PrevTotalScore;
        Program.Run("tap");
        var round = Game;
        // Watching the ad restores the score saved before the failure and starts a new round like
        // a level-up, with a shrunk glass.
        Program.Run("adv");

        Assert.Contains("Showing Adv.", m_Out.ToString());
        Assert.Equal(previous, Stage.TotalScore);
        Assert.NotSame(round, Game);
        Assert.Equal(Vector3.one * Item.ShrinkScale, Item.transform.localScale);
    }

    [Fact]
    public void PanelButtonsDarkenWhilePressed()
    {
        Fail();
        Program.Run("tap");
        Game.ResPanel.PressDown(Scenes.AdvButton);
        // Pressing tints the button to 0.8 in green, compared to four decimals; releasing sets it
        // back to white.
        Assert.Equal(0.8f, Scenes.AdvButton.color.g, 4);
        Game.ResPanel.ReleaseUp(Scenes.AdvButton);
        Assert.Equal(Color.white, Scenes.AdvButton.color);
    }

    /// <summary>
    /// Points are earned only between Ready and Early; during the catch window the state follows
    /// CurrTiming against CatchAreaHalf and the score stands still.
    /// </summary>
    [Fact]
    public void CatchStateFollowsTheTimingAndOnlyStandingStatesScore()
    {
        Certain();
        Program.Run("start");
        RunUntil(() => Now == State.Ready);
        var score = Stage.TotalScore;
        RunUntil(() => Now == State.Early);
        Assert.True(Stage.TotalScore > score);

        var stage = Stage.Singleton;
        score = Stage.TotalScore;
        var seen = new List<State>();
        for (Player.Frame(); Now != State.Stopped; Player.Frame()) {
            var timing = stage.CurrTiming;
            var expected = timing < -stage.CatchAreaHalf ? State.Early : timing > stage.CatchAreaHalf ? State.Late : State.Succ;
            Assert.Equal(expected, Now);
            Assert.Equal(score, Stage.TotalScore);
            seen.Add(Now);
        }
        Assert.Equal(new[] { State.Early, State.Succ, State.Late }, seen.Distinct());
        // The round stops once CurrTiming passes two rhythms, by at most 0.03 s, and one more
        // point is then counted into PrevTotalScore.
        Assert.InRange(stage.CurrTiming - stage.CurrRhythm * 2, 0f, 0.03f);
        Assert.Equal(score + 1, Stage.PrevTotalScore);
    }

    [Fact]
    public void RandomElementIndexFollowsTheWeights()
    {
        // With weights 1, 0 and 3 over 4000 draws, index 1 must never appear and index 2 should
        // come about three times as often as index 0; the range allows for random spread.
        var counts = new int[3];
        for (int i = 0; i < 4000; ++i)
            counts[Scene.RandomElementIndex(new[] { 1f, 0f, 3f })]++;
        Assert.Equal(0, counts[1]);
        Assert.InRange(counts[2] / (float) counts[0], 2.5f, 3.6f);
    }

    [Theory]
    [InlineData(1f, 0f, 2)]
    [InlineData(0f, 1f, 1)]
    public void FakeOrCancelledHitSendsTheCatBackToWalking(float fakeChance, float cancelChance, int hp)
    {
        Certain();
        Scenes.Stages[0].FakeChance = fakeChance;
        Scenes.Stages[0].CancelChance = cancelChance;
        Program.Run("start");
        Game.MyCat.transform.localPosition = new Vector3(100, 0);
        RunUntil(() => Now == State.Ready);
        var cat = Game.MyCat.GetComponent<Animator>();
        RunUntil(() => cat.GetInteger("State") == (int) Cat.CatState.Walk);

        // The expected HP differs between a fake and a cancelled hit; in both cases the tip hides
        // and the glass goes back to sibling index 2.
        Assert.Equal(hp, Item.HP);
        Assert.False(Game.MyCat.Tip.gameObject.activeSelf);
        Assert.Equal(2, Item.transform.GetSiblingIndex());

        // With hit chance 0 the cat must keep walking for 0.1 s without showing the tip again.
        Game.MyCat.HitChance = 0;
        Program.Run("wait 0.1");
        Assert.Equal((int) Cat.CatState.Walk, cat.GetInteger("State"));
        Assert.False(Game.MyCat.Tip.gameObject.activeSelf);
    }
}
