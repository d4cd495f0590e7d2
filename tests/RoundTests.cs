/*
 * Tests single-player rounds by feeding command scripts through Session and checking both the
 * printed output and the live state of GameScript.Instance. StartRound begins each round on a
 * fresh install and sets UnityEngine.Random.seed before "tap play2", so the same spike layout
 * comes back. Climb then jumps at a cycle of waits until the bird dies or reaches a floor.
 * SpikeAtBird finds the spike sprite next to the bird. The tests run in sequence on one shared
 * game instance, so each one begins with Session.Start to get a clean install.
 */
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class RoundTests
{
    /// <summary>
    /// Climb reads these waits in turn with i % 6, so jump 7 waits "0.3" (7 % 6 = 1). The varied
    /// gaps keep the bird from moving in a fixed rhythm.
    /// </summary>
    static readonly string[] gaps = { "0.22", "0.3", "0.26", "0.34", "0.24", "0.28" };

    /// <summary>Jumps at varied gaps until the game-over popup opens or the bird reaches the floor.</summary>
    public static string Climb(int floor = int.MaxValue)
    {
        GameScript game = GameScript.Instance;
        StringBuilder output = new StringBuilder();
        // The loop checks its three exits before every jump: the game-over popup is open,
        // reachedFloor has reached the limit, or 3000 jumps have passed. With the default
        // int.MaxValue, only death or the jump cap ends it.
        for (int i = 0; i < 3000 && !game.gameOverPopup.show && game.reachedFloor < floor; i++)
            output.Append(Session.Play("jump\nwait " + gaps[i % gaps.Length]));
        return output.ToString();
    }

    /// <summary>A fresh install, a fixed seed, a single-player round started.</summary>
    static string StartRound(int seed = 1)
    {
        Session.Start();
        // The seed is set after the install starts and before play2 is tapped, so the round's
        // layout comes from this seed. Layout and the last test follow the same order.
        UnityEngine.Random.seed = seed;
        return Session.Play("tap play2");
    }

    /// <summary>The spike on the bird's wall within 12 units of it, shown or not.</summary>
    static exSprite SpikeAtBird()
    {
        GameScript game = GameScript.Instance;
        Vector3 bird = game.birdAnim.trans.position;
        // A bird exactly at x = 0 counts as being on the left wall.
        Transform column = (bird.x > 0 ? game.spikesInitialisatorR : game.spikesInitialisatorL).transform;
        // Returns the first child, in hierarchy order, that lies within 12 units vertically. If no
        // spike is that close, it returns null.
        for (int i = 0; i < column.childCount; i++)
            if (Mathf.Abs(column.GetChild(i).position.y - bird.y) < 12f)
                return column.GetChild(i).GetComponent<exSprite>();
        return null;
    }

    [Fact]
    public void PlayClimbsUntilASpikeAndTheMenuKeepsTheRound()
    {
        string output = StartRound() + Climb();
        int floor = GameScript.Instance.reachedFloor;

        Assert.Contains("GAME_STARTED bird ID=0, games played=0, game mode=single", output);
        Assert.Contains("Audio/Sfx/wall", output);
        // The spike-free opening floors mean any death must come at floor 15 or later.
        Assert.True(floor >= 15, "the first 15 floors have no spikes");
        // Each floor the bird reaches plays the floor sound once, so the count of sounds must
        // equal reachedFloor.
        Assert.Equal(floor, Regex.Matches(output, "Sfx/floor").Count);
        Color[] colors = GameScript.Instance.caldelinGameColors;
        // A colour change comes every 10 floors: floor 23 gives 23 / 10 = 2 colour sounds.
        Assert.Equal(floor / 10, Regex.Matches(output, "Sfx/color").Count);
        // The spike's colour is the palette entry for the current ten-floor band, wrapped around
        // the palette. For floor 23 this is index 2 % colors.Length.
        Assert.Equal(colors[floor / 10 % colors.Length], SpikeAtBird().color);
        Assert.True(SpikeAtBird().enabled);
        // One second after death the popup shows the floor and the first save-me price of 10. Its
        // timer is still counting down.
        output = Session.Play("wait 1\nscreen");
        Assert.Contains("description: Floor reached: " + floor, output);
        Assert.Contains("saveMeForDiamentsTxt: Save me for 10", output);
        Assert.True(GameScript.Instance.gameOverPopup.timer.running);

        // After three more seconds the popup runs out. The round then ends, the floor goes to the
        // leaderboard, and the menu counters update.
        output = Session.Play("wait 3\nscreen");
        Assert.Contains("GAME_FINISHED", output);
        Assert.Contains("leaderboard_total: reported " + floor, output);
        string menu = "bestFloorCounter: Highscore: " + floor + "\ngamesPlayedCounter: Games played: 1\nlastGameCounter: Floor reached: " + floor;
        Assert.Contains(menu, output);
        // A restart on the same data folder must show the same counters, so the highscore and the
        // games-played count persist.
        Assert.Contains(menu, Session.Restart("wait 5\nscreen"));
        Session.NoErrors(output);
    }

    [Fact]
    public void SaveMeForDiamondsTakesThePriceClearsTheSpikeAndDoublesTheNext()
    {
        StartRound();
        // Starting with 25 points, a save-me at price 10 leaves 15.
        GameScript.Instance.Points = 25;
        Climb();
        // The screens at 1.1 s and 2.1 s after the tap catch the resume countdown at 3 and at 1.
        string output = Session.Play("wait 1\ntap saveMeForDiamonts\nwait 1.1\nscreen\nwait 1\nscreen\nwait 1\nscreen\nwait 0.3");

        Assert.Equal(15, GameScript.Instance.Points);
        Assert.Contains("SAVE_ME bird ID=0, price=10", output);
        Assert.Contains("countdownBeforeResumeGame: 3", output);
        Assert.Contains("countdownBeforeResumeGame: 1", output);
        // Saving clears the spike that killed the bird, so it no longer shows.
        Assert.False(SpikeAtBird().enabled);
        Assert.True(GameScript.Instance.enabled, "the round goes on");

        // The second death doubles the price to 20. Only 15 points remain, so the tap asks the
        // store for the small pack instead. The purchase goes unpaid, so the points stay the same
        // and the popup stays open.
        Climb();
        output = Session.Play("wait 1\nscreen\ntap saveMeForDiamonts");
        Assert.Contains("Save me for 20", output);
        Assert.Contains("purchase of smallDiamondPack failed: not paid", output);
        Assert.Contains("[dialog] Purchase Failed", output);
        Assert.Equal(15, GameScript.Instance.Points);
        Assert.True(GameScript.Instance.gameOverPopup.show);
    }

    [Fact]
    public void SaveMeByVideoResumesOnlyWhenTheVideoWasWatched()
    {
        StartRound();
        Climb();
        // Cancelling the video brings up exactly one "whole video" message. The popup timer keeps
        // running, so nothing is resumed.
        string output = Session.Play("wait 1\ntap saveMe\nanswer canceled\nwait 0.5");
        Assert.Single(Regex.Matches(output, "whole video"));
        Assert.True(GameScript.Instance.gameOverPopup.timer.running);

        // "answer Ok" dismisses the message. A watched video then closes the popup and continues
        // the same round without finishing it.
        output = Session.Play("answer Ok\ntap saveMe\nanswer watched\nwait 4");
        Assert.Contains("VIDEO_AD_SUCCESS", output);
        Assert.False(GameScript.Instance.gameOverPopup.show);
        Assert.True(GameScript.Instance.enabled, "the round goes on");
        Assert.DoesNotContain("GAME_FINISHED", output);
    }

    [Fact]
    public void PauseResumesAfterACountdownAndBackToMenuEndsWithoutTheDeath()
    {
        StartRound();
        // Climb(2) stops once floor 2 is reached, so the bird is alive when the pausing starts.
        Climb(2);
        GameScript game = GameScript.Instance;
        // Three ways to pause are tried in turn: the pause button, the Pause key and the Escape
        // key. Each pause is undone by the matching resume input.
        foreach (string pause in new[] { "tap pause\nwait 1.5", "key Pause\nwait 0.5", "key Escape\nwait 0.5" })
        {
            Session.Play(pause);
            // The bird's height is recorded once the pause is on and compared a second later,
            // which proves the round is frozen.
            float y = game.birdAnim.trans.position.y;
            Assert.True(game.pausePopup.show);
            Session.Play("wait 1");
            Assert.Equal(y, game.birdAnim.trans.position.y);
            // A tapped pause is resumed with the resume button. A key pause is resumed with the
            // same key, taken as the text before the first newline, e.g. "key Pause".
            string resume = pause.StartsWith("tap") ? "tap pauseResume" : pause.Substring(0, pause.IndexOf('\n'));
            // At 1.5 s after resuming, the countdown still shows 2. The extra two seconds let it
            // finish before the next pause.
            string output = Session.Play(resume + "\nwait 1.5\nscreen\nwait 2");
            Assert.False(game.pausePopup.show);
            Assert.Contains("countdownBeforeResumeGame: 2", output);
            Assert.True(game.enabled, "resumed after " + pause);
        }

        // Leaving through the pause popup ends the round (GAME_FINISHED) without playing the death
        // sound, and returns to the main menu.
        string end = Session.Play("tap pause\nwait 1.5\ntap pauseBackToMenu\nwait 3");
        Assert.Contains("GAME_FINISHED", end);
        Assert.DoesNotContain("Sfx/gameOver", end);
        Assert.Equal(GameScript.State.mainMenu, game.currentState);
        Session.NoErrors(end);
    }

    [Fact]
    public void FallingToTheBottomAfterFloor10ReportsItAndKeepsTheReachedFloor()
    {
        // This round starts on an install that signed in during the first start.
        Session.Start("wait 5\ntap gameCenter\nanswer sign in\nwait 1");
        UnityEngine.Random.seed = 1;
        Session.Play("tap play2");
        // After floor 11 the bird gets no more jumps for 25 seconds. It falls to floor 0, while
        // reachedFloor stays 11, and the menu reports 11.
        Climb(11);
        string output = Session.Play("wait 25");

        Assert.Contains("ACHIEVEMENT_reach_10_and_fall_down", output);
        Assert.Equal(0, GameScript.Instance.currentFloor);
        Assert.Equal(11, GameScript.Instance.reachedFloor);
        Assert.Contains("Floor reached: 11", Session.Play("tap pause\nwait 1.5\ntap pauseBackToMenu\nwait 3\nscreen"));
    }

    /// <summary>
    /// Starts a round with the given seed, keeps a copy of the level array one second in, and then
    /// leaves to the menu. That leaves the game ready for the next Layout call.
    /// </summary>
    static GameScript.LevelDataStruct[] Layout(int seed)
    {
        UnityEngine.Random.seed = seed;
        Session.Play("tap play2\nwait 1");
        GameScript.LevelDataStruct[] data = (GameScript.LevelDataStruct[])GameScript.Instance.gameData.Clone();
        Session.Play("tap pause\nwait 1.5\ntap pauseBackToMenu\nwait 4");
        return data;
    }

    /// <summary>
    /// Counts consecutive spiked floors on each wall, resetting a count at each gap, and returns
    /// the longest count on either wall. Left flags T,T,F,T give counts 1,2,0,1, so the longest run
    /// is 2.
    /// </summary>
    static int LongestRun(GameScript.LevelDataStruct[] data)
    {
        int longest = 0, left = 0, right = 0;
        foreach (GameScript.LevelDataStruct floor in data)
        {
            left = floor.leftSpike ? left + 1 : 0;
            right = floor.rightSpike ? right + 1 : 0;
            longest = Mathf.Max(longest, Mathf.Max(left, right));
        }
        return longest;
    }

    [Fact]
    public void TheSameSeedGivesTheSameSpikesAndEasyModeHasItsOwnRules()
    {
        Session.Start();
        GameScript.LevelDataStruct[] first = Layout(5);
        // The same seed must rebuild the same array, and a different seed must change it. Normal
        // mode allows runs of 5.
        Assert.Equal(first, Layout(5));
        Assert.NotEqual(first, Layout(6));
        Assert.Equal(5, LongestRun(first));

        // The unpaid purchase dialog is answered first, and then the easyMode purchase is
        // completed, which switches the mode on.
        Session.Play("tap gameMode\nanswer Ok");
        PluginManager.CompletePurchaseForTest("easyMode");
        Assert.True(GameScript.Instance.EasyMode);
        GameScript.LevelDataStruct[] easy = Layout(5);
        // Easy mode caps runs at 3 and puts fewer spikes on the left wall than the same seed does
        // in normal mode.
        Assert.Equal(3, LongestRun(easy));
        Assert.True(System.Array.FindAll(easy, f => f.leftSpike).Length < System.Array.FindAll(first, f => f.leftSpike).Length);
    }

    [Fact]
    public void ASpikeClearedBySaveMeStaysClearedUntilTheNextRound()
    {
        StartRound();
        Climb();
        // The spike that kills the bird is kept, along with its height, to follow it into the next
        // round.
        exSprite spike = SpikeAtBird();
        float y = spike.transform.position.y;
        Session.Play("wait 1\ntap saveMe\nanswer watched\nwait 8");
        Assert.False(spike.enabled);
        // Eight seconds after the save, the spike is still hidden and has not moved.
        Assert.Equal(y, spike.transform.position.y);
        Session.Play("tap pause\nwait 1.5\ntap pauseBackToMenu\nwait 4");

        // A new round uses the same seed. The bird then climbs one floor at a time until that
        // spike's height is reached again or the bird dies.
        UnityEngine.Random.seed = 1;
        Session.Play("tap play2");
        while (spike.transform.position.y < y && !GameScript.Instance.gameOverPopup.show)
            Climb(GameScript.Instance.reachedFloor + 1);
        Assert.Equal(y, spike.transform.position.y);
        // Back at the same height, the cleared spike shows again, so the clearing lasted only for
        // the round that used the save.
        Assert.True(spike.enabled);
    }
}
