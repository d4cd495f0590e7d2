/*
 * Builds scene 0's popups and its four menus for Build. Each builder makes its objects under the
 * given parent (the camera for popups, the scene root for menus), writes references into
 * GameScript fields or the popup component, and returns the menu root or popup. Through out
 * parameters it also returns the window object that MenuNavManager later receives, and for the
 * main menu the icon ad places. Every button is made with Button, so its collider and highlight
 * land in the dictionaries SetButtons reads after all builders have run. GameScript reads several
 * slide and fade arrays by position, so their order matters.
 */
using UnityEngine;

/// <summary>
/// Scene 0's menus and popups: each window's buttons are its direct children, in the order the
/// controller navigation walks them.
/// </summary>
public static partial class Scene
{
	static GameOverPopup BuildGameOverPopup( Transform cam, GameScript game )
	{
		// The popup root sits at local z 10 under the camera, which is world z 0.
		GameObject popupObj = Make( "gameOverPopup", cam, 0f, 0f, 10f );
		GameOverPopup popup = popupObj.AddComponent<GameOverPopup>();
		Transform p = popupObj.transform;

		GameObject panel = Sprite( "gameOverPanel", p, 0f, 3f, -0.5f, 16f, 12f ).gameObject;
		popup.description = Text( "description", panel.transform, 0f, 0.3f, "" );
		// One sad sprite per bird, all at one spot on the panel, named after the bird with the
		// suffix "Sad".
		popup.sadBirds = new GameObject[game.BirdsCount];
		for ( int i = 0; i < popup.sadBirds.Length; i++ )
			popup.sadBirds[i] = Sprite( game.GetBirdName( i ) + "Sad", panel.transform, 0f, -0.2f, -0.1f, 0.2f, 0.2f ).gameObject;

		// Button names are spelled exactly as SetButtons will look them up, for example
		// "saveMeForDiamonts".
		GameObject saveMeForDiamonts = Button( "saveMeForDiamonts", p, -4f, -5f, -1f );
		popup.saveMeForDiamentsTxt = Text( "saveMeForDiamentsTxt", saveMeForDiamonts.transform, 0f, 0f, "" );
		GameObject clock = Sprite( "gameOverClock", p, 0f, -1f, -1f, 3f, 3f ).gameObject;
		GameObject saveMe = Button( "saveMe", p, 4f, -5f, -1f );
		GameObject exit = Button( "gameOverPopupExit", p, 6f, 8f, -1f );
		// All five start hidden and are switched off when hidden. The panel and the exit button
		// hide 40 units up, the other three 40 units down, so each leaves the 32-unit view.
		popup.elements = new GuiAnim[] {
			Slide( panel, 0f, 40f, true, true ),
			Slide( saveMeForDiamonts, 0f, -40f, true, true ),
			Slide( clock, 0f, -40f, true, true ),
			Slide( saveMe, 0f, -40f, true, true ),
			Slide( exit, 0f, 40f, true, true ) };
		// Both fades start hidden, as the popup does.
		popup.sprites = new SpriteAnim[] {
			Fade( Sprite( "gameOverBg", p, 0f, 0f, -0.2f, 20f, 40f ).gameObject, true ),
			Fade( Sprite( "gameOverSaveMeSprite", p, 4f, -7f, -1f, 2f, 1f ).gameObject, true ) };

		GameObject ok = Button( "gameOverOk", p, 0f, -9f, -1f );
		popup.okButton = ok;
		// The OK button gets its own slide, separate from elements, and the popup also keeps the
		// object itself.
		popup.okButtonAnim = Slide( ok, 0f, -40f, true, true );

		GameObject timer = Make( "timer", p, 0f, -1f, -1.1f );
		TimeClock clockScript = timer.AddComponent<TimeClock>();
		// The clock face sits at z -1.2 in total, just nearer the camera than the clock sprite at
		// -1.
		clockScript.clockFace = Sprite( "clockFace", timer.transform, 0f, 0f, -0.1f, 2f, 2f ).transform;
		popup.timer = clockScript;
		return popup;
	}

