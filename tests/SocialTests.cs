/*
 * Tests the main menu's social buttons and the back key by running command scripts and reading
 * GameScript state through the Game shortcut. Round plays a round and leaves it through the pause
 * popup, which also counts as a played round for the social-button rotation. Climb builds one
 * script of jumps at varied waits before leaving the same way. Most tests pass through one or two
 * rounds first, because the buttons they tap show only after rounds.
 */
using System.IO;
using System.Text;
using UnityEngine;
using Xunit;

/// <summary>
/// The main menu's social features: rate, Facebook and Twitter rewards, share, more games, leaderboards,
/// achievements and the back key.
/// </summary>
public class SocialTests
{
    // A round left through the pause popup; it counts as played and ends as any round does.
    const string Round = "tap play2\nwait 1\ntap pause\nwait 1.5\ntap pauseBackToMenu\nwait 4\n";

    /// <summary>A round that climbs about 'floors' floors (the first 15 have no spikes), then leaves.</summary>
    static string Climb(int floors)
    {
        StringBuilder script = new StringBuilder("tap play2\nwait 1\n");
        for (int i = 0; i < floors * 13; i++)
            script.Append("jump\nwait 0.").Append(25 + (i * 7) % 15).Append('\n');
        return script.Append("tap pause\nwait 1.5\ntap pauseBackToMenu\nwait 4\n").ToString();
    }

    static GameScript Game { get { return GameScript.Instance; } }

    [Fact]
    public void RateMeGivesTheRateRewardThenOpensTheStorePage()
    {
        // The rate button is tapped after one round. Answering "rate" pays 100 points.
        string output = Session.Start("wait 5\n" + Round + "tap mainMenuRateMeButton\nwait 1\nanswer rate\nwait 2\nscreen");
        Assert.Contains("[dialog] Rate this app", output);
        Assert.Contains("pointsCounter: 100", output);

        // After a restart, the rate button opens the store page directly, with no dialog and no
        // second reward.
        output = Session.Restart("wait 5\ntap mainMenuRateMeButton\nwait 1\nscreen");
        Assert.Contains("[Store] open page com.example.climber", output);
        Assert.DoesNotContain("Rate this app", output);
        Assert.Contains("pointsCounter: 100", output);
        Session.NoErrors(output);
    }

    [Fact]
    public void RateRewardIsGivenOncePerVersion()
    {
        Session.Start();
        PlayerPrefs.SetInt("etar0.9", 0); // an earlier version was rated
        // A mark for an earlier version does not block the reward, so this version's rating still
        // pays 100.
        Session.Play(Round + "tap mainMenuRateMeButton\nwait 1\nanswer rate\nwait 2");
        Assert.Equal(100, Game.Points);

        // A second rating success in this version pays nothing more, and the restarted menu no
        // longer shows the rate reward.
        Game.Rated(); // a second success for the same version
        string output = Session.Restart("wait 5\ntap rateUs\nwait 1\nscreen");
        Assert.Contains("[Store] open page", output);
        Assert.DoesNotContain("Rate this app", output);
        Assert.DoesNotContain("rateBirbTxt", output);
        Assert.Equal(100, Game.Points);
    }

    [Fact]
    public void FacebookAndTwitterOpenTheirPagesAndRewardAVisit()
    {
        Session.Start("wait 5\n" + Round + Round);
        // With six seconds in the background, both the app link and the web page open, and the
        // visit pays 50.
        string output = Session.Play("tap facebook\nwait 1\nbackground 6\nwait 1\nscreen");
        Assert.Contains("[OpenURL] fb://page/100000000000000", output);
        Assert.Contains("[OpenURL] http://www.facebook.com/examplegames", output);
        Assert.Contains("pointsCounter: 50", output);

        output = Session.Play("tap twitter\nwait 1\nbackground 6\nwait 1\nscreen");
        Assert.Contains("[OpenURL] twitter://user?id=1000000000", output);
        Assert.Contains("[OpenURL] https://twitter.com/intent/follow?screen_name=examplegames", output);
        Assert.Contains("pointsCounter: 100", output);
        Session.NoErrors(output);
    }

