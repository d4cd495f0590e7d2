/*
 * Checks duel mode: opening and accepting battles, the ghost that replays another run, and the
 * popups around duels. Battles are kept as tab-separated lines in a text file under the session's
 * data path. Field 5 of each line is the primary data "seed;birdId" and field 6 is the ghost as
 * Base64 of Serializer bytes. AcceptBobAt writes such a line by hand, so parsing and the ghost
 * indicator can be tested against chosen values. The other tests record a ghost by playing a duel
 * and then accept it again.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Polenter.Serialization;
using SyvoVex;
using UnityEngine;
using Xunit;

public class DuelTests
{
    /// <summary>
    /// Pauses and returns to the menu, then waits 8 seconds so the duel's end handling completes
    /// before the next step.
    /// </summary>
    const string EndRound = "tap pause\nwait 1\ntap pauseBackToMenu\nwait 8";
    /// <summary>
    /// Starts a new duel from playVS and ends it at once, which opens a battle.
    /// </summary>
    const string NewDuel = "tap playVS\nwait 1\nanswer new\nwait 2\n" + EndRound;
    // Thirty taps at uneven gaps climb past floor 2 (the first 15 floors have no spikes).
    static readonly string Climb = string.Join("\n", Enumerable.Range(0, 30)
        .Select(i => "jump\nwait " + (0.18 + 0.04 * (i * 7 % 4)).ToString(CultureInfo.InvariantCulture)));

    /// <summary>Puts one open battle of "Bob" on the server with a ghost standing at height y, and accepts it.</summary>
    static string AcceptBobAt(string primaryData, float y)
    {
        // Sixty records all at (0, y, 0), so the ghost stays at height y.
        GhostRecord[] records = Enumerable.Repeat(new GhostRecord(new Vector3(0f, y, 0f), 0f, false), 60).ToArray();
        // Base64 lets the binary ghost sit inside one tab-separated text line.
        string ghost = Convert.ToBase64String(Serializer.Serialize(new GhostRecordsTable(60, records)));
        // WriteAllText replaces the whole file, so Bob's battle is the only one and "accept 1"
        // selects it.
        File.WriteAllText(Path.Combine(Session.DataPath, "ampwf_battles.txt"),
            "battle\tBob\topen\t5\tfloor 5\t" + primaryData + "\t" + ghost + "\n");
        return Session.Play("tap playVS\nwait 1\nanswer accept 1\nwait 3\nscreen");
    }

    [Fact]
    public void OfflineTheDuelButtonShowsTheNoConnectionPopupUntilOk()
    {
        string output = Session.Start("wait 5\noffline\ntap playVS\nwait 1");
        MultiplayerNoConnectionPopup popup = GameScript.Instance.multiplayerNoConnectionPopup;

        // The popup is flagged as shown and its background object is active; the Battles dialog
        // never opens.
        Assert.True(popup.show && popup.bgAnimObj.activeSelf);
        Assert.DoesNotContain("[dialog] Battles", output);
        Session.Play("tap multiplayerNoConnectionOk\nwait 1");
        Assert.False(popup.show || popup.bgAnimObj.activeSelf);
    }

    [Fact]
    public void NewDuelRecordsAGhostOpensABattleAndRewardsTheFirstDuelOnce()
    {
        string output = Session.Start("wait 5\n" + NewDuel + "\nscreen");

        Assert.Contains("Recording game for", output);
        // A new duel's primary data is the current seed with bird 0.
        Assert.Contains("primary data " + GameScript.Instance.gameSeed + ";0 (open battles: 1)", output);
        // The first duel gives 100 points. The second duel below leaves points at 100, so the
        // reward is given once.
        Assert.Contains("pointsCounter: 100", output);
        Assert.Contains("challangesNotificationTxt: 1", output);
        string ghost = File.ReadAllLines(Path.Combine(Session.DataPath, "ampwf_battles.txt")).Last().Split('\t')[6];
        // More than 10 ghost records show the round was recorded.
        Assert.True(Serializer.Deserialize<GhostRecordsTable>(Convert.FromBase64String(ghost)).Count > 10);

        output = Session.Play(NewDuel + "\nscreen");
        Assert.Contains("pointsCounter: 100", output);
        Assert.Contains("challangesNotificationTxt: 2", output);
        Session.NoErrors(output);
    }

    [Fact]
    public void AcceptedDuelReplaysTheLevelAndTheGhostAndItsEndClosesTheBattle()
    {
        // The first duel climbs; its seed and level data are kept to compare with the replay.
        Session.Start("wait 5\ntap playVS\nwait 1\nanswer new\nwait 1\n" + Climb + "\n" + EndRound);
        GameScript game = GameScript.Instance;
        int seed = game.gameSeed;
        GameScript.LevelDataStruct[] level = game.gameData;
        // A second duel ended at once, which stays at floor 0.
        Session.Play(NewDuel);

        // Battle 1 is the climb (floor 2): the player stays below while its ghost climbs away.
        string output = Session.Play("tap playVS\nwait 1\nanswer accept 1\nwait 4\nscreen");
        // Accepting battle 1 replays the same seed and the same level data.
        Assert.Equal(seed, game.gameSeed);
        Assert.Equal(level, game.gameData);
        Assert.Contains("ghostData.Length = ", output);
        Assert.True(game.ghostPlayerBirds[0].activeSelf);
        // The ghost has climbed above height 20 while the player stayed below.
        Assert.True(game.ghostPlayer.bodyTrans.position.y > 20f);
        Assert.True(BubbleManager.Instance.ghostBubble.gameObject.activeSelf);
        Assert.Contains("ghostindicatorLabel: Guest", output);
        output = Session.Play(EndRound);
        Assert.Contains("battle closed: floor 0 against Guest's floor 2: lost (won duels: 0, open battles: 1)", output);
        // A lost duel must not raise the RoundsWon achievement.
        Assert.DoesNotContain("RoundsWon", output);

        // The floor-0 battle is left: climbing beats it.
        output = Session.Play("tap playVS\nwait 1\nanswer accept 1\nwait 1\n" + Climb + "\n" + EndRound);
        Assert.Contains("won (won duels: 1, open battles: 0)", output);
        Assert.Contains("HandleAchievementEvent: AMPWFAchievementType = RoundsWon, count = 1", output);
        Session.NoErrors(output);
    }

    [Fact]
    public void EasyModeIsOffForADuelAndBackOnOnceTheBattlesScreenIsLeft()
    {
        Session.Start("wait 5\ntap gameMode\nwait 1\nanswer Ok\nwait 1");
        // Completing the easyMode purchase turns easy mode on before the duel.
        PluginManager.CompletePurchaseForTest("easyMode");
        Session.Play("wait 1");
        Assert.True(GameScript.Instance.EasyMode);

        Session.Play("tap playVS\nwait 1\nanswer new\nwait 2");
        Assert.False(GameScript.Instance.EasyMode);
        Session.Play(EndRound);
        Assert.False(GameScript.Instance.EasyMode);
        // Only leaving the battles dialog with "back" turns easy mode back on.
        Session.Play("tap playVS\nwait 1\nanswer back\nwait 1");
        Assert.True(GameScript.Instance.EasyMode);
    }

    [Fact]
    public void ReminderShowsOnEveryFifthReturnToTheMenuAndItsButtonsWork()
    {
        string round = "tap play2\nwait 2\n" + EndRound + "\n";
        Session.Start();
        MultiplayerReminderPopup reminder = GameScript.Instance.multiplayerReminderPopup;
        // The loop runs twice, so the count carries on: rounds 1–4 and 6–9 do not show the
        // reminder, rounds 5 and 10 do.
        foreach (string button in new[] { "Exit", "Play" })
        {
            Session.Play(string.Concat(Enumerable.Repeat(round, 4)));
            Assert.False(reminder.show);
            Session.Play(round);
            Assert.True(reminder.show);
            string output = Session.Play("wait 1\ntap multiplayerReminderPopup" + button + "\nwait 1");
            Assert.False(reminder.show);
            // Only the Play button opens the Battles dialog.
            Assert.Equal(button == "Play", output.Contains("[dialog] Battles"));
        }
    }

    [Fact]
    public void ChallengeAFriendShowsOnceADuelWasPlayedAndSendsTheInvitation()
    {
        string output = Session.Start("wait 5\ntap challangeAFriend");
        // Before any duel has been played, the button is not active.
        Assert.Contains("no active object named \"challangeAFriend\"", output);

        output = Session.Play(NewDuel + "\ntap challangeAFriend");
        Assert.Contains("[AMPWF] invitation: \"Guest challenges you to a duel!", output);
    }

    [Fact]
    public void ADuelLongerThanTheGhostBufferKeepsRecording()
    {
        // Untouched, the bird stays on the floor, where no spike is, for over 6000 steps of 0.1 s.
        string output = Session.Start("wait 5\ntap playVS\nwait 1\nanswer new\nwait 730\n" + EndRound);

        Assert.Contains("[AMPWF] new battle opened", output);
        Session.NoErrors(output);
    }

    [Fact]
    public void AGhostSavedToAFileLoadsBackWithTheSameRecords()
    {
        Session.Start("wait 5\ntap play2\nwait 1\n" + Climb);
        // EditorSave writes the recorder's ghost to a file, and LoadFromFile reads it back.
        Ghost recorder = GameScript.Instance.birdAnim.GetComponent<Ghost>();
        recorder.EditorSave();

        Assert.True(Ghost.LoadFromFile().Count > 20);
        // Serializing the loaded records again gives the same Base64 as the recorder's own string.
        Assert.Equal(recorder.GetStringData(), Convert.ToBase64String(Serializer.Serialize(Ghost.LoadFromFile())));
    }

    // Primary data is "seed;birdId": a seed that does not parse is replaced by a random one (-1 here), a bird
    // id that does not parse or lies beyond the ghost birds by bird 0; without ';' nothing is read (seed 0:
    // not checked, the last round's stays).
    [Theory]
    [InlineData("777;x", 777, 0, "error parse primary data: ghostBirdId")]
    [InlineData("x;2", -1, 2, "error parse primary data: gameSeed")]
    [InlineData("777", 0, 0, "error parse primary data: Split(';').Length<2")]
    [InlineData("", -1, 0, "error parse primary data: IsNullOrEmpty")]
    [InlineData("777;99", 777, 0, "Playing against")]
    public void PrimaryDataThatDoesNotParseFallsBack(string primaryData, int seed, int bird, string printed)
    {
        Session.Start();
        string output = AcceptBobAt(primaryData, 0f);
        GameScript game = GameScript.Instance;

        Assert.Contains(printed, output);
        if (seed > 0)
            Assert.Equal(seed, game.gameSeed);
        else if (seed < 0)
            Assert.NotEqual(0, game.gameSeed);
        // Exactly one ghost bird is active, and it is the expected one.
        Assert.Equal(new[] { bird }, Enumerable.Range(0, game.ghostPlayerBirds.Length).Where(i => game.ghostPlayerBirds[i].activeSelf));
        Session.NoErrors(output);
    }

    // The indicator shows only while the ghost is more than 20 units above or below the bird's height
    // (the bird rests at its lower bound here); below, it is flipped.
    [Theory]
    [InlineData(19.5f, false, 1f)]
    [InlineData(20.5f, true, 1f)]
    [InlineData(-19.5f, false, 1f)]
    [InlineData(-20.5f, true, -1f)]
    public void GhostIndicatorSwitchesOnlyPast20Units(float above, bool shown, float scaleX)
    {
        Session.Start();
        // Adds the offset to the bird's lower bound, since the bird rests there.
        string output = AcceptBobAt("777;1", GameScript.Instance.birdAnim.downBound + above);
        Transform indicator = GameScript.Instance.ghostindicator;

        Assert.Equal(shown, indicator.gameObject.activeSelf);
        Assert.Equal(shown, output.Contains("ghostindicatorLabel: Bob"));
        // The scale is checked only when the indicator is shown.
        if (shown)
            Assert.Equal(scaleX, indicator.localScale.x);
    }
}