	static PausePopup BuildPausePopup( Transform cam, GameScript game )
	{
		GameObject popupObj = Make( "pausePopup", cam, 0f, 0f, 10f );
		PausePopup popup = popupObj.AddComponent<PausePopup>();
		Transform p = popupObj.transform;

		GameObject resume = Button( "pauseResume", p, 0f, 2f, -1f );
		GameObject backToMenu = Button( "pauseBackToMenu", p, 0f, -2f, -1f );
		GameObject snd = Button( "sndPause", p, -3f, -6f, -1f );
		// Only the sound switch's off sprite is handed to GameScript. The music one is made but
		// not assigned.
		game.soundPauseOFF = Sprite( "soundPauseOFF", snd.transform, 0f, 0f, -0.1f, 1f, 1f );
		GameObject music = Button( "musicPause", p, 3f, -6f, -1f );
		Sprite( "musicPauseOFF", music.transform, 0f, 0f, -0.1f, 1f, 1f );
		// Resume hides upward, the other three downward, 40 units each.
		popup.elements = new GuiAnim[] {
			Slide( resume, 0f, 40f, true, true ),
			Slide( backToMenu, 0f, -40f, true, true ),
			Slide( snd, 0f, -40f, true, true ),
			Slide( music, 0f, -40f, true, true ) };
		popup.sprites = new SpriteAnim[] {
			Fade( Sprite( "pauseBg", p, 0f, 0f, -0.2f, 20f, 40f ).gameObject, true ) };
		return popup;
	}