    [Fact]
    public void LikeRewardNeedsMoreThanFiveSecondsAwayAndIsGivenOnce()
    {
        Session.Start("wait 5\n" + Round + Round);
        // The native app opened: the app left at once, and came back too soon.
        string output = Session.Play("tap facebook\nbackground 4\nwait 1");
        Assert.DoesNotContain("www.facebook.com", output);
        Assert.Equal(0, Game.Points);
        Assert.True(Game.facebookButtonObject.activeSelf);

        Session.Play("tap facebook\nbackground 6\nwait 1");
        Assert.Equal(50, Game.Points);
        // After the first paid visit, the social button moves on to the next service.
        Assert.True(Game.twitterButtonObject.activeSelf);

        // Round by round back to Facebook (the points bring up the shop tutorial, then it is seen).
        Session.Play(Round + "tap shopBirds\nwait 1.5\ntap shopBirdsBack\nwait 1.5\n" + Round);
        Assert.True(Game.facebookButtonObject.activeSelf);
        Session.Play("tap facebook\nbackground 6\nwait 1");
        // A later visit pays nothing more, and the liked icon shows instead.
        Assert.Equal(50, Game.Points);
        Assert.True(Game.fbIconAfterLiked.activeSelf);
    }

    [Fact]
    public void SocialButtonShowsRateFacebookTwitterInTurnAfterRounds()
    {
        Session.Start();
        string order = "";
        for (int i = 0; i < 4; i++)
        {
            Session.Play(Round);
            order += Game.rateButtonObject.activeSelf ? "R" : "";
            order += Game.facebookButtonObject.activeSelf ? "F" : "";
            order += Game.twitterButtonObject.activeSelf ? "T" : "";
        }
        // After each of four rounds the visible button is recorded. The rotation goes rate, first
        // social page, second social page, then rate again.
        Assert.Equal("RFTR", order);
    }

    [Fact]
    public void ShareWritesTheScreenshotAndOpensThePanelWithTheFloor()
    {
        // Climbing about two floors gives a reached floor above 0 to share.
        Session.Start("wait 5\n" + Climb(2));
        int floor = Game.reachedFloor;
        Assert.True(floor > 0);
        string output = Session.Play("tap share\nwait 1");

        // The share text names the reached floor twice.
        Assert.Contains("[Share] Climb with me: I reached floor " + floor + "! Can you climb higher than " + floor + "?", output);
        // The screenshot is written to the session's data folder. Its opening bytes and the eight
        // bytes from offset 16 are compared against fixed values.
        byte[] png = File.ReadAllBytes(Path.Combine(Session.DataPath, "screenshot.png"));
        Assert.Equal(new byte[] { 137, 80, 78, 71 }, new[] { png[0], png[1], png[2], png[3] });
        Assert.Equal(new byte[] { 0, 0, 4, 0, 0, 0, 2, 0 }, new[] { png[16], png[17], png[18], png[19], png[20], png[21], png[22], png[23] });
        Session.NoErrors(output);
    }

    [Fact]
    public void MoreGamesLeaderboardsAndAchievementsShowWhatTheServiceHolds()
    {
        // The player signs in from settings before climbing, so the services have a score and taps
        // to show.
        Session.Start("wait 5\ntap settings\nwait 1.5\ntap gameCenter\nwait 1\nanswer sign in\nwait 1\ntap settingsBack\nwait 1.5\n" + Climb(2));
        string output = Session.Play("tap moreGames\nwait 0.5\ntap leaderboards\nwait 0.5\ntap achievements\nwait 0.5");

        Assert.Contains("[Ads] more games", output);
        // The leaderboard's best equals the floor just reached.
        Assert.Contains("[Leaderboard] leaderboard_total (all): best " + Game.reachedFloor, output);
        Assert.Contains("[Achievements] ACHI_TraineeTapper: 2%", output); // 20 of 1000 taps
        Session.NoErrors(output);
    }

    [Fact]
    public void BackKeyLeavesShopsAndSettingsThenAsksToExit()
    {
        // Escape closes settings and then the birds shop, without asking to exit.
        string output = Session.Start("wait 5\ntap settings\nwait 1.5\nkey Escape\nwait 1.5\ntap shopBirds\nwait 1.5\nkey Escape\nwait 1.5");
        Assert.DoesNotContain("Exit Game", output);
        Assert.False(Game.shopEnabled);

        // Escape on the main menu asks to exit. "NO" keeps the app running, and "YES" then quits
        // it.
        output = Session.Play("key Escape\nwait 1\nanswer NO\nwait 1");
        Assert.Contains("[dialog] Exit Game: Do you want to exit the game? [YES | NO]", output);
        Assert.False(Engine.QuitRequested);

        output = Session.Play("key Escape\nwait 1\nanswer YES\nwait 1");
        Assert.Contains("[Application] Quit", output);
        Assert.True(Engine.QuitRequested);
    }
}
