/*
 * Checks keyboard navigation: which window gets the highlight, how arrow keys move it, and what
 * Return and Escape do in the main menu, the bird shop, the pause and game-over popups, and after
 * the scene is rebuilt. Highlighted treats a button as selected when the highlight is active and
 * its position is within 0.01 of the centre of the button's renderer bounds. Tests send key
 * commands through Session.Play and check both the window log lines and the highlight.
 */
using UnityEngine;
using Xunit;

public class NavigationTests
{
    /// <summary>True when the navigation's highlight is shown over the named button.</summary>
    static bool Highlighted(string button)
    {
        GameObject highlight = ButtonManager.Instance.highlightController.highlight;
        return highlight.activeSelf
            && Vector3.Distance(highlight.transform.position, GameObject.Find(button).GetComponent<Renderer>().bounds.center) < 0.01f;
    }

    [Fact]
    public void ArrowsMoveTheMenuHighlightAndReturnOpensTheBirdShopWithItsWindow()
    {
        string output = Session.Start("wait 5");
        Assert.Contains("[Warning] EnableWindow: mainMenu", output);
        Assert.True(Highlighted("play2"));

        Session.Play("key DownArrow\nwait 0.1");
        Assert.True(Highlighted("shopBirds"));
        // Two UpArrow presses from shopBirds leave the highlight back on play2.
        Session.Play("key UpArrow\nwait 0.1\nkey UpArrow\nwait 0.1");
        Assert.True(Highlighted("play2"));
        Session.Play("key RightArrow\nwait 0.1");

        // After RightArrow, Return opens the bird shop after a delay.
        output = Session.Play("key Return\nwait 1\nscreen");
        Assert.Contains("EnableWindowWithDelay: birdsShop", output);
        Assert.Contains("birdPricesInShop1: 20", output);
        // The highlight stays hidden until the shop window is enabled.
        Assert.False(ButtonManager.Instance.highlightController.highlight.activeSelf);

        Session.Play("wait 1");
        // A second later the shop window has the highlight on its first bird.
        Assert.True(Highlighted("shop_bird1"));
        Session.NoErrors(output);
    }

    [Fact]
    public void TheBackKeyLeavingTheBirdShopHandsTheHighlightToTheMainMenu()
    {
        Session.Start("wait 5\nkey DownArrow\nwait 0.1\nkey Return\nwait 2.5");
        Assert.True(Highlighted("shop_bird1"));

        // Escape leaves the shop; after the main menu is enabled again, DownArrow moves to
        // shopBirds.
        string output = Session.Play("key Escape\nwait 3\nkey DownArrow\nwait 0.1");
        Assert.Contains("EnableWindowWithDelay: mainMenu", output);
        Assert.True(Highlighted("shopBirds"));

        output = Session.Play("key Return\nwait 2");
        Assert.Contains("EnableWindowWithDelay: birdsShop", output);
        // The Return that reopens the shop must not also buy a bird.
        Assert.DoesNotContain("purchase request", output);
        Session.NoErrors(output);
    }

    [Fact]
    public void ThePausePopupGetsItsWindowAndReturnResumes()
    {
        Session.Start("wait 5\ntap play2\nwait 1\njump\nwait 0.3\ntap pause\nwait 2");
        Assert.True(GameScript.Instance.isPaused);
        Assert.True(Highlighted("pauseResume"));

        string output = Session.Play("key Return\nwait 1");
        Assert.Contains("[Warning] DeactivateWindows", output);
        Assert.False(GameScript.Instance.isPaused);
        Assert.False(ButtonManager.Instance.highlightController.highlight.activeSelf);
        Session.NoErrors(output);
    }

    [Fact]
    public void TheGameOverPopupGetsItsWindow()
    {
        Session.Start("wait 5\ntap play2\nwait 0.5");
        // Forces every spike on both walls into state true, so the following jumps end the round.
        foreach (SpikesInitialisator wall in new[] { GameScript.Instance.spikesInitialisatorL, GameScript.Instance.spikesInitialisatorR })
            for (int i = 0; i < wall.transform.childCount; i++)
                wall.transform.GetChild(i).GetComponent<Spike>().ForceState(true);

        string output = Session.Play("jump\nwait 0.3\njump\nwait 0.4\njump\nwait 0.35\njump\nwait 0.3\njump\nwait 0.45\njump\nwait 2");
        Assert.True(GameScript.Instance.gameOverPopup.show);
        Assert.Contains("[Warning] EnableWindow: gameoverPopup", output);
        Assert.True(Highlighted("saveMeForDiamonts"));
        Session.NoErrors(output);
    }

    [Fact]
    public void FiveFingersInARoundRebuildTheSceneWithTheSavedPrefs()
    {
        Session.Start("wait 5\ntap play2\nwait 1\njump\nwait 0.5");
        GameScript before = GameScript.Instance;
        Assert.Equal(GameScript.State.game, before.currentState);

        // Five touches during a round rebuild the scene with a new GameScript instance, which
        // starts in the main menu.
        string output = Session.Play("touches 5\nwait 5\nscreen");
        Assert.NotSame(before, GameScript.Instance);
        Assert.Equal(GameScript.State.mainMenu, GameScript.Instance.currentState);
        // The games-played count read from the saved prefs survives the rebuild.
        Assert.Contains("gamesPlayedCounter: Games played: 1", output);
        Assert.Contains("[Warning] EnableWindow: mainMenu", output);
        Assert.True(Highlighted("play2"));
        Session.NoErrors(output);
    }
}
