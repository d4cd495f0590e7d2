/*
 * Tests the coins and birds shops, the game-mode purchase, settings, banners and the end-game ad.
 * It uses command scripts and two helpers. Pay presses a named object through SendMessage and
 * completes the store purchase that the release asks for. Die ends a round by calling
 * GameOverPopup directly and waiting out the popup. The Video and Round scripts begin with a
 * newline so they can be added to the end of other scripts.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class ShopTests
{
    /// <summary>
    /// Watches one rewarded video from the coins shop.
    /// </summary>
    const string Video = "\ntap shop_coinVideoAd\nwait 1\nanswer watched\nwait 1";
    /// <summary>
    /// Plays a round with a single jump, leaves it through the pause popup, and waits long enough
    /// for the main menu to come back.
    /// </summary>
    const string Round = "\ntap play2\nwait 1\njump\nwait 0.5\ntap pause\nwait 1\ntap pauseBackToMenu\nwait 8";

    /// <summary>A finger on the button, and the user pays the store request it makes.</summary>
    static string Pay(string button, string productId)
    {
        GameObject target = GameObject.Find(button);
        // The press and the release are a frame-sized 0.02 s apart. The purchase is completed in
        // the same capture right after OnMouseUp, so it pays the request that the release made.
        string output = Session.Capture(() => target.SendMessage("OnMouseDown")) + Session.Play("wait 0.02");
        output += Session.Capture(() => { target.SendMessage("OnMouseUp"); PluginManager.CompletePurchaseForTest(productId); });
        return output + Session.Play("wait 1");
    }

    /// <summary>A spike's hit (the call Spike makes) ends the round; the game-over popup runs out.</summary>
    static string Die()
    {
        // The 12-second wait covers the popup's countdown, so the round finishes before the next
        // command.
        return Session.Capture(() => GameScript.Instance.GameOverPopup(0)) + Session.Play("wait 12");
    }

    [Fact]
    public void BirdShopSellsABirdForEarnedPointsKeepsItAndTheNextRoundPlaysIt()
    {
        // With 0 points, tapping the 20-point bird asks the store for the small pack. That
        // purchase fails unpaid.
        string output = Session.Start("wait 5\ntap shopBirds\nwait 2\nscreen\ntap shop_bird2\nwait 1");
        Assert.Contains("birdPricesInShop1: 20", output);
        Assert.Contains("[Store] purchase request: smallDiamondPack", output);
        Assert.Contains("[dialog] Purchase Failed", output);
        // Two watched videos earn the points. The count is read back rather than worked out, and
        // then the bird is bought.
        Session.Play("answer Ok\nwait 1\ntap shopBirdsBack\nwait 2\ntap shopCoins\nwait 2" + Video + Video + "\ntap shopCoinsBack\nwait 2");
        int points = GameScript.Instance.Points;

        output = Session.Play("tap shopBirds\nwait 2\ntap shop_bird2\nwait 1");
        Assert.Contains("PURCHASE_FOR_COINS_BIRD_1 bird ID=1, price=20", output);
        Assert.Equal(points - 20, GameScript.Instance.Points);
        // Button shop_birdN maps to lock index N - 1 and bird ID N - 1, so shop_bird2 is lock 1
        // and ID 1.
        Assert.False(GameScript.Instance.shopBirdButtonLocks[1].activeSelf);

        // After a restart the bird is still unlocked. Tapping it chooses it, so the next round
        // plays bird ID 1.
        output = Session.Restart("wait 5\ntap shopBirds\nwait 2\ntap shop_bird2\nwait 2\ntap play2\nwait 1");
        Assert.False(GameScript.Instance.shopBirdButtonLocks[1].activeSelf);
        Assert.False(GameScript.Instance.shopEnabled);
        Assert.Contains("GAME_STARTED bird ID=1,", output);
        Session.NoErrors(output);
    }

    [Fact]
    public void BirdShopPagesFollowArrowsPointsAndDragsAndCrossPromoSlotsFollowTheSettings()
    {
        Session.Start("wait 5\ntap shopBirds\nwait 2");
        Transform pages = GameScript.Instance.birdShopScroller.content;
        float x0 = pages.localPosition.x;
        Session.Play("tap birdShopRightArrow\nwait 1");
        // Each page is 4.8 units wide, so one right arrow moves the content to x0 - 4.8.
        Assert.Equal(x0 - 4.8f, pages.localPosition.x, 2);
        Session.Play("tap birdShopPoint3\nwait 1\ntap birdShopLeftArrow\nwait 1");
        // The third dot jumps to page index 2 (x0 - 9.6)? No: it jumps to x0 - 14.4, and the left
        // arrow brings it back one page to x0 - 9.6.
        Assert.Equal(x0 - 9.6f, pages.localPosition.x, 2);

        // A finger that lands on an unowned bird and drags turns the page and buys nothing.
        GameObject bird = GameObject.Find("shop_bird2");
        bird.SendMessage("OnMouseDown");
        // A leftward drag from x 500 to x 100 moves one page further, from x0 - 9.6 to x0 - 14.4.
        string output = Session.Play("drag 500 600 100 600");
        bird.SendMessage("OnMouseUp");
        output += Session.Play("wait 1");
        Assert.Equal(x0 - 14.4f, pages.localPosition.x, 2);
        Assert.DoesNotContain("[Store] purchase request", output);

        // Slot 1 (partner app installed) is granted; slot 2 (app missing) opens its page; slot 3 is off.
        Assert.False(GameScript.Instance.shopBirdButtonLocks[28].activeSelf);
        // Slot 1 is lock 28 and slot 2 is lock 29, which are buttons shop_bird29 and shop_bird30.
        Assert.True(GameScript.Instance.shopBirdButtonLocks[29].activeSelf);
        output = Session.Play("tap shop_bird30\nwait 1\ntap shop_bird31\nwait 1\ntap shopBirdsBack\nwait 2");
        Assert.Contains("[Store] open page com.example.partner2", output);
        Assert.DoesNotContain("com.example.partner3", output);
        Assert.False(GameScript.Instance.shopEnabled);
        Session.NoErrors(output);
    }

    [Fact]
    public void CoinsShopVideoRewardRisesEveryPackAnswersUnpaidAndRestoreReports()
    {
        Session.Start();
        // The reward mode is written before the restart, so the restarted game reads INCREASING.
        // Three videos then pay 10, 20 and 30, for 60 in all.
        PlayerPrefs.SetInt("videoRewardMode", (int)GameScript.VideoRewardMode.INCREASING);
        string output = Session.Restart("wait 5\ntap shopCoins\nwait 2" + Video + Video + Video);
        Assert.Equal(10 + 20 + 30, GameScript.Instance.Points);

        // Each pack and the unlock-all button is tapped, and "answer Ok" dismisses its failure
        // dialog. None is paid, so the points stay at 60.
        foreach (string button in new[] { "shop_coinPack1", "shop_coinPack2", "shop_coinPack3", "shop_coinPack4", "unlockAll" })
            output += Session.Play("tap " + button + "\nwait 1\nanswer Ok\nwait 1");
        foreach (string product in new[] { "smallDiamondPack", "mediumDiamondPack", "bigDiamondPack", "megaDiamondPack", "unlockAll" })
            Assert.Contains("[Store] purchase of " + product + " failed: not paid", output);
        Assert.Equal(60, GameScript.Instance.Points);

        output = Session.Play("tap restoreIAP\nwait 1");
        Assert.Contains("[dialog] Restore purchase: Restore purchase successful", output);
        output = Session.Play("answer OK\nwait 1\ntap shopCoinsBack\nwait 2");
        Assert.Contains("EnableWindowWithDelay: mainMenu", output);
        Assert.False(GameScript.Instance.shopEnabled);
        Session.NoErrors(output);
    }

    [Fact]
    public void AnOfferWallLeavesTheNextRewardedVideoFree()
    {
        Session.Start("wait 5\ntap shopCoins\nwait 2");
        // The offer wall is opened directly. The video after it must still succeed and pay the
        // usual 10 points.
        string output = Session.Capture(() => PluginsBinding.Instance.ShowOfferWall(PluginsBinding.BonusType.FreeCoins));
        output += Session.Play(Video);

        Assert.Contains("[Ads] offer wall GAME", output);
        Assert.Contains("VIDEO_AD_SUCCESS", output);
        Assert.Equal(10, GameScript.Instance.Points);
    }

    [Fact]
    public void EasyModeStaysNormalUnpaidAndOncePaidSwitchesAndReportsToItsBoard()
    {
        // Without payment, tapping the mode button only makes a store request, and the mode stays
        // normal.
        string output = Session.Start("wait 5\ntap gameMode\nwait 1");
        Assert.Contains("[Store] purchase request: easyMode", output);
        Assert.Contains("[dialog] Purchase Failed", output);
        Session.Play("answer Ok\nwait 1");
        Assert.False(GameScript.Instance.EasyMode);

        // Once paid, the mode switches to easy and the button's after-state object shows.
        Pay("gameMode", "easyMode");
        Assert.True(GameScript.Instance.EasyMode);
        Assert.True(GameScript.Instance.modeButtonController.afterObj.activeSelf);
        // A flash on the mode button fades back to the easy mode's effect colour.
        ModeButtonController mode = GameScript.Instance.modeButtonController;
        // SetColor(1f) flashes the button. Three seconds later its sprite colour must have settled
        // on the easy-mode colour.
        mode.colorEffect.SetColor(1f);
        Session.Play("wait 3");
        Assert.Equal(mode.easyModeColorEffect, mode.colorEffect.GetComponent<exSprite>().color);
        // One tap switches back to normal. The next tap switches to easy again without a store
        // request, and that round reports only to the easy board.
        Session.Play("tap gameMode\nwait 1");
        Assert.False(GameScript.Instance.EasyMode);
        output = Session.Play("tap gameMode\nwait 1" + Round);
        Assert.Contains("[Leaderboard] leaderboard_total_easyMode: reported", output);
        Assert.DoesNotContain("leaderboard_total:", output);
        Session.NoErrors(output);
    }

    [Fact]
    public void SettingsSwitchSoundMusicSignInAndNotifications()
    {
        // "tap snd" turns sound effects off, so the button presses after it play no buttonDown
        // sound.
        Session.Start("wait 5\ntap settings\nwait 2\ntap snd\nwait 1");
        // Three taps on music go off, on and off again. The middle tap plays the normal music, and
        // both settings persist through the restart.
        string output = Session.Play("tap music\nwait 1\ntap music\nwait 1\ntap music\nwait 1");
        Assert.Contains("[Audio] play Audio/Music/normalMusic", output);
        Assert.DoesNotContain("Sfx/buttonDown", output);
        Session.Restart("wait 5");
        Assert.False(SoundManager.Instance.sfx);
        Assert.False(SoundManager.Instance.music);

        // Signing in turns the label to Sign Out. The next tap signs out with a dialog and turns
        // the label back.
        output = Session.Play("tap settings\nwait 2\ntap gameCenter\nwait 1\nanswer sign in\nwait 1\nscreen");
        Assert.Contains("GameCenterButton: Sign Out", output);
        output = Session.Play("tap gameCenter\nwait 1\nscreen");
        Assert.Contains("GameCenterButton: Sign In", output);
        Assert.Contains("[dialog] Google Play Game Services: You have been successfully logged out.", output);
        // The dialog is dismissed first. The notification switch then turns on, and the tap after
        // it turns it off.
        output = Session.Play("answer Ok\nwait 1\ntap pushNotifications\nwait 1\nscreen");
        Assert.Contains("PushNotificationButton: Notifications On", output);
        output = Session.Play("tap pushNotifications\nwait 1\nscreen\ntap settingsBack\nwait 2");
        Assert.Contains("PushNotificationButton: Notifications Off", output);
        Assert.Contains("EnableWindowWithDelay: mainMenu", output);
        Session.NoErrors(output);
    }

    [Fact]
    public void BannersShowInTheMenuAndTheRoundUntilAPurchase()
    {
        string output = Session.Start("wait 5\ntap play2\nwait 1");
        Assert.Contains("[Ads] banner MENU shown", output);
        Assert.Contains("[Ads] banner GAME shown", output);
        Session.Play("tap pause\nwait 1\ntap pauseBackToMenu\nwait 8\ntap shopCoins\nwait 2");

        // Buying the small pack adds 1000 points to the 0 the install starts with.
        Pay("shop_coinPack1", "smallDiamondPack");
        Assert.Equal(1000, GameScript.Instance.Points);
        output = Session.Play("tap shopCoinsBack\nwait 2" + Round);
        // After any purchase, no banner is shown in the menu or in a round, and a restart keeps it
        // so.
        Assert.DoesNotContain(" shown", output);
        output = Session.Restart("wait 5" + Round);
        Assert.DoesNotContain(" shown", output);
        Session.NoErrors(output);
    }

    [Fact]
    public void AMissingAmountPicksTheSmallestPackThatCoversIt()
    {
        Session.Start("wait 5\ntap shopBirds\nwait 2");
        // Bird index: price. With 900 points, 1,200 lacks 300 (small) and with 5,000, 15,000 lacks 10,000 (big).
        var cases = new[] {
            new { bird = 9, points = 0, pack = "smallDiamondPack" },      // 1,000
            new { bird = 18, points = 900, pack = "smallDiamondPack" },   // 1,200
            new { bird = 8, points = 0, pack = "mediumDiamondPack" },     // 5,000
            new { bird = 12, points = 0, pack = "bigDiamondPack" },       // 10,000
            new { bird = 28, points = 5000, pack = "bigDiamondPack" },    // 15,000
            new { bird = 28, points = 0, pack = "megaDiamondPack" } };
        // Points are set before each tap, so the missing amount is the bird's price minus these
        // points.
        foreach (var c in cases)
        {
            GameScript.Instance.Points = c.points;
            // "answer Ok" dismisses the unpaid purchase dialog before the next case.
            string output = Session.Play("tap shop_bird" + c.bird + "\nwait 1\nanswer Ok\nwait 1");
            Assert.Contains("[Store] purchase request: " + c.pack, output);
        }
    }

    [Fact]
    public void TheEndGameAdComesEveryIntervalRoundsAfterTheFirst()
    {
        Session.Start("wait 5");
        // With an interval of 3, rounds 1 to 3 show no end-game ad and round 4 shows it.
        Assert.Equal(3, PluginsBinding.EndGameAdInterval);
        // The fifth round would bring the duel reminder instead of ads.
        for (int round = 1; round <= 4; round++)
        {
            Session.Play("tap play2\nwait 2");
            // Die ends each round through the popup, so every round counts toward the interval.
            string output = Die();
            Assert.Equal(round == 4, output.Contains("[Ads] showing GAMEOVER_AD"));
            Session.NoErrors(output);
        }
    }
}