	/// <summary>
	/// The main menu. Its buttons are the direct children of one window (the controller navigation
	/// walks them in this order).
	/// </summary>
	static Transform BuildMainMenu( Transform r, GameScript game, out GameObject window, out Transform[] mainIconAds )
	{
		// The menu root is at the scene origin, and the window, which holds the buttons, is 2
		// units higher.
		Transform menu = Make( "mainMenu", r, 0f, 0f, 0f ).transform;
		window = Make( "mainMenuWindow", menu, 0f, 2f, 0f );
		Transform w = window.transform;

		// GameScript moves these two itself (one layout with the multiplayer button, one without).
		GameObject play = Button( "play2", w, 6.06f, -0.35f, 1f );
		game.singlePlayerButtonTrans = play.transform;

		GameObject shopBirds = Button( "shopBirds", w, -6f, -6f, 0f );
		// GameScript's tutorialButton is the birds shop button's transform.
		game.tutorialButton = shopBirds.transform;
		GameObject shopCoins = Button( "shopCoins", w, -2f, -6f, 0f );
		GameObject rateMe = Button( "mainMenuRateMeButton", w, 2f, -6f, 0f );
		game.rateMeButtonObject = rateMe;
		GameObject rateMeBirb = Sprite( "rateMeBirb", rateMe.transform, 0.4f, 0.4f, -0.1f, 0.3f, 0.3f ).gameObject;
		GameObject videoForCoin = Button( "mainMenuVideoForCoin", w, 6f, -6f, 0f );
		GameObject videoForCoins = Sprite( "videoForCoins", videoForCoin.transform, 0.4f, 0.4f, -0.1f, 0.3f, 0.3f ).gameObject;
		game.videoForCoinsTxt = Text( "videoForCoinsTxt", videoForCoins.transform, 0f, 0f, "" );

		GameObject playVS = Button( "playVS", w, 0f, -0.35f, 1f );
		// GameScript keeps the multiplayer button as an object, and the two side buttons as
		// transforms it moves.
		game.buttonMultiPlayer = playVS;
		game.challangesNotificationObject = Sprite( "challangesNotification", playVS.transform, 0.4f, 0.4f, -0.1f, 0.3f, 0.3f ).gameObject;
		game.challangesNotificationTxt = Text( "challangesNotificationTxt", game.challangesNotificationObject.transform, 0f, 0f, "" );
		GameObject mpBirb1 = Sprite( "mpBirb1", playVS.transform, -0.4f, 0.4f, -0.1f, 0.3f, 0.3f ).gameObject;
		game.mpBirbTxt1 = Text( "mpBirbTxt1", mpBirb1.transform, 0f, 0f, "" );

		GameObject gameMode = Button( "gameMode", w, -6.06f, -0.35f, 1f );
		game.modeButtonTrans = gameMode.transform;
		// The mode button takes an extra ModeButtonController, whose sprites are its children.
		ModeButtonController mode = gameMode.AddComponent<ModeButtonController>();
		mode.normalModeColor = Color.white;
		mode.easyModeColor = new Color( 0.55f, 0.9f, 0.55f, 1f );
		mode.indicator = Sprite( "modeIndicator", gameMode.transform, 0f, 0f, -0.1f, 0.3f, 0.3f ).transform;
		mode.beforeObj = Sprite( "modeLocked", gameMode.transform, 0.3f, 0f, -0.1f, 0.3f, 0.3f ).gameObject;
		mode.afterObj = Sprite( "modeUnlocked", gameMode.transform, 0.3f, 0f, -0.1f, 0.3f, 0.3f ).gameObject;
		mode.sprite = Sprite( "modeSprite", gameMode.transform, 0f, 0f, -0.05f, 1f, 1f );
		// The flash overlay over the mode sprite, at rest in the effect colour of the normal mode.
		exSprite modeOverlay = Sprite( "modeEffect", gameMode.transform, 0f, 0f, -0.07f, 1f, 1f );
		// The overlay's starting colour is read from ModeButtonController's own
		// normalModeColorEffect value, which is not set here.
		modeOverlay.color = mode.normalModeColorEffect;
		ColorEffect modeEffect = modeOverlay.gameObject.AddComponent<ColorEffect>();
		modeEffect.defaultColorOn = Color.white;
		mode.colorEffect = modeEffect;
		game.modeButtonController = mode;

		GameObject challange = Button( "challangeAFriend", w, 0f, -3f, 0f );
		game.challangeAFriendButtonObject = challange;
		// Cash play: no cash-play game is ever offered here.
		Button( "playWinCash", w, 0f, 3f, 1f ).SetActive( false );

		// One social button at a time: rate, then Facebook, then Twitter.
		GameObject rateUs = Button( "rateUs", w, 0f, -10f, 0f );
		game.rateButtonObject = rateUs;
		GameObject rateBirb = Sprite( "rateBirb", rateUs.transform, 0.4f, 0.4f, -0.1f, 0.3f, 0.3f ).gameObject;
		game.rateBirbTxt = Text( "rateBirbTxt", rateBirb.transform, 0f, 0f, "" );
		// Both not-yet-rated badges, the one on this button and the one on the rate-me button, are
		// handed over together.
		game.rateButtonIfNotRated = new GameObject[] { rateBirb, rateMeBirb };
		game.rateStarIco = Sprite( "rateStarIco", rateUs.transform, 0f, 0f, -0.1f, 0.5f, 0.5f );

		GameObject facebook = Button( "facebook", w, 0f, -10f, 0f );
		game.facebookButtonObject = facebook;
		game.fbIconBeforeLiked = Sprite( "fbIconBeforeLiked", facebook.transform, 0.4f, 0.4f, -0.1f, 0.3f, 0.3f ).gameObject;
		game.fbBirbTxt = Text( "fbBirbTxt", game.fbIconBeforeLiked.transform, 0f, 0f, "" );
		game.fbIconAfterLiked = Sprite( "fbIconAfterLiked", facebook.transform, 0.4f, 0.4f, -0.1f, 0.3f, 0.3f ).gameObject;
		facebook.SetActive( false );

		GameObject twitter = Button( "twitter", w, 0f, -10f, 0f );
		game.twitterButtonObject = twitter;
		game.twitterIconBeforeLiked = Sprite( "twitterIconBeforeLiked", twitter.transform, 0.4f, 0.4f, -0.1f, 0.3f, 0.3f ).gameObject;
		game.twitterBirbTxt = Text( "twitterBirbTxt", game.twitterIconBeforeLiked.transform, 0f, 0f, "" );
		game.twitterIconAfterLiked = Sprite( "twitterIconAfterLiked", twitter.transform, 0.4f, 0.4f, -0.1f, 0.3f, 0.3f ).gameObject;
		twitter.SetActive( false );

		// Shown from the remote settings, after the first round.
		GameObject share = Button( "share", w, -6f, -10f, 0f );
		// Share and more games start switched off, so their slides below start with show false.
		share.SetActive( false );
		GameObject moreGames = Button( "moreGames", w, 6f, -10f, 0f );
		moreGames.SetActive( false );

		// Hidden until the first round has been played.
		GameObject settingsButton = Button( "settings", w, -6f, -14f, 0f );
		// Unlike the window's other buttons, settings and unlock all are not in mainMenuElements.
		// Settings gets its own slide, which hides it 10 units down.
		game.settingsFixPosGuiAnim = Slide( settingsButton, 0f, -10f, false, false );
		GameObject unlockAll = Button( "unlockAll", w, 6f, -14f, 0f );

		// A plain group rather than a Button, so the group has no collider of its own. Its slide
		// moves both of its buttons at once.
		GameObject gcGroup = Make( "gameCenterButtons", w, 0f, -14f, 0f );
		game.gcFixPosGuiAnim = Slide( gcGroup, 0f, -10f, false, false );
		Button( "leaderboards", gcGroup.transform, -2f, 0f, 0f );
		Button( "achievements", gcGroup.transform, 2f, 0f, 0f );

		// The stats hang under the menu root, not the window, at y 9.
		GameObject stats = Make( "mainMenuStats", menu, 0f, 9f, 0f );
		// The counters start with these texts, so the screen shows them before any round.
		game.bestFloorCounter = Text( "bestFloorCounter", stats.transform, 0f, 1.5f, "Highscore: 0" );
		game.gamesPlayedCounter = Text( "gamesPlayedCounter", stats.transform, 0f, 0f, "Games played: 0" );
		game.lastGameCounter = Text( "lastGameCounter", stats.transform, 0f, -1.5f, "Floor reached: 0" );

		// 2: the stats, shown once a round was played; 3 and 4: share and more games.
		game.mainMenuElements = new GuiAnim[] {
			Slide( playVS, 0f, 30f, false, false ),
			Slide( challange, 0f, 30f, false, false ),
			Slide( stats, 0f, 30f, true, false ),
			Slide( share, -20f, 0f, false, false ),
			Slide( moreGames, 20f, 0f, false, false ),
			Slide( rateUs, 0f, -30f, false, false ),
			Slide( facebook, 0f, -30f, false, false ),
			Slide( twitter, 0f, -30f, false, false ),
			Slide( shopBirds, -30f, 0f, false, false ),
			Slide( shopCoins, -30f, 0f, false, false ),
			Slide( rateMe, 30f, 0f, false, false ),
			Slide( videoForCoin, 30f, 0f, false, false ),
			Slide( unlockAll, 0f, -30f, false, false ) };
		// 5: the bottom bar's background, off until the first round.
		game.mainMenuSpriteElements = new SpriteAnim[] {
			Fade( Sprite( "titleSprite", menu, 0f, 13f, 1f, 14f, 4f ).gameObject, false ),
			Fade( Sprite( "playBg", menu, 0f, 1.6f, 1f, 18f, 4f ).gameObject, false ),
			Fade( Sprite( "statsBg", menu, 0f, 9f, 1f, 14f, 5f ).gameObject, false ),
			Fade( Sprite( "shopsBg", menu, 0f, -4f, 1f, 18f, 3f ).gameObject, false ),
			Fade( Sprite( "socialBg", menu, 0f, -8f, 1f, 18f, 3f ).gameObject, false ),
			Fade( Sprite( "downBarBg", menu, 0f, -12f, 1f, 18f, 3f ).gameObject, false ) };

		MainMenuMiddleButtonController middle = Make( "mainMenuMiddleButtons", menu, 0f, 0f, 0f ).AddComponent<MainMenuMiddleButtonController>();
		// Three nested button sets of growing size, in the order the main menu lays them out left
		// to right.
		middle.shopsButtons = new GameObject[] { shopBirds, shopCoins };
		middle.shopsRateButtons = new GameObject[] { shopBirds, shopCoins, rateMe };
		middle.allButtons = new GameObject[] { shopBirds, shopCoins, rateMe, videoForCoin };
		game.mainMenuMiddleButtonController = middle;


		// A full-view quad 20 by 40 at z -2, nearer the camera than the menu, with a collider that
		// is not in the buttons dictionary.
		GameObject tutorial = Quad( "shopTutorial", menu, 0f, 0f, -2f, 20f, 40f );
		tutorial.AddComponent<ObserverCollider>();
		game.shopTutorialObject = tutorial;
		game.shopTutorialBgAnim = Fade( Sprite( "shopTutorialBg", tutorial.transform, 0f, 0f, -0.1f, 1f, 1f ).gameObject, true );
		// The tutorial text starts hidden; it slides 1 unit up between its two positions.
		game.shopTutorialTxt = Slide( Make( "shopTutorialTxt", tutorial.transform, 0f, 0f, -0.2f ), 0f, 1f, true, false );

		// Two icon ad places in the menu at x ±6, y -8, handed out through mainIconAds.
		mainIconAds = new Transform[] {
			Quad( "mainIconAdPlace0", menu, -6f, -8f, 0f, 3f, 3f ).transform,
			Quad( "mainIconAdPlace1", menu, 6f, -8f, 0f, 3f, 3f ).transform };
		return menu;
	}

