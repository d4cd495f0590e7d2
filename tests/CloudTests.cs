/*
 * Drives the game through scripted sessions to check how player prefs move between the device and
 * a cloud saved game named save1. Each test starts a session with Session.Start and feeds further
 * command scripts with Session.Play. It then checks the returned log text, the cloud file under
 * the session's data path, PlayerPrefs and the cloud button. When a test needs the server to
 * already hold certain data, it writes the cloud file directly with BinaryFormatter, so loading,
 * refusing and key deletion can be tested without an earlier save.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;
using Xunit;

public class CloudTests
{
    /// <summary>
    /// Opens settings, taps the gameCenter button and answers the dialog with "sign in". Tests
    /// change this text to vary the flow: they answer cancel instead, drop the leading wait 5, or
    /// drop the single "wait 2" at its end.
    /// </summary>
    const string SignIn = "wait 5\ntap settings\nwait 1\ntap gameCenter\nwait 1\nanswer sign in\nwait 2\n";
    /// <summary>
    /// Leaves settings through settingsBack, plays one round with a single jump, pauses and returns
    /// to the menu; the end of this round is what the first test expects to trigger a cloud save.
    /// </summary>
    const string Round = "tap settingsBack\nwait 2\ntap play2\nwait 1\njump\nwait 1\ntap pause\nwait 1\ntap pauseBackToMenu\nwait 3\n";
    /// <summary>
    /// Opens settings, taps saveGame and picks save1 in the dialog that follows, which loads that
    /// saved game.
    /// </summary>
    const string Select = "tap settings\nwait 2\ntap saveGame\nwait 1\nanswer save1\nwait 1\n";

    /// <summary>
    /// The cloud copy of save1 under the session's data path; tests read it to see what was saved
    /// and write it to set what the server holds.
    /// </summary>
    static string CloudCopy { get { return Path.Combine(Session.DataPath, "cloud", "save1"); } }

    // What the server holds, written as the service would hand it back.
    static void WriteCloud(object data)
    {
        // The cloud folder may not exist before the first save; CreateDirectory does nothing if it
        // is already there.
        Directory.CreateDirectory(Path.GetDirectoryName(CloudCopy));
        using (FileStream file = File.Create(CloudCopy))
            new BinaryFormatter().Serialize(file, data);
    }

    /// <summary>
    /// With ok true, green must be shown and red hidden; with false, the reverse. Orange must be
    /// hidden in both cases, so a state still pending fails either check.
    /// </summary>
    static void AssertCloudState(bool ok)
    {
        CloudButtonController cloud = CloudButtonController.Instance;
        Assert.Equal(ok, cloud.greenObj.activeSelf);
        Assert.Equal(!ok, cloud.redObj.activeSelf);
        Assert.False(cloud.orangeObj.activeSelf);
    }

    [Fact]
    public void RoundEndSavesToTheCloudOnlyWhenSignedIn()
    {
        // Not signed in: the round end must neither log a cloud line nor create the cloud file.
        string output = Session.Start(Round);
        Assert.DoesNotContain("[Cloud]", output);
        Assert.False(File.Exists(CloudCopy));

        // The same round played after signing in must save.
        output = Session.Play(SignIn + Round);

        Assert.Contains("[Cloud] saved save1", output);
        AssertCloudState(true);
        Session.NoErrors(output);
    }

    [Fact]
    public void CanceledSignInShowsTheCloudFailed()
    {
        // Answers cancel where SignIn answers "sign in".
        string output = Session.Start(SignIn.Replace("answer sign in", "answer cancel"));

        AssertCloudState(false);
        Session.NoErrors(output);
    }

    [Fact]
    public void NewInstallThatSignsInLoadsTheSaveOnce()
    {
        Session.Start(SignIn);
        GameScript.Instance.Points = 250;
        GameScript.Instance.BestFloorReached = 12;
        PlayerPrefs.SetInt(GameScript.Instance.GetBirdName(3), 1);
        Session.Play(Round);
        PluginManager.Instance.GameCenterLogOut(); // a new process starts signed out
        // Deleting the prefs file makes the restarted session behave as a new install with no
        // local prefs.
        File.Delete(Path.Combine(Session.DataPath, "PlayerPrefs.txt"));

        // Signs in, then passes twice more through the gameCenter dialogs, signing in again at the
        // end; the load must still happen only once in this process.
        string output = Session.Restart(SignIn + "tap gameCenter\nwait 1\nanswer Ok\nwait 1\n"
            + "tap gameCenter\nwait 1\nanswer sign in\nwait 2\nscreen");

        // Assert.Single over the split log lines requires exactly one load line, so the second
        // sign-in must not load again.
        Assert.Single(output.Split('\n'), line => line.StartsWith("[Cloud] loaded save1"));
        Assert.Contains("pointsCounter: 250", output);
        Assert.Contains("bestFloorCounter: Highscore: 12", output);
        Assert.Contains("gamesPlayedCounter: Games played: 1", output);
        // The bird 3 unlock pref came back from the cloud, so that bird's shop lock is hidden.
        Assert.False(GameScript.Instance.shopBirdButtonLocks[3].activeSelf);
        Session.NoErrors(output);
    }

    [Fact]
    public void NoSaveReachesTheCloudWhileTheFirstLoadIsPending()
    {
        Session.Start();
        WriteCloud(new Dictionary<string, string> { { "points", "250" } });
        // Keeps the exact bytes so any later write to the cloud copy can be detected.
        byte[] cloud = File.ReadAllBytes(CloudCopy);
        // SignIn without its trailing "wait 2", so the script ends straight after the sign-in
        // answer.
        Assert.Contains("[Cloud] loaded save1", Session.Play(SignIn.Replace("wait 2\n", "")));

        // A purchase paid in the frame of the sign-in, before the load answers.
        string output = Session.Capture(() => PluginManager.CompletePurchaseForTest("smallDiamondPack"));
        Assert.DoesNotContain("[Cloud] saved", output);
        // The cloud copy is byte for byte unchanged, so the purchase did not overwrite the data
        // still being loaded.
        Assert.Equal(cloud, File.ReadAllBytes(CloudCopy));

        // Once a frame has passed, the next round end saves as usual.
        output = Session.Play("wait 1\n" + Round);
        Assert.Contains("[Cloud] saved save1", output);
        Session.NoErrors(output);
    }

    [Fact]
    public void SaveGameButtonOpensTheSelectDialogAndLoadsTheChoice()
    {
        Session.Start(SignIn);
        GameScript.Instance.Points = 15; // under the first bird's price: no shop tutorial
        Session.Play(Round);
        // Lowered after the save, so reading 15 after the selection proves the cloud copy was
        // applied.
        GameScript.Instance.Points = 5;

        string output = Session.Play(Select + "screen");

        Assert.Contains("[dialog] Saved games: Choose a saved game [save1 | cancel]", output);
        Assert.Contains("pointsCounter: 15", output);
        AssertCloudState(true);
        Session.NoErrors(output);
    }

    /// <summary>
    /// A Dictionary subclass that BinaryFormatter can write and read back, so the cloud file holds
    /// the same kind of entries under a different type.
    /// </summary>
    [Serializable]
    class OtherDictionary : Dictionary<string, string>
    {
        public OtherDictionary() { }
        /// <summary>
        /// Dictionary deserializes through ISerializable, which needs this constructor on the
        /// subclass.
        /// </summary>
        protected OtherDictionary(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Fact]
    public void SavedDataOfAnotherTypeIsRefusedAndNoPrefChanges()
    {
        Session.Start(SignIn);
        GameScript.Instance.Points = 40;
        WriteCloud(new OtherDictionary { { "points", "999" } });

        string output = Session.Play(Select);

        // The load is refused with an exception naming the nested type. Points stays at 40, so
        // none of the entries were applied.
        Assert.Contains("SerializationException: Unexpected type in saved game data: CloudTests+OtherDictionary", output);
        Assert.Equal(40, PlayerPrefs.GetInt("points"));
    }

    [Fact]
    public void SavedGamesScriptRestoresThePrefsItSavedThroughPlayGames()
    {
        Session.Start(SignIn);
        GameScript.Instance.Points = 250;
        // Saves directly rather than through a round end; the wait that follows lets the write
        // complete.
        SavedGamesScript.instance.SavePlayerPrefsToCloud();
        string output = Session.Play("wait 1");
        Assert.Contains("[PlayGames] saved game \"save1\" written", output);
        GameScript.Instance.Points = 5;
        PlayerPrefs.SetInt(GameScript.Instance.GetBirdName(3), 1); // not in the saved copy

        SavedGamesScript.instance.ShowSelectUI();
        Assert.Equal(new[] { "save1", "cancel" }, StandInDialog.CurrentChoices);
        // Appends this output to the earlier output, so NoErrors checks both.
        output += Session.Play("wait 1\nanswer save1\nwait 1\nscreen");

        Assert.Contains("pointsCounter: 250", output);
        // The key was set after the save, so it is missing from the restored copy and is removed
        // locally.
        Assert.False(PlayerPrefs.HasKey(GameScript.Instance.GetBirdName(3)));
        Session.NoErrors(output);
    }

    [Fact]
    public void KeysAbsentFromTheCloudCopyAreDeletedLocally()
    {
        Session.Start(SignIn);
        PlayerPrefs.SetInt("lastReachedFloor", 9);
        PlayerPrefs.SetInt(GameScript.Instance.GetBirdName(3), 1);
        WriteCloud(new Dictionary<string, string> { { "points", "30" } });

        // The cloud copy holds only points. Every other local key, such as lastReachedFloor and
        // the bird unlock, must be deleted.
        Session.NoErrors(Session.Play(Select));

        Assert.Equal(30, PlayerPrefs.GetInt("points"));
        Assert.False(PlayerPrefs.HasKey("lastReachedFloor"));
        Assert.False(PlayerPrefs.HasKey(GameScript.Instance.GetBirdName(3)));
    }

    [Fact]
    public void EmptyCloudCopyKeepsLocalPrefs()
    {
        // No script, so there is no sign-in yet and no cloud file exists.
        Session.Start();
        GameScript.Instance.Points = 40;

        // SignIn without its leading "wait 5". With no cloud file the load reads 0 bytes, and
        // local points stay at 40.
        string output = Session.Play(SignIn.Substring("wait 5\n".Length) + "screen");

        Assert.Contains("[Cloud] loaded save1: 0 bytes", output);
        Assert.Contains("pointsCounter: 40", output);
        AssertCloudState(true);
        Session.NoErrors(output);
    }
}
