/*
 * Builds the whole of scene 0 in code. Build hangs every object under one root, fills the
 * inspector fields of GameScript and the other components, then activates the root; the menu and
 * popup builders in the other part of this class add to the same root and fields. Make, Quad,
 * Sprite, Text and Button are the object factories. Button also records each button's collider and
 * highlight sprite by name in two dictionaries, which SetButtons reads when it fills
 * ButtonManager. For that reason every builder has to run before SetButtons, and each Build call
 * starts with empty dictionaries.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Scene 0, as the engine would load it: every GameObject the game's scripts read, made under one
/// inactive root with its components and the inspector values the scripts read, then the root is
/// activated. Art is blank: sprites, texts and renderers carry no image.
/// Layout: the camera (with GameScript) starts at y 0; the menus stand in the world around y 0, so
/// the camera leaves them behind as the bird climbs; popups, counters and planes are children of
/// the camera. Walls are at x -10.3 and 10.3 (BirdAnim bounds), floors 48 units apart.
/// </summary>
public static partial class Scene
{
	/// <summary>
	/// SpikeColumn places spike i at floorHeight * i - floorHeight / 2, so with 48 the five sprites
	/// of a column sit at y -24, 24, 72, 120 and 168.
	/// </summary>
	const float floorHeight = 48f;
	/// <summary>
	/// Together with floorHeight, this sets how far up the spike sprites reach: the top one is at
	/// 48 * 4 - 24 = 168.
	/// </summary>
	const int spikesPerColumn = 5;

	/// <summary>
	/// The ObserverCollider of every object made by Button, keyed by the object's name. A second
	/// Button with the same name replaces the entry. Build uses it to reach buttons created inside
	/// the menu builders, and SetButtons uses it to fill ButtonManager.buttons.
	/// </summary>
	static Dictionary<string, ObserverCollider> buttons;
	/// <summary>
	/// The highlight sprite of every Button, under the same key as its collider in buttons.
	/// SetButtons copies it into ButtonManager.buttonHighlights.
	/// </summary>
	static Dictionary<string, exSprite> highlights;

	public static GameObject Build()
	{
		// New dictionaries on every call, so a second Build never hands ButtonManager colliders
		// from objects of an earlier scene.
		buttons = new Dictionary<string, ObserverCollider>();
		highlights = new Dictionary<string, exSprite>();

		GameObject root = new GameObject( "scene" );
		// In Unity, a component on an inactive hierarchy does not get Awake until the hierarchy is
		// activated. Building under this inactive root therefore lets every field be set before
		// any script reads it, and the SetActive(true) at the end wakes them all.
		root.SetActive( false );
		Transform r = root.transform;

		// Services. The plug-in manager wakes first: PluginsBinding starts it in its own Awake.
		Make( "PluginManager", r, 0f, 0f, 0f ).AddComponent<PluginManager>();
		Make( "PushNotificationsAndroid", r, 0f, 0f, 0f ).AddComponent<PushNotificationsAndroid>();
		Make( "EventManager", r, 0f, 0f, 0f ).AddComponent<EventManager>();
		Make( "AchievementsManager", r, 0f, 0f, 0f ).AddComponent<AchievementsManager>();
		Make( "SavedGamesScript", r, 0f, 0f, 0f ).AddComponent<SavedGamesScript>();
		SoundManager soundManager = Make( "SoundManager", r, 0f, 0f, 0f ).AddComponent<SoundManager>();
		// The sound table is filled while the root is still inactive, so SoundManager has it
		// before it wakes.
		SetSounds( soundManager );

		// The main camera, with the game's main script on it.
		GameObject cameraObj = Make( "mainCamera", r, 0f, 0f, -10f );
		Camera camera = cameraObj.AddComponent<Camera>();
		// An orthographic size is half the view height, so the camera sees 32 units from y -16 to
		// 16. The 50-unit walls and the 40-unit planes below are taller than that view.
		camera.orthographicSize = 16f;
		GameScript game = cameraObj.AddComponent<GameScript>();
		Transform cam = cameraObj.transform;

		game.moveVector = new Vector2( 10f, 0f );
		game.jumpForce = 16f;
		game.gravityForce = 32f;
		game.cameraSpeed = 4f;
		// Thirty-two entries; the final four are 0.
		game.birdsPrices = new int[] { 0, 20, 500, 200, 100, 2000, 300, 5000, 1000, 75, 400, 10000,
			150, 250, 600, 750, 800, 1200, 1500, 2500, 3000, 3500, 4000, 6000, 7000, 8000, 9000, 15000,
			0, 0, 0, 0 };
		game.caldelinGameColors = new Color[] { new Color( 0.35f, 0.7f, 0.95f, 1f ), new Color( 0.95f, 0.55f, 0.3f, 1f ),
			new Color( 0.5f, 0.85f, 0.4f, 1f ), new Color( 0.8f, 0.45f, 0.85f, 1f ) };

		// Read once, after birdsPrices is set. This one value sizes the birds, ghost birds and
		// screenshot birds arrays, so one index picks the same bird in all three.
		int birdsCount = game.BirdsCount;

		// The world: walls, the two spike columns, the birds, the ghost and the dead bird.
		Renderer leftWall = Quad( "leftWall", cam, -11.5f, 0f, 10f, 1f, 50f ).GetComponent<Renderer>();
		Quad( "rightWall", cam, 11.5f, 0f, 10f, 1f, 50f );
		// Only the left wall's material is handed to GameScript; the right wall keeps its own
		// renderer.
		game.sharedWallMaterial = leftWall.material;

		// The spike columns stand at x ±10.8: outside the bird's ±10.3 bounds and inside the
		// walls, whose centres are at ±11.5.
		game.spikesInitialisatorL = SpikeColumn( "spikesLeft", r, -10.8f, false );
		game.spikesInitialisatorR = SpikeColumn( "spikesRight", r, 10.8f, true );

		Transform birdsParent = Make( "birds", r, 0f, 0f, 0f ).transform;
		game.birds = new GameObject[birdsCount];
		for ( int i = 0; i < birdsCount; i++ )
			game.birds[i] = Bird( game.GetBirdName( i ), birdsParent, i );

		GameObject ghostObj = Make( "ghostPlayer", r, 0f, 0f, 0f );
		SyvoVex.Ghost ghost = ghostObj.AddComponent<SyvoVex.Ghost>();
		// The ghost body starts at y -10, the same height as each bird and as BirdAnim.downBound.
		Transform ghostBody = Make( "ghostBody", ghostObj.transform, 0f, -10f, -0.5f ).transform;
		ghost.bodyTrans = ghostBody;
		game.ghostPlayer = ghost;
		game.ghostPlayerBirds = new GameObject[birdsCount];
		for ( int i = 0; i < birdsCount; i++ )
		{
			GameObject ghostBird = Sprite( game.GetBirdName( i ) + "Ghost", ghostBody, 0f, 0f, 0f, 2f, 2f ).gameObject;
			// Its first child is the twin shown where the ghost stopped.
			Sprite( game.GetBirdName( i ) + "GhostX", ghostBird.transform, 0f, 0f, 0f, 1f, 1f );
			game.ghostPlayerBirds[i] = ghostBird;
		}

		// The death animation waits at y -10 as well, one unit nearer the camera than the scene
		// root.
		GameObject deadAnim = Sprite( "deadAnim", r, 0f, -10f, -1f, 3f, 3f ).gameObject;
		deadAnim.AddComponent<exSpriteAnimation>();
		game.deadAnimTrans = deadAnim.transform;

		// The screenshot camera and what it shows, off to the side and switched off.
		GameObject shotObj = Make( "screenshotCamera", r, 1000f, 0f, -10f );
		// This object is switched off before its camera, text and bird sprites are added, so they
		// all stay inactive. Its x of 1000 keeps it far from the main camera's view.
		shotObj.SetActive( false );
		Camera shotCamera = shotObj.AddComponent<Camera>();
		shotCamera.orthographicSize = 8f;
		game.screenshotCamera = shotCamera;
		game.screenshotTxt = Text( "screenshotTxt", shotObj.transform, 0f, 4f, "" );
		game.shareScreenshotBirds = new GameObject[birdsCount];
		for ( int i = 0; i < birdsCount; i++ )
			game.shareScreenshotBirds[i] = Sprite( game.GetBirdName( i ) + "Screenshot", shotObj.transform, 0f, -2f, 10f, 4f, 4f ).gameObject;

		// Things that follow the camera.
		GameObject counter = Make( "counter", cam, 0f, 14f, 10f );
		// The counter is shown from the start; hiding it moves it 6 units up, from local y 14 to
		// 20, which is above the top of the view at 16.
		game.counterGuiAnim = Slide( counter, 0f, 6f, false, false );
		game.pointsCounter = Text( "pointsCounter", counter.transform, 0f, 0f, "" );

		// At y 14.5 the pause button sits in the top tenth of the 32-unit view, which starts at 16
		// - 3.2 = 12.8.
		GameObject pause = Button( "pause", cam, 7.5f, 14.5f, 10f );
		game.pauseButton = Slide( pause, 0f, 6f, true, false );
		game.pauseButtonSpriteAnim = Fade( Sprite( "pauseButtonSprite", pause.transform, 0f, 0f, -0.1f, 1f, 1f ).gameObject, true );

		GameObject whitePlane = Sprite( "whitePlane", cam, 0f, 0f, 9f, 20f, 40f ).gameObject;
		game.whitePlaneAnim = Fade( whitePlane, false );
		// This collider is not made by Button, so it is absent from the buttons dictionary and
		// from ButtonManager's arrays. GameScript holds it directly.
		game.whitePlaneCollider = whitePlane.AddComponent<ObserverCollider>();

		// Local z 8 puts the black plane at world z -2, nearer the camera than the white plane at
		// local 9 (world -1).
		GameObject blackPlane = Quad( "blackPlane", cam, 0f, 0f, 8f, 20f, 40f );
		BlackPlane blackPlaneScript = blackPlane.AddComponent<BlackPlane>();

		game.countdownBeforeResumeGameBg = Fade( Sprite( "countdownBeforeResumeGameBg", cam, 0f, 0f, 9.5f, 20f, 40f ).gameObject, true );
		// The countdown text is made at local z 9. The default Text depth of -0.1 would put it
		// behind the camera's near objects.
		game.countdownBeforeResumeGame = Text( "countdownBeforeResumeGame", cam, 0f, 2f, 9f, "" );

		GameObject mpNotification = Make( "multiplayerStartGameNotification", cam, 0f, 10f, 9f );
		// The text starts empty, so nothing is drawn until the game sets it.
		mpNotification.AddComponent<exSpriteFont>().text = "";
		game.multiplayerStartGameNotification = Slide( mpNotification, 0f, 10f, true, false );

		// Local y 20 is above the top of the view at 16, so the indicator starts out of sight.
		GameObject ghostIndicator = Sprite( "ghostindicator", cam, 0f, 20f, 10f, 2f, 2f ).gameObject;
		Text( "ghostindicatorLabel", ghostIndicator.transform, 0f, -1.5f, "" );
		game.ghostindicator = ghostIndicator.transform;

		GameObject videoPopup = Sprite( "videoPopup", cam, 0f, 5f, 9f, 12f, 4f ).gameObject;
		game.videoPopupAnim = Slide( videoPopup, 0f, 20f, true, true );
		game.videoPopupTxt = Text( "videoPopupTxt", videoPopup.transform, 0f, 0f, "" );

		// Two icon ad places below the play area, at local y -11. They are handed to
		// PluginsBinding.
		Transform[] iconAds = new Transform[] {
			Quad( "iconAdPlace0", cam, -5f, -11f, 10f, 3f, 3f ).transform,
			Quad( "iconAdPlace1", cam, 5f, -11f, 10f, 3f, 3f ).transform };

		// The popups.
		GameOverPopup gameOverPopup = BuildGameOverPopup( cam, game );
		game.gameOverPopup = gameOverPopup;
		PausePopup pausePopup = BuildPausePopup( cam, game );
		game.pausePopup = pausePopup;

		GameObject reminderObj = Make( "multiplayerReminderPopup", cam, 0f, 0f, 10f );
		MultiplayerReminderPopup reminder = reminderObj.AddComponent<MultiplayerReminderPopup>();
		reminder.bgAnimObj = Sprite( "multiplayerReminderBg", reminderObj.transform, 0f, 0f, 9.5f, 20f, 40f ).gameObject;
		reminder.bgAnim = Fade( reminder.bgAnimObj, true );
		GameObject reminderPanel = Sprite( "multiplayerReminderPanel", reminderObj.transform, 0f, 0f, 9f, 14f, 10f ).gameObject;
		// Hiding the panel moves it 40 units down, below a 32-unit view. disableObjectOnHide is
		// set, so the panel is also switched off when hidden.
		reminder.popupAnim = Slide( reminderPanel, 0f, -40f, true, true );
		Button( "multiplayerReminderPopupPlay", reminderPanel.transform, 0f, -1f, -0.1f );
		// This dictionary lookup returns the collider of the button made just above; its transform
		// is that button's transform.
		GameObject mpBirb2 = Sprite( "mpBirb2", buttons["multiplayerReminderPopupPlay"].transform, 0.4f, 0.4f, -0.1f, 0.3f, 0.3f ).gameObject;
		game.mpBirbTxt2 = Text( "mpBirbTxt2", mpBirb2.transform, 0f, 0f, "" );
		Button( "multiplayerReminderPopupExit", reminderPanel.transform, 5f, 4f, -0.1f );
		game.multiplayerReminderPopup = reminder;

		GameObject noConnectionObj = Make( "multiplayerNoConnectionPopup", cam, 0f, 0f, 10f );
		MultiplayerNoConnectionPopup noConnection = noConnectionObj.AddComponent<MultiplayerNoConnectionPopup>();
		noConnection.bgAnimObj = Sprite( "multiplayerNoConnectionBg", noConnectionObj.transform, 0f, 0f, 9.5f, 20f, 40f ).gameObject;
		noConnection.bgAnim = Fade( noConnection.bgAnimObj, true );
		GameObject noConnectionPanel = Sprite( "multiplayerNoConnectionPanel", noConnectionObj.transform, 0f, 0f, 9f, 14f, 10f ).gameObject;
		noConnection.popupAnim = Slide( noConnectionPanel, 0f, -40f, true, true );
		Button( "multiplayerNoConnectionOk", noConnectionPanel.transform, 0f, -2f, -0.1f );
		game.multiplayerNoConnectionPopup = noConnection;

		// The menus, in the world at the camera's start.
		GameObject mainMenuWindow;
		Transform[] mainIconAds;
		Transform mainMenu = BuildMainMenu( r, game, out mainMenuWindow, out mainIconAds );
		GameObject birdsShopWindow;
		Transform birdsShop = BuildBirdsShop( r, game, out birdsShopWindow );
		GameObject coinsShopWindow;
		Transform coinsShop = BuildCoinsShop( r, game, out coinsShopWindow );
		GameObject settingsWindow;
		Transform settings = BuildSettings( r, game, out settingsWindow );
		// The gcButtons assignment below reads gcFixPosGuiAnim, set in BuildMainMenu, and the
		// "gameCenter" button, made in BuildSettings. It must therefore stay after all four
		// builders.
		game.parentsToZeroPos = new Transform[] { mainMenu, birdsShop, coinsShop, settings };
		// Without the game service, its buttons go: leaderboards and achievements, and sign-in.
		game.gcButtons = new GameObject[] { game.gcFixPosGuiAnim.gameObject, buttons["gameCenter"].gameObject };
		game.menuButtonsParents = new Transform[] { mainMenu };

		// The binding to the plug-ins, and the controller navigation.
		PluginsBinding binding = Make( "PluginsBinding", r, 0f, 0f, 0f ).AddComponent<PluginsBinding>();
		binding.blackPlane = blackPlaneScript;
		binding.iconAdsCamera = camera;
		binding.iconAds = iconAds;
		binding.mainIconAds = mainIconAds;

		GameObject navObj = Make( "NavigationController", r, 0f, 0f, 0f );
		navObj.AddComponent<NavigationController>().enableNavigationController = true;
		MenuNavManager nav = navObj.AddComponent<MenuNavManager>();
		// Seven slots, each filled by using a WindowType value as the index. For the reminder, the
		// slot holds the panel rather than the popup root. The no-connection popup has no slot.
		nav.windows = new GameObject[7];
		nav.windows[( int )NavigationController.WindowType.gameoverPopup] = gameOverPopup.gameObject;
		nav.windows[( int )NavigationController.WindowType.pausePopup] = pausePopup.gameObject;
		nav.windows[( int )NavigationController.WindowType.multiplayerReminderPopup] = reminderPanel;
		nav.windows[( int )NavigationController.WindowType.mainMenu] = mainMenuWindow;
		nav.windows[( int )NavigationController.WindowType.coinsShop] = coinsShopWindow;
		nav.windows[( int )NavigationController.WindowType.birdsShop] = birdsShopWindow;
		nav.windows[( int )NavigationController.WindowType.settings] = settingsWindow;

		GameObject highlightObj = Make( "HighlightController", r, 0f, 0f, 0f );
		HighlightController highlight = highlightObj.AddComponent<HighlightController>();
		highlight.highlight = Sprite( "highlight", highlightObj.transform, 0f, 0f, -1f, 1f, 1f ).gameObject;
		// The highlight sprite starts switched off.
		highlight.highlight.SetActive( false );

		BuildBubbles( r );

		// ButtonManager is made after every builder has run, so SetButtons finds every button name
		// in the dictionaries.
		ButtonManager buttonManager = Make( "ButtonManager", r, 0f, 0f, 0f ).AddComponent<ButtonManager>();
		SetButtons( buttonManager );
		buttonManager.highlightController = highlight;

		// This wakes every object built above.
		root.SetActive( true );
		return root;
	}

	static SpikesInitialisator SpikeColumn( string name, Transform r, float x, bool rightSide )
	{
		GameObject column = Make( name, r, x, 0f, 0f );
		SpikesInitialisator spikes = column.AddComponent<SpikesInitialisator>();
		// rightSide is true only for the column at x 10.8.
		spikes.rightSide = rightSide;
		// Floor n is at 48n - 24: the bird starts between floors 0 and 1.
		for ( int i = 0; i < spikesPerColumn; i++ )
			Sprite( "spike" + i, column.transform, 0f, floorHeight * i - floorHeight * 0.5f, 0f, 1.5f, 16f );
		return spikes;
	}

	static GameObject Bird( string name, Transform parent, int index )
	{
		// All birds are made at the same local position, (0, -10, -1), under one parent.
		GameObject bird = Sprite( name, parent, 0f, -10f, -1f, 1f, 1f ).gameObject;
		bird.AddComponent<Rigidbody2D>();
		BirdAnim anim = bird.AddComponent<BirdAnim>();
		anim.jumpAngle = 15f;
		anim.jumpTime = 0.2f;
		// The bounds ±10.3 keep the bird 0.5 units inside the spike columns at ±10.8.
		anim.maxBounds = 10.3f;
		anim.minBounds = -10.3f;
		anim.rightDirection = true;
		anim.downBound = -10f;
		anim.beak = Make( "beak", bird.transform, 0.5f, 0f, 0.1f ).transform;
		anim.beakRange = 0.3f;
		anim.wing0 = Sprite( "wing0", bird.transform, -0.2f, 0f, -0.1f, 0.6f, 0.4f );
		anim.wing1 = Sprite( "wing1", bird.transform, -0.2f, 0.2f, -0.1f, 0.6f, 0.4f );
		// Casting index % 2 alternates the birds between BubbleType values 0 and 1.
		anim.bubbleType = ( BubbleManager.BubbleType )( index % 2 );
		// The colours cycle every eight birds: bird 9 gets birdColors[9 % 8] = birdColors[1],
		// white.
		anim.bubbleColor = birdColors[index % birdColors.Length];
		// Bird 0 has the default jump sound, bird i the sound "bird" + (i + 1).
		anim.birdSoundIndex = index + 1;
		// Each bird carries its own Ghost component as well, besides the separate ghost player
		// built in Build.
		bird.AddComponent<SyvoVex.Ghost>();
		return bird;
	}

	/// <summary>
	/// Eight bubble colours, indexed by bird index modulo 8.
	/// </summary>
	static readonly Color[] birdColors = new Color[] {
		new Color( 0.2f, 0.8f, 0.3f, 1f ), new Color( 1f, 1f, 1f, 1f ), new Color( 0.2f, 0.5f, 0.9f, 1f ),
		new Color( 1f, 0.5f, 0.7f, 1f ), new Color( 1f, 0.6f, 0.1f, 1f ), new Color( 0.9f, 0.9f, 0.2f, 1f ),
		new Color( 0.3f, 0.3f, 0.35f, 1f ), new Color( 0.6f, 0.3f, 0.8f, 1f ) };

	static void BuildBubbles( Transform r )
	{
		GameObject managerObj = Make( "BubbleManager", r, 0f, 0f, 0f );
		BubbleManager manager = managerObj.AddComponent<BubbleManager>();
		// Six regular bubbles, plus one separate bubble for the ghost.
		manager.bubbles = new Bubble[6];
		for ( int i = 0; i < manager.bubbles.Length; i++ )
			manager.bubbles[i] = MakeBubble( "bubble" + i, managerObj.transform );
		manager.ghostBubble = MakeBubble( "ghostBubble", managerObj.transform );
	}

	static Bubble MakeBubble( string name, Transform parent )
	{
		GameObject obj = Make( name, parent, 0f, 0f, -0.5f );
		// The bubble is switched off before its component and sprites are added, so it starts
		// hidden even after the root wakes.
		obj.SetActive( false );
		Bubble bubble = obj.AddComponent<Bubble>();
		// Enum.GetNames returns the names in the order of their values, so typeSprites[i] is the
		// sprite named after the i-th BubbleType value.
		string[] types = Enum.GetNames( typeof( BubbleManager.BubbleType ) );
		bubble.typeSprites = new exSprite[types.Length];
		for ( int i = 0; i < types.Length; i++ )
			bubble.typeSprites[i] = Sprite( types[i], obj.transform, 0f, 0f, 0f, 0.5f, 0.5f );
		// Every bubble gets the same 0.6 lifeTime and a riseSpeed of 2.
		bubble.lifeTime = 0.6f;
		bubble.riseSpeed = 2f;
		return bubble;
	}

	/// <summary>
	/// One sound per SoundManager.Sound value, in that order, named after it (a Resources path under
	/// sfxPath); the two musics likewise.
	/// </summary>
	static void SetSounds( SoundManager soundManager )
	{
		soundManager.sfxPath = "Audio/Sfx/";
		soundManager.musicPath = "Audio/Music/";
		soundManager.sfxBufforClipCount = 10;
		// As with the bubbles, GetNames orders the names by value, so sounds[i] belongs to the
		// i-th Sound value and its fileName is that value's name.
		string[] sounds = Enum.GetNames( typeof( SoundManager.Sound ) );
		soundManager.sounds = new SoundManager.SoundParameter[sounds.Length];
		for ( int i = 0; i < sounds.Length; i++ )
		{
			soundManager.sounds[i] = new SoundManager.SoundParameter();
			soundManager.sounds[i].fileName = sounds[i];
		}
		string[] musics = Enum.GetNames( typeof( SoundManager.Music ) );
		soundManager.musics = new SoundManager.SoundParameter[musics.Length];
		for ( int i = 0; i < musics.Length; i++ )
		{
			soundManager.musics[i] = new SoundManager.SoundParameter();
			soundManager.musics[i].fileName = musics[i];
			// Every music loops at volume 0.6. The sounds keep SoundParameter's own defaults.
			soundManager.musics[i].loop = true;
			soundManager.musics[i].volume = 0.6f;
		}
	}

	/// <summary>
	/// ButtonManager's arrays in the order of its Button enum. The last slot (none) is for a touch on
	/// a collider that is no button.
	/// </summary>
	static void SetButtons( ButtonManager buttonManager )
	{
		// Button is a non-public nested enum, so reflection is needed to reach it. If no such type
		// is found, GetNestedType returns null and Enum.GetNames throws ArgumentNullException.
		Type buttonEnum = typeof( ButtonManager ).GetNestedType( "Button", BindingFlags.NonPublic );
		string[] names = Enum.GetNames( buttonEnum );
		// Only these buttons are enabled during a round. Every other named button gets the
		// mainMenu state.
		string[] inGame = { "pause", "pauseResume", "pauseBackToMenu", "sndPause", "musicPause",
			"saveMe", "saveMeForDiamonts", "gameOverOk", "gameOverPopupExit" };

		// With n enum names, buttons gets n - 1 slots, because the last name has no collider. The
		// two other arrays get n slots, so buttonHighlights[n - 1] stays null.
		buttonManager.buttons = new ObserverCollider[names.Length - 1];
		buttonManager.buttonHighlights = new exSprite[names.Length];
		buttonManager.enabledInState = new ButtonManager.GameState[names.Length];
		for ( int i = 0; i < names.Length - 1; i++ )
		{
			// A name from the enum that Button never created makes this indexer throw
			// KeyNotFoundException.
			buttonManager.buttons[i] = buttons[names[i]];
			buttonManager.buttonHighlights[i] = highlights[names[i]];
			buttonManager.enabledInState[i] = Array.IndexOf( inGame, names[i] ) >= 0 ? ButtonManager.GameState.game : ButtonManager.GameState.mainMenu;
		}
		// The last slot is the one for a touch on a collider that is no button, and it is enabled
		// in every state.
		buttonManager.enabledInState[names.Length - 1] = ButtonManager.GameState.all;
	}

	static GameObject Make( string name, Transform parent, float x, float y, float z )
	{
		GameObject go = new GameObject( name );
		go.transform.parent = parent;
		// The position is local, so it is relative to the parent. For example, (0, 14, 10) under
		// the camera at (0, 0, -10) gives world (0, 14, 0).
		go.transform.localPosition = new Vector3( x, y, z );
		return go;
	}

	static GameObject Quad( string name, Transform parent, float x, float y, float z, float width, float height )
	{
		GameObject go = Make( name, parent, x, y, z );
		// The scale gives the size, and children inherit it. That is why sprites under a button
		// use sizes such as 0.3 to mean a fraction of the button.
		go.transform.localScale = new Vector3( width, height, 1f );
		go.AddComponent<Renderer>();
		return go;
	}

	static exSprite Sprite( string name, Transform parent, float x, float y, float z, float width, float height )
	{
		return Quad( name, parent, x, y, z, width, height ).AddComponent<exSprite>();
	}

	static exSpriteFont Text( string name, Transform parent, float x, float y, string text )
	{
		// The default depth of -0.1 puts the text just nearer the camera than its parent.
		return Text( name, parent, x, y, -0.1f, text );
	}

	static exSpriteFont Text( string name, Transform parent, float x, float y, float z, string text )
	{
		exSpriteFont font = Make( name, parent, x, y, z ).AddComponent<exSpriteFont>();
		font.text = text;
		return font;
	}

	/// <summary>
	/// A button: a quad with a sprite, a collider and a highlight sprite, named after its
	/// ButtonManager.Button value.
	/// </summary>
	static GameObject Button( string name, Transform parent, float x, float y, float z )
	{
		// A 3 by 2 quad. Its highlight at local scale 1.1 is 3.3 by 2.2 in world units and sits
		// 0.05 nearer the camera.
		GameObject go = Quad( name, parent, x, y, z, 3f, 2f );
		go.AddComponent<exSprite>();
		// The entry is keyed by the object's name, which is the name SetButtons looks up.
		buttons[name] = go.AddComponent<ObserverCollider>();
		highlights[name] = Sprite( name + "Highlight", go.transform, 0f, 0f, -0.05f, 1.1f, 1.1f );
		return go;
	}

	/// <summary>
	/// A slide between the position it has when it wakes and that position plus (dx, dy).
	/// </summary>
	static GuiAnim Slide( GameObject go, float dx, float dy, bool hideAtAwake, bool disableObjectOnHide )
	{
		GuiAnim anim = go.AddComponent<GuiAnim>();
		anim.speed = 2f;
		anim.useLocalPos = true;
		anim.delta = true;
		anim.hideOrDeltaPos = new Vector3( dx, dy, 0f );
		anim.hideAtAwake = hideAtAwake;
		anim.disableObjectOnHide = disableObjectOnHide;
		// show depends on whether the object is active at this moment. The facebook button, for
		// example, is switched off before its Slide is made, so it starts with show false even
		// though hideAtAwake is false.
		anim.show = !hideAtAwake && go.activeSelf;
		return anim;
	}

	static SpriteAnim Fade( GameObject go, bool hideAtAwake )
	{
		SpriteAnim anim = go.AddComponent<SpriteAnim>();
		anim.bypassDebug = true;
		anim.speed = 2f;
		anim.hideAtAwake = hideAtAwake;
		// Unlike Slide, show here ignores whether the object is active.
		anim.show = !hideAtAwake;
		return anim;
	}
}