	static Transform BuildBirdsShop( Transform r, GameScript game, out GameObject window )
	{
		Transform shop = Make( "birdsShop", r, 0f, 0f, 0f ).transform;
		GameObject panel = Make( "birdsShopPanel", shop, 0f, 2f, 0f );
		// The pages object is the window MenuNavManager receives and the content the scroller
		// moves.
		window = Make( "birdsShopPages", panel.transform, 0f, 0f, 0f );

		ShopButtonsAndCrosspromoManager manager = shop.gameObject.AddComponent<ShopButtonsAndCrosspromoManager>();
		int count = game.BirdsCount;
		// The last cpCount birds get cross-promotion slots. With 32 birds, indices 0 to 27 are
		// normal and 28 to 31 are cross-promotion. A BirdsCount below 4 makes the normalButtons
		// size negative, and creating the array throws.
		int cpCount = 4;
		manager.normalButtons = new Transform[count - cpCount];
		manager.cpButtons = new Transform[cpCount];
		manager.cpComingSoonMasks = new GameObject[cpCount];
		game.birdPricesInShop = new exSpriteFont[count];
		game.shopBirdButtonLocks = new GameObject[count];
		for ( int i = 0; i < count; i++ )
		{
			// Names are one-based (shop_bird1 upward) while the arrays are zero-based. Every
			// button is made at the window's origin.
			GameObject button = Button( "shop_bird" + ( i + 1 ), window.transform, 0f, 0f, 0f );
			game.birdPricesInShop[i] = Text( "birdPricesInShop" + i, button.transform, 0f, -0.4f, "" );
			game.shopBirdButtonLocks[i] = Sprite( "lock" + i, button.transform, 0f, 0f, -0.1f, 0.5f, 0.5f ).gameObject;
			if ( i < count - cpCount )
			{
				manager.normalButtons[i] = button.transform;
			}
			else
			{
				// i - count + cpCount maps the last four indices to 0 to 3. With count 32, i = 28
				// gives 28 - 32 + 4 = 0.
				manager.cpButtons[i - count + cpCount] = button.transform;
				manager.cpComingSoonMasks[i - count + cpCount] = Sprite( "cpComingSoon" + ( i - count + cpCount ), button.transform, 0f, 0f, -0.2f, 1f, 1f ).gameObject;
			}
		}
		game.shopButtonsAndCrosspromoManager = manager;

		// Eight columns of four, 4.8 apart; a page is one column, six pages show them all.
		Scroller scroller = shop.gameObject.AddComponent<Scroller>();
		scroller.content = window.transform;
		scroller.pageCount = 6;
		scroller.pageWidth = 4.8f;
		// The scroller starts disabled.
		scroller.enabled = false;
		game.birdShopScroller = scroller;

		GameObject bar = Make( "birdsShopBar", shop, 0f, -12f, 0f );
		Button( "shopBirdsBack", bar.transform, -7f, 0f, 0f );
		Button( "birdShopLeftArrow", bar.transform, -4.5f, 0f, 0f );
		// Six page points at x -2.5 to 2.5, one unit apart, between the arrows at ±4.5.
		for ( int i = 0; i < 6; i++ )
			Button( "birdShopPoint" + i, bar.transform, -2.5f + i, 0f, 0f );
		Button( "birdShopRightArrow", bar.transform, 4.5f, 0f, 0f );

		// The panel hides 40 units to the right and the bar 20 units down. Both are switched off
		// when hidden.
		game.birdsShopElements = new GuiAnim[] {
			Slide( panel, 40f, 0f, true, true ),
			Slide( bar, 0f, -20f, true, true ) };
		return shop;
	}

