/*
 * Tests single game components inside a running session: whether a disabled ObserverCollider
 * raises events, how a drag on the bird shop interacts with a press, whether the ghost replay
 * follows the recorded path, and what GuiAnim.HideImmediately does. Each test prepares the scene
 * with a script and then acts on components or their transforms directly.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class GameClassesTests
{
    [Fact]
    public void ADisabledColliderRaisesNothing()
    {
        Session.Start();
        ObserverCollider play = GameObject.Find("play2").GetComponent<ObserverCollider>();
        play.enabled = false;
        string output = Session.Play("tap play2\nwait 1");

        Assert.DoesNotContain("buttonDown", output);
        Assert.DoesNotContain("GAME_STARTED", output);
        play.enabled = true;
        // Enabled again, the same tap starts the game.
        Assert.Contains("GAME_STARTED", Session.Play("tap play2\nwait 1"));
    }

    [Fact]
    public void ADragOnTheBirdShopCancelsThePendingPressOfABirdButton()
    {
        Session.Start("wait 5\ntap shopBirds\nwait 2");
        GameObject bird = GameObject.Find("shop_bird2");
        // Sends the press directly, so it is still pending while the drag runs.
        bird.SendMessage("OnMouseDown");
        // Drags from x 550 to x 50 at y 400, across the shop.
        string output = Session.Play("drag 550 400 50 400");
        bird.SendMessage("OnMouseUp");
        output += Session.Play("wait 2");

        Assert.DoesNotContain("purchase request", output);
        // The content moved one page width to the left.
        Assert.Equal(-GameScript.Instance.birdShopScroller.pageWidth, GameScript.Instance.birdShopScroller.content.localPosition.x);
        // A plain tap on the same bird still sends a purchase request.
        Assert.Contains("purchase request", Session.Play("tap shop_bird2\nwait 1"));
    }

    [Fact]
    public void AGhostRecordedInOneRoundPlaysBackTheSamePositionsFromItsString()
    {
        Session.Start("wait 5\ntap playVS\nwait 1\nanswer new");
        Transform bird = GameScript.Instance.birdAnim.trans;
        List<Vector3> recorded = new List<Vector3>();
        for (int i = 0; i < 40; i++)
        {
            // Jumps on every third step, so the recorded path moves both up and down.
            Session.Play(i % 3 == 0 ? "jump\nwait 0.06" : "wait 0.1");
            recorded.Add(bird.position);
        }
        Session.Play("tap pause\nwait 1.5\ntap pauseBackToMenu\nwait 5");

        // Accepts the duel just recorded, so the ghost replays the positions stored above.
        Session.Play("tap playVS\nwait 1\nanswer accept 1");
        Transform ghost = GameScript.Instance.ghostPlayer.bodyTrans;
        // The ghost runs a step ahead and smooths its moves: within 1.5 units of where the bird was.
        for (int i = 0; i < 36; i++)
        {
            Session.Play("wait 0.1");
            Assert.InRange(ghost.position.x, recorded[i].x - 1.5f, recorded[i].x + 1.5f);
            Assert.InRange(ghost.position.y, recorded[i].y - 1.5f, recorded[i].y + 1.5f);
        }
    }

    [Fact]
    public void HideImmediatelyPutsAShownSlideAtItsHiddenPlaceAndKeepsItThere()
    {
        Session.Start();
        GuiAnim element = GameScript.Instance.mainMenuElements[0];
        Assert.True(element.show);
        element.HideImmediately();
        Assert.Equal(element.hidePosLocal, element.transform.localPosition);
        // One frame later it has not moved back.
        Session.Play("wait 0.1");
        Assert.Equal(element.hidePosLocal, element.transform.localPosition);
    }
}