	static Transform BuildCoinsShop( Transform r, GameScript game, out GameObject window )
	{
		Transform shop = Make( "coinsShop", r, 0f, 0f, 0f ).transform;
		// Here the window is the whole slide: its seven buttons move with it.
		window = Make( "coinsShopWindow", shop, 0f, 0f, 0f );
		Transform w = window.transform;
		Button( "shop_coinPack1", w, -3f, 6f, 0f );
		Button( "shop_coinPack2", w, 3f, 6f, 0f );
		Button( "shop_coinPack3", w, -3f, 2f, 0f );
		Button( "shop_coinPack4", w, 3f, 2f, 0f );
		Button( "shop_coinVideoAd", w, 0f, -2f, 0f );
		Button( "unlockAll2", w, 0f, -6f, 0f );
		Button( "shopCoinsBack", w, -7f, -12f, 0f );
		// Hiding moves the window 40 units right and switches it off.
		game.coinsShopElements = new GuiAnim[] { Slide( window, 40f, 0f, true, true ) };
		game.coinsShopSpriteElements = new SpriteAnim[] {
			Fade( Sprite( "coinsShopBg", shop, 0f, 0f, 1f, 18f, 32f ).gameObject, true ) };
		return shop;
	}

	/// <summary>
	/// Settings stay active when hidden (moved off screen): GameScript finds the notification and
	/// sign-in labels by name at start.
	/// </summary>
	static Transform BuildSettings( Transform r, GameScript game, out GameObject window )
	{
		Transform settings = Make( "settings", r, 0f, 0f, 0f ).transform;
		window = Make( "settingsWindow", settings, 0f, 0f, 0f );
		Transform w = window.transform;

		GameObject snd = Button( "snd", w, -3f, 8f, 0f );
		game.soundOFF = Sprite( "soundOFF", snd.transform, 0f, 0f, -0.1f, 1f, 1f );
		GameObject music = Button( "music", w, 3f, 8f, 0f );
		Sprite( "musicOFF", music.transform, 0f, 0f, -0.1f, 1f, 1f );

		GameObject push = Button( "pushNotifications", w, 0f, 4f, 0f );
		// Both labels are created under their buttons with these exact names.
		Text( "PushNotificationButton", push.transform, 0f, 0f, "" );

		GameObject gameCenter = Button( "gameCenter", w, 0f, 0f, 0f );
		// Both sign-in labels start with the same text.
		Text( "GameCenterButton", gameCenter.transform, 0f, 0f, "Sign In" );
		Text( "GameCenterStatus", gameCenter.transform, 0f, -0.4f, "Sign In" );

		GameObject saveGame = Button( "saveGame", w, 0f, -4f, 0f );
		// Beside the load-game button, not under it: that button is hidden while signed out, and
		// CloudButtonController.Instance only finds an active object (a canceled sign-in shows failed).
		GameObject cloud = Make( "cloudStatus", w, 0.4f, -4f, -0.1f );
		// Each status sprite gets its own colour field, and the syncing sprite is the one that
		// rotates.
		CloudButtonController cloudButton = cloud.AddComponent<CloudButtonController>();
		cloudButton.greenColor = new Color( 0.3f, 0.85f, 0.3f, 1f );
		cloudButton.redColor = new Color( 0.9f, 0.25f, 0.2f, 1f );
		cloudButton.orangeColor = new Color( 1f, 0.6f, 0.1f, 1f );
		cloudButton.greenObj = Sprite( "cloudOk", cloud.transform, 0f, 0f, 0f, 0.3f, 0.3f ).gameObject;
		cloudButton.redObj = Sprite( "cloudFailed", cloud.transform, 0f, 0f, 0f, 0.3f, 0.3f ).gameObject;
		cloudButton.orangeObj = Sprite( "cloudSyncing", cloud.transform, 0f, 0f, 0f, 0.3f, 0.3f ).gameObject;
		cloudButton.bgNotif = Sprite( "cloudBg", cloud.transform, 0f, 0f, 0.05f, 0.4f, 0.4f );
		cloudButton.syncingRotateTrans = cloudButton.orangeObj.transform;
		cloudButton.rotSpeed = -20f;

		GameObject restore = Button( "restoreIAP", w, 0f, -8f, 0f );
		GameObject back = Button( "settingsBack", w, -7f, -12f, 0f );

		// 4: the load-game button, shown only while signed in.
		game.settingsElements = new GuiAnim[] {
			Slide( snd, -30f, 0f, true, false ),
			Slide( music, -30f, 0f, true, false ),
			Slide( push, -30f, 0f, true, false ),
			Slide( gameCenter, -30f, 0f, true, false ),
			Slide( saveGame, -30f, 0f, true, false ),
			Slide( restore, -30f, 0f, true, false ),
			Slide( back, -30f, 0f, true, false ) };
		// Five background fades, all hidden at start; the four small ones sit behind the rows they
		// frame, at z 0.5.
		game.settingsSpriteElements = new SpriteAnim[] {
			Fade( Sprite( "settingsBg", settings, 0f, 0f, 1f, 18f, 32f ).gameObject, true ),
			Fade( Sprite( "soundBg", settings, -3f, 8f, 0.5f, 4f, 3f ).gameObject, true ),
			Fade( Sprite( "notificationsBg", settings, 0f, 4f, 0.5f, 4f, 3f ).gameObject, true ),
			Fade( Sprite( "gameCenterBg", settings, 0f, 0f, 0.5f, 4f, 3f ).gameObject, true ),
			Fade( Sprite( "saveGameBg", settings, 0f, -4f, 0.5f, 4f, 3f ).gameObject, true ) };
		return settings;
	}
}
