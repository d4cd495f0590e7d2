/*
 * Routes touches on a fixed set of UI colliders to menu, shop, pause, game-over and platform
 * actions. Start subscribes ButtonDown and ButtonUp to each collider's touch events. A collider's
 * position in the buttons array is its Button value, and that same value indexes buttonHighlights
 * and enabledInState, so the three arrays and the enum must stay in the same order. ButtonDown
 * runs a chain of gates, lights the highlight and sets buttonDown; ButtonUp acts only if that flag
 * is still set, turns the highlight off, runs the same gates again and then dispatches on the
 * button. The static disableButtons flag briefly blocks all input after screen changes, and
 * scrolling the bird shop cancels a pending press.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Scene component that owns every button collider; most actions are handed to GameScript,
/// PluginsBinding, NavigationController and other singletons reached through their Instance
/// properties.
/// </summary>
public class ButtonManager : MonoBehaviour
{
      /// <summary>
      /// Cached reference, filled on the first read of Instance that finds an object.
      /// </summary>
      private static ButtonManager instance;
      /// <summary>
      /// Lazy singleton accessor: the first read searches the scene and later reads return the
      /// cached object. If no ButtonManager exists, an error is logged and null is returned, and
      /// the search runs again on the next read.
      /// </summary>
      public static ButtonManager Instance
      {
            get
            {
                  if ( instance == null )
                  {
                        instance = FindObjectOfType<ButtonManager>();
                        if ( instance == null )
                              Debug.LogError( "instance==null" );
                  }
                  return instance;
            }
      }

      /// <summary>
      /// Button colliders in Button enum order: element i is reported as (Button)i by GetButton, so
      /// inserting or removing an element shifts every later button. Null entries are allowed and
      /// keep their slot, which preserves the mapping for the rest.
      /// </summary>
      public ObserverCollider[] buttons;
      /// <summary>
      /// Optional highlight sprite per button, indexed by the same Button value; a null slot simply
      /// shows no highlight.
      /// </summary>
      public exSprite[] buttonHighlights;
      /// <summary>
      /// Game state in which each button, indexed by Button value, accepts input; GameState.all
      /// makes it available in every state.
      /// </summary>
      public GameState[] enabledInState;

      /// <summary>
      /// Receives the bounds passed to UpdateHighlight.
      /// </summary>
      public HighlightController highlightController;

      /// <summary>
      /// Global input lock shared by every instance. DisableButtons sets it for 0.8 seconds, and it
      /// is checked in the first gate of both ButtonDown and ButtonUp.
      /// </summary>
      public static bool disableButtons = false;

      /// <summary>
      /// True while ControllerTouchCoroutine runs, so a second simulated press is dropped instead
      /// of overlapping the first.
      /// </summary>
      private bool blockControllerTouch = false;
      /// <summary>
      /// Set by an accepted ButtonDown and consumed by the next ButtonUp; a release without a
      /// matching accepted press does nothing.
      /// </summary>
      private bool buttonDown = false;

      /// <summary>
      /// Subscribes to every non-null collider, hides all highlights and listens for bird shop
      /// scrolling. GameScript.Instance and its birdShopScroller must already exist when Start
      /// runs.
      /// </summary>
      void Start()
      {
            foreach ( ObserverCollider oc in buttons )
            {
                  // Null slots are skipped but still count as indices, so later colliders keep
                  // their Button values.
                  if ( oc != null )
                  {
                        oc.TouchDown += ButtonDown;
                        oc.TouchUp += ButtonUp;
                  }
            }
            // All highlights start hidden; ButtonDown turns on only the pressed one.
            for ( int i = 0; i < buttonHighlights.Length; i++ )
            {
                  if ( buttonHighlights[i] )
                        buttonHighlights[i].enabled = false;
            }

            // Any scroller movement cancels the pending press, so a swipe that starts on a bird
            // button does not fire that button's release action.
            GameScript.Instance.birdShopScroller.OnScrollerMoved += ButtonCancel;
      }

      /// <summary>
      /// Simulates a full press and release of the collider named in the given touch. Calls that
      /// arrive while a simulated press is still running are ignored.
      /// </summary>
      public void JulesButtonPressed( ObserverTouch touch )
      {
            if ( blockControllerTouch )
                  return;

            // Set before the coroutine starts and cleared only at its end, so the lock covers the
            // whole 0.2 second press.
            blockControllerTouch = true;
            StartCoroutine( ControllerTouchCoroutine( touch ) );
      }

      IEnumerator ControllerTouchCoroutine( ObserverTouch touch )
      {
            // Goes through the same gates as a real touch; if the press is rejected, buttonDown
            // stays false and the later ButtonUp does nothing.
            ButtonDown( touch );
            // Keeps the highlight on for 0.2 seconds between the down and up calls.
            yield return GalmeLorLibrary.WaitForRealSeconds( this, 0.2f );
            ButtonUp( touch );
            // Cleared only after the release, so a call during the wait is dropped rather than
            // queued.
            blockControllerTouch = false;
      }

      /// <summary>
      /// Aborts any pending press. It clears buttonDown so the next ButtonUp returns early, and it
      /// hides every visible highlight because the pressed button is not stored.
      /// </summary>
      void ButtonCancel()
      {
            buttonDown = false;
            for ( int i = 0; i < buttonHighlights.Length; i++ )
            {
                  if ( buttonHighlights[i] && buttonHighlights[i].enabled )
                        buttonHighlights[i].enabled = false;
            }
      }

      /// <summary>
      /// Handles the start of a touch. It returns with no effect while input is locked, when the
      /// button is not enabled in the current state, or when a popup, pause, shop tutorial or
      /// reminder context rules the button out. Otherwise it records the press, lights the button's
      /// highlight and plays the press sound.
      /// </summary>
      void ButtonDown( ObserverTouch touch )
      {
            // Check if buttons are disabled
            if ( PluginsBinding.Instance.DisabledButtons || disableButtons || GameScript.Instance.switching || PluginsBinding.Instance.waitingForPurchase )
                  return;

            // Check in which state this button is available
            Button button = GetButton( touch );
            // The comparison is by numeric value, so GameState.mainMenu (0) and game (1) must
            // match the numbering of GameScript's currentState. A button set to all (2) passes in
            // any state through the first test.
            if ( enabledInState[ ( int )button ] != GameState.all && ( int )enabledInState[ ( int )button ] != ( int )GameScript.Instance.currentState )
                  return;

            // Check if popup buttons are active
            if ( ( button == Button.gameOverPopupExit || button == Button.saveMe || button == Button.gameOverOk || button == Button.saveMeForDiamonts ) && !GameScript.Instance.gameOverPopup.allowButton )
                  return;

            // Check if pause buttons are active
            if ( ( button == Button.pauseResume || button == Button.pauseBackToMenu ) && !GameScript.Instance.isPaused )
                  return;

            // Check if pause button is active
            if ( button == Button.pause && ( GameScript.Instance.pausePopup.show || GameScript.Instance.gameOverPopup.show || GameScript.Instance.resumingGame ) )
                  return;

            // check if shop tutorial is displayed
            if ( GameScript.Instance.shopTutorialIsDisplayed && button != Button.shopBirds )
                  return;

            // check if multiplayer reminder popup is displayed
            if ( GameScript.Instance.multiplayerReminderPopup.show && button != Button.multiplayerReminderPopupExit && button != Button.multiplayerReminderPopupPlay )
                  return;

            // Button down
            buttonDown = true;
            // The highlight uses the same enum index as the collider; a missing sprite is skipped.
            if ( buttonHighlights[ ( int )button ] )
                  buttonHighlights[ ( int )button ].enabled = true;

            // Bird buttons stay silent on press because BirdButtonUp plays the sound itself, and
            // only when the release actually does something.
            switch ( button )
            {
                  case Button.shop_bird1:
                  case Button.shop_bird2:
                  case Button.shop_bird3:
                  case Button.shop_bird4:
                  case Button.shop_bird5:
                  case Button.shop_bird6:
                  case Button.shop_bird7:
                  case Button.shop_bird8:
                  case Button.shop_bird9:
                  case Button.shop_bird10:
                  case Button.shop_bird11:
                  case Button.shop_bird12:
                  case Button.shop_bird13:
                  case Button.shop_bird14:
                  case Button.shop_bird15:
                  case Button.shop_bird16:
                  case Button.shop_bird17:
                  case Button.shop_bird18:
                  case Button.shop_bird19:
                  case Button.shop_bird20:
                  case Button.shop_bird21:
                  case Button.shop_bird22:
                  case Button.shop_bird23:
                  case Button.shop_bird24:
                  case Button.shop_bird25:
                  case Button.shop_bird26:
                  case Button.shop_bird27:
                  case Button.shop_bird28:
                  case Button.shop_bird29:
                  case Button.shop_bird30:
                  case Button.shop_bird31:
                  case Button.shop_bird32:
                        break;
                  // Every other button sounds on press, before anyone knows whether its release
                  // action will run.
                  default:
                        // Play sound
                        SoundManager.Instance.Play( SoundManager.Sound.buttonDown );
                        break;
            }
      }

      /// <summary>
      /// Handles the end of a touch and performs the button's action. It needs a preceding accepted
      /// ButtonDown. It re-checks every gate because input locks, game state and popups can change
      /// while the finger is held, and a release that fails a gate only turns the highlight off.
      /// </summary>
      void ButtonUp( ObserverTouch touch )
      {
            // Debug dump of the flags that decide whether this release is accepted.
            if ( Logger.DEBUG )
                  Debug.LogWarning( "BUTTON UP: PluginsBinding.Instance.DisabledButtons = " + PluginsBinding.Instance.DisabledButtons +
                              ", GameScript.Instance.switching = " + GameScript.Instance.switching +
                              ", PluginsBinding.Instance.waitingForPurchase = " + PluginsBinding.Instance.waitingForPurchase +
                              ". disableButtons = " + disableButtons +
                              ", buttonDown = " + buttonDown );

            // The press flag is consumed first, so a second ButtonUp for the same press, or one
            // after ButtonCancel, returns here.
            if ( buttonDown )
                  buttonDown = false;
            else
                  return;

            // The button is looked up again from the release touch rather than stored at press
            // time.
            Button button = GetButton( touch );
            // Also logged in the editor when Logger.DEBUG is off.
            if ( Logger.DEBUG || Application.isEditor )
                  Debug.LogWarning( "Button: " + button );

            // Turn off highlight
            if ( buttonHighlights[ ( int )button ] )
                  buttonHighlights[ ( int )button ].enabled = false;

            // Check if buttons are disabled
            if ( PluginsBinding.Instance.DisabledButtons || disableButtons || GameScript.Instance.switching || PluginsBinding.Instance.waitingForPurchase )
                  return;

            // Check in which state this button is available
            if ( enabledInState[ ( int )button ] != GameState.all && ( int )enabledInState[ ( int )button ] != ( int )GameScript.Instance.currentState )
                  return;

            // Check if popup buttons are active
            if ( ( button == Button.gameOverPopupExit || button == Button.saveMe || button == Button.gameOverOk || button == Button.saveMeForDiamonts ) && !GameScript.Instance.gameOverPopup.allowButton )
                  return;

            // Check if pause buttons are active
            if ( ( button == Button.pauseResume || button == Button.pauseBackToMenu ) && !GameScript.Instance.isPaused )
                  return;

            // Check if pause button is active
            if ( button == Button.pause && ( GameScript.Instance.pausePopup.show || GameScript.Instance.gameOverPopup.show || GameScript.Instance.resumingGame ) )
                  return;

            // check if shop tutorial is displayed
            if ( GameScript.Instance.shopTutorialIsDisplayed && button != Button.shopBirds )
                  return;

            // Check if multiplayer reminder popup is active
            if ( GameScript.Instance.multiplayerReminderPopup.show && button != Button.multiplayerReminderPopupExit && button != Button.multiplayerReminderPopupPlay )
                  return;

            // Dispatch on the released button. Several actions call DisableButtons to lock input
            // for 0.8 seconds while NavigationController enables the next window after 1.33
            // seconds.
            switch ( button )
            {
                  // Play
                  case Button.play2:
                        // The single-player mode is set before the board switches to the game
                        // state.
                        GameScript.Instance.gameMode = GameScript.GameMode.single;
                        GameScript.Instance.SwitchBoard( GameScript.State.game );
                        GameScript.Instance.HideVideoPopup();
                        EventManager.Instance.LogEventMainMenuBigButton();
                        NavigationController.Instance.DeactivateWindows();
                        break;

                  // Challenge A Friend
                  case Button.playVS:
                        // When TryShowMultiplayerPopup returns true, the method ends here: the
                        // game mode stays unchanged, and the multiplayer screen, event log and
                        // achievement report are skipped.
                        if ( GameScript.Instance.TryShowMultiplayerPopup() )
                              return;

                        GameScript.Instance.gameMode = GameScript.GameMode.multiplayer;
                        PluginsBinding.Instance.ShowMultiplayerScreen();
                        GameScript.Instance.HideVideoPopup();
                        EventManager.Instance.LogEventMainMenuBigButton();
                        NavigationController.Instance.DeactivateWindows();
                        // Reports progress of 1 for the invited-game achievement each time this
                        // path completes.
                        AchievementsManager.Instance.ReportAchievement( AchievementsManager.AchievementType.multiplayer_play_an_invited_game, 1f );
                        break;

                  // Play to win
                  case Button.playWinCash:
                        // The current bird id is saved before the mode changes to cashPlay; this
                        // case switches no board and opens no screen itself.
                        GameScript.Instance.SaveBirdIdBeforeCashPlay();
                        GameScript.Instance.gameMode = GameScript.GameMode.cashPlay;
                        GameScript.Instance.HideVideoPopup();
                        EventManager.Instance.LogEventMainMenuBigButton();
                        NavigationController.Instance.DeactivateWindows();
                        break;

                  // Game Over. Save me!
                  case Button.saveMe:
                        // Acts only while the game-over timer is running; a release after the
                        // timer stops does nothing.
                        if ( GameScript.Instance.gameOverPopup.timer.running )
                        {
                              PluginsBinding.Instance.ShowVideo( PluginsBinding.BonusType.ContinueGame );
                              EventManager.Instance.LogEvent( EventManager.FlurryEvents.SAVE_ME_VIDEO_AD );
                              NavigationController.Instance.DeactivateWindows();
                        }
                        break;

                  //Game Over. Save for points
                  case Button.saveMeForDiamonts:
                        if ( GameScript.Instance.gameOverPopup.timer.running )
                        {
                              // Pays the current price from Points, then doubles the price for the
                              // next save. Example: Points 50 and price 20 leave Points 30 and a
                              // price of 40. Pressing again with 30 points calls MissingMoney with
                              // the shortfall 40 - 30 = 10.
                              if ( GameScript.Instance.Points >= GameScript.Instance.gameOverPopup.saveMeCurrentPrice )
                              {
                                    GameScript.Instance.Points -= GameScript.Instance.gameOverPopup.saveMeCurrentPrice;
                                    GameScript.Instance.GameOverSaveMe( false );
                                    EventManager.Instance.LogEvent( EventManager.FlurryEvents.SAVE_ME );
                                    // The achievement check receives the price just paid, read
                                    // before the doubling below.
                                    AchievementsManager.Instance.CheckSaveForPriceAchievement( GameScript.Instance.gameOverPopup.saveMeCurrentPrice );
                                    GameScript.Instance.gameOverPopup.saveMeCurrentPrice *= 2;
                                    NavigationController.Instance.DeactivateWindows();
                              }
                              else
                                    GameScript.Instance.MissingMoney( GameScript.Instance.gameOverPopup.saveMeCurrentPrice - GameScript.Instance.Points );
                        }
                        break;

                  // Game over. Exit
                  case Button.gameOverOk:
                  // Both exit buttons end the game and then hide the popup.
                  case Button.gameOverPopupExit:
                        GameScript.Instance.GameOver();
                        GameScript.Instance.gameOverPopup.Hide();
                        break;

                  // Sound switcher
                  case Button.snd:
                  // The main menu and pause variants share one sound toggle.
                  case Button.sndPause:
                        GameScript.Instance.SwitchSfxState();
                        break;

                  // Music switcher
                  case Button.music:
                  // The main menu and pause variants share one music toggle.
                  case Button.musicPause:
                        GameScript.Instance.SwitchMusicState();
                        break;

                  // Coins Shop
                  case Button.shopCoins:
                        // Opening a shop or settings hides the icon ads, locks input for 0.8
                        // seconds and enables the target window after 1.33 seconds. The coins and
                        // birds shops also hide the banner; settings does not.
                        GameScript.Instance.EnableCoinsShop();
                        PluginsBinding.Instance.HideAllIconAds( 0.2f );
                        PluginsBinding.Instance.HideBanner();
                        DisableButtons();
                        GameScript.Instance.HideVideoPopup();
                        NavigationController.Instance.EnableWindowWithDelay( NavigationController.WindowType.coinsShop, 1.33f );
                        break;

                  // Birds Shop
                  case Button.shopBirds:
                        GameScript.Instance.EnableBirdsShop();
                        PluginsBinding.Instance.HideAllIconAds( 0.2f );
                        PluginsBinding.Instance.HideBanner();
                        DisableButtons();
                        GameScript.Instance.HideVideoPopup();
                        NavigationController.Instance.EnableWindowWithDelay( NavigationController.WindowType.birdsShop, 1.33f );
                        break;

                  // Settings
                  case Button.settings:
                        GameScript.Instance.EnableSettings();
                        PluginsBinding.Instance.HideAllIconAds( 0.2f );
                        DisableButtons();
                        GameScript.Instance.HideVideoPopup();
                        NavigationController.Instance.EnableWindowWithDelay( NavigationController.WindowType.settings, 1.33f );
                        break;

                  // Settings back
                  case Button.settingsBack:
                        // Returning to the main menu shows the menu ad after 0.66 seconds and the
                        // icon ads after 1 second; only the two shop back buttons also show the
                        // banner again.
                        GameScript.Instance.DisableSettings();
                        PluginsBinding.Instance.ShowMainMenuAd( 0.66f );
                        PluginsBinding.Instance.ShowMainIconAds( 1f );
                        DisableButtons();
                        NavigationController.Instance.EnableWindowWithDelay( NavigationController.WindowType.mainMenu, 1.33f );
                        break;

                  // Birds shop back
                  case Button.shopBirdsBack:
                        GameScript.Instance.DisableBirdsShop();
                        PluginsBinding.Instance.ShowMainMenuAd( 0.66f );
                        PluginsBinding.Instance.ShowMainIconAds( 1f );
                        PluginsBinding.Instance.ShowBanner( 0f );
                        DisableButtons();
                        NavigationController.Instance.EnableWindowWithDelay( NavigationController.WindowType.mainMenu, 1.33f );
                        break;

                  // Coins shop back
                  case Button.shopCoinsBack:
                        GameScript.Instance.DisableCoinsShop();
                        PluginsBinding.Instance.ShowMainMenuAd( 0.66f );
                        PluginsBinding.Instance.ShowMainIconAds( 1f );
                        PluginsBinding.Instance.ShowBanner( 0f );
                        DisableButtons();
                        NavigationController.Instance.EnableWindowWithDelay( NavigationController.WindowType.mainMenu, 1.33f );
                        break;

                  // Shop bird 1
                  case Button.shop_bird1:
                        // Bird buttons pass a 1-based number; BirdButtonUp converts it to the
                        // 0-based index used by GameScript.
                        BirdButtonUp( 1 );
                        break;

                  // Shop bird 2
                  case Button.shop_bird2:
                        BirdButtonUp( 2 );
                        break;

                  // Shop bird 3
                  case Button.shop_bird3:
                        BirdButtonUp( 3 );
                        break;

                  // Shop bird 4
                  case Button.shop_bird4:
                        BirdButtonUp( 4 );
                        break;

                  // Shop bird 5
                  case Button.shop_bird5:
                        BirdButtonUp( 5 );
                        break;

                  // Shop bird 6
                  case Button.shop_bird6:
                        BirdButtonUp( 6 );
                        break;

                  // Shop bird 7
                  case Button.shop_bird7:
                        BirdButtonUp( 7 );
                        break;

                  // Shop bird 8
                  case Button.shop_bird8:
                        BirdButtonUp( 8 );
                        break;

                  // Shop bird 9
                  case Button.shop_bird9:
                        BirdButtonUp( 9 );
                        break;

                  // Shop bird 10
                  case Button.shop_bird10:
                        BirdButtonUp( 10 );
                        break;

                  // Shop bird 11
                  case Button.shop_bird11:
                        BirdButtonUp( 11 );
                        break;

                  // Shop bird 12
                  case Button.shop_bird12:
                        BirdButtonUp( 12 );
                        break;

                  // Shop bird 13
                  case Button.shop_bird13:
                        BirdButtonUp( 13 );
                        break;

                  // Shop bird 14
                  case Button.shop_bird14:
                        BirdButtonUp( 14 );
                        break;

                  // Shop bird 15
                  case Button.shop_bird15:
                        BirdButtonUp( 15 );
                        break;

                  // Shop bird 16
                  case Button.shop_bird16:
                        BirdButtonUp( 16 );
                        break;

                  // Shop bird 17
                  case Button.shop_bird17:
                        BirdButtonUp( 17 );
                        break;

                  // Shop bird 18
                  case Button.shop_bird18:
                        BirdButtonUp( 18 );
                        break;

                  // Shop bird 19
                  case Button.shop_bird19:
                        BirdButtonUp( 19 );
                        break;

                  // Shop bird 20
                  case Button.shop_bird20:
                        BirdButtonUp( 20 );
                        break;

                  // Shop bird 21
                  case Button.shop_bird21:
                        BirdButtonUp( 21 );
                        break;

                  // Shop bird 22
                  case Button.shop_bird22:
                        BirdButtonUp( 22 );
                        break;

                  // Shop bird 23
                  case Button.shop_bird23:
                        BirdButtonUp( 23 );
                        break;

                  // Shop bird 24
                  case Button.shop_bird24:
                        BirdButtonUp( 24 );
                        break;

                  // Shop bird 25
                  case Button.shop_bird25:
                        BirdButtonUp( 25 );
                        break;

                  // Shop bird 26
                  case Button.shop_bird26:
                        BirdButtonUp( 26 );
                        break;

                  // Shop bird 27
                  case Button.shop_bird27:
                        BirdButtonUp( 27 );
                        break;

                  // Shop bird 28
                  case Button.shop_bird28:
                        BirdButtonUp( 28 );
                        break;

                  // Shop bird 29
                  case Button.shop_bird29:
                        BirdButtonUp( 29 );
                        break;

                  // Shop bird 30
                  case Button.shop_bird30:
                        BirdButtonUp( 30 );
                        break;

                  // Shop bird 31
                  case Button.shop_bird31:
                        BirdButtonUp( 31 );
                        break;

                  // Shop bird 32
                  case Button.shop_bird32:
                        BirdButtonUp( 32 );
                        break;

                  // Game Center
                  case Button.gameCenter:
                        // The label is located by object name and must be an exSpriteFont on a
                        // child of that object. It is flipped right after the log-in or log-out
                        // call, without waiting for the outcome.
                        GameObject go = GameObject.Find( "GameCenterButton" );
                        exSpriteFont sf = go.GetComponentInChildren<exSpriteFont>();

                        if ( PluginManager.GameCenterIsSignedIn() )
                        {
                              //Google Play Game Services
                              PluginManager.Instance.GameCenterLogOut();
                              sf.text = "Sign In";

                              // Called only on the sign-out path; the sign-in path updates no
                              // status here.
                              GameScript.Instance.ChangeGPGCStatus( false, true );
                        }
                        else
                        {
                              PluginManager.Instance.GameCenterLogIn();
                              sf.text = "Sign Out";
                        }
                        break;

                  // Save game
                  case Button.saveGame:
                        // Starts a sign-in when not signed in, then opens the load game UI
                        // straight away without waiting for the sign-in to finish.
                        if ( !PluginManager.GameCenterIsSignedIn() )
                              PluginManager.Instance.GameCenterLogIn();
                        PluginsBinding.Instance.AndroidLoadGameWithGUI();
                        break;

                  // Push notifications
                  case Button.pushNotifications:
                        // A PushNotificationsAndroid component must be present in the scene. The
                        // button toggles registration according to that component's current flag.
                        PushNotificationsAndroid goPush = FindObjectOfType<PushNotificationsAndroid>();
                        Debug.Log( "PushNotifications button; goPush.isRegisteredForPushNotifications = " + goPush.isRegisteredForPushNotifications );
                        if ( goPush.isRegisteredForPushNotifications )
                              goPush.unregisterForPushNotifications();
                        else
                              goPush.registerForPushNotifications();
                        break;

                  // Coins shop video ad
                  case Button.shop_coinVideoAd:
                        PluginsBinding.Instance.ShowVideo( PluginsBinding.BonusType.FreeCoins );
                        break;

                  // Shop coin pack 1
                  case Button.shop_coinPack1:
                        // Each coin pack button maps to a fixed product, from SmallDiamondPack up
                        // to MegaDiamondPack.
                        PluginsBinding.Instance.BuyProduct( ProductName.SmallDiamondPack );
                        break;

                  // Shop coin pack 2
                  case Button.shop_coinPack2:
                        PluginsBinding.Instance.BuyProduct( ProductName.MediumDiamondPack );
                        break;

                  // Shop coin pack 3
                  case Button.shop_coinPack3:
                        PluginsBinding.Instance.BuyProduct( ProductName.BigDiamondPack );
                        break;

                  // Shop coin pack 4
                  case Button.shop_coinPack4:
                        PluginsBinding.Instance.BuyProduct( ProductName.MegaDiamondPack );
                        break;

                  // Pause
                  case Button.pause:
                        // Pause gets here only when no pause or game-over popup is showing and no
                        // resume is in progress, as checked by the gate above.
                        GameScript.Instance.SetPause( true );
                        NavigationController.Instance.EnableWindowWithDelay( NavigationController.WindowType.pausePopup, 1.33f );
                        break;

                  // Resume game
                  case Button.pauseResume:
                        // Resume and back-to-menu pass the gate only while GameScript reports the
                        // game as paused.
                        GameScript.Instance.SetPause( false );
                        NavigationController.Instance.DeactivateWindows();
                        break;

                  // Back to the menu
                  case Button.pauseBackToMenu:
                        GameScript.Instance.QuitGame();
                        GameScript.Instance.endGameAd = true;
                        PluginsBinding.Instance.HideAllIconAds( 0.2f );
                        NavigationController.Instance.EnableWindowWithDelay( NavigationController.WindowType.mainMenu, 1.33f );
                        break;

                  // Rate us
                  case Button.rateUs:
                        // Goes straight to the store page when the app is already rated or
                        // rateBirb is 0; otherwise it shows the rate prompt with the FreeCoins
                        // bonus. mainMenuRateMeButton uses the same logic.
                        if ( GameScript.Instance.IsRated() || GameScript.Instance.rateBirb == 0 )
                              PluginsBinding.Instance.DisplayThisAppInStore();
                        else
                              PluginsBinding.Instance.ShowRateThisApp( PluginsBinding.BonusType.FreeCoins );
                        break;

                  // Video for coins
                  case Button.mainMenuVideoForCoin:
                        // While IsInReview returns true, no video is offered, but the video popup
                        // is still hidden.
                        if ( !PluginsBinding.Instance.IsInReview() )
                        {
                              EventManager.Instance.LogEventMainMenuVideoForCoins();
                              PluginsBinding.Instance.ShowVideo( PluginsBinding.BonusType.FreeCoins );
                        }
                        GameScript.Instance.HideVideoPopup();
                        break;

                  // Rate me button
                  case Button.mainMenuRateMeButton:
                        if ( GameScript.Instance.IsRated() || GameScript.Instance.rateBirb == 0 )
                              PluginsBinding.Instance.DisplayThisAppInStore();
                        else
                              PluginsBinding.Instance.ShowRateThisApp( PluginsBinding.BonusType.FreeCoins );
                        break;

                  // More games
                  case Button.moreGames:
                        PluginsBinding.Instance.ShowMoreGames();
                        EventManager.Instance.LogEvent( EventManager.FlurryEvents.MORE_GAMES );
                        break;

                  // Leaderboards
                  case Button.leaderboards:
                        PluginsBinding.Instance.ShowLeaderboards();
                        // Opens the platform screen, then passes a 0.1 second delay for the status
                        // change.
                        GameScript.Instance.InvokeChangeGPGCStatus( 0.1f );
                        break;

                  // Achievements
                  case Button.achievements:
                        PluginsBinding.Instance.ShowAchievements();
                        GameScript.Instance.InvokeChangeGPGCStatus( 0.1f );
                        break;

                  // Unlock all
                  case Button.unlockAll:
                  // Two separate button instances buy the same UnlockAll product.
                  case Button.unlockAll2:
                        PluginsBinding.Instance.BuyProduct( ProductName.UnlockAll );
                        break;

                  // Share
                  case Button.share:
                        GameScript.Instance.Share();
                        EventManager.Instance.LogEvent( EventManager.FlurryEvents.SHARE );
                        break;

                  // Restore IAP
                  case Button.restoreIAP:
                        PluginsBinding.Instance.RestoreInapps();
                        break;

                  // Facebook
                  case Button.facebook:
                        GameScript.Instance.OpenValtaroFacebook();
                        break;

                  // Twitter
                  case Button.twitter:
                        GameScript.Instance.OpenValtaroTwitter();
                        // Only the twitter link locks input afterwards; facebook does not.
                        DisableButtons();
                        break;

                  // Switch game mode
                  case Button.gameMode:
                        GameScript.Instance.SwitchEasyMode();
                        break;

                  // Challenge a friend
                  case Button.challangeAFriend:
                        GameScript.Instance.ChallangeAFriend();
                        NavigationController.Instance.DeactivateWindows();
                        break;

                  // Multiplayer reminder popup exit
                  case Button.multiplayerReminderPopupExit:
                        GameScript.Instance.multiplayerReminderPopup.Hide();
                        NavigationController.Instance.EnableWindowWithDelay( NavigationController.WindowType.mainMenu, 1.33f );
                        break;

                  // Multiplayer reminder popup play
                  case Button.multiplayerReminderPopupPlay:
                        // Same early exit as playVS: when the multiplayer popup is shown, the
                        // reminder popup stays open and the mode is not changed.
                        if ( GameScript.Instance.TryShowMultiplayerPopup() )
                              return;

                        GameScript.Instance.multiplayerReminderPopup.Hide();
                        GameScript.Instance.gameMode = GameScript.GameMode.multiplayer;
                        PluginsBinding.Instance.ShowMultiplayerScreen();
                        GameScript.Instance.HideVideoPopup();
                        NavigationController.Instance.DeactivateWindows();
                        break;
                  case Button.multiplayerNoConnectionOk:
                        // Only hides its popup; no navigation follows.
                        GameScript.Instance.multiplayerNoConnectionPopup.Hide();
                        break;

                  // Shop pointers
                  case Button.birdShopLeftArrow:
                        GameScript.Instance.birdShopScroller.ScrollLeft();
                        break;
                  case Button.birdShopRightArrow:
                        GameScript.Instance.birdShopScroller.ScrollRight();
                        break;
                  // Dots 0 to 5 set the slider position directly to the matching number.
                  case Button.birdShopPoint0:
                        GameScript.Instance.birdShopScroller.SetSliderPos( 0 );
                        break;
                  case Button.birdShopPoint1:
                        GameScript.Instance.birdShopScroller.SetSliderPos( 1 );
                        break;
                  case Button.birdShopPoint2:
                        GameScript.Instance.birdShopScroller.SetSliderPos( 2 );
                        break;
                  case Button.birdShopPoint3:
                        GameScript.Instance.birdShopScroller.SetSliderPos( 3 );
                        break;
                  case Button.birdShopPoint4:
                        GameScript.Instance.birdShopScroller.SetSliderPos( 4 );
                        break;
                  case Button.birdShopPoint5:
                        GameScript.Instance.birdShopScroller.SetSliderPos( 5 );
                        break;
            }
      }

      /// <summary>
      /// Handles a bird shop button, given its 1-based number. A cross-promotion slot does nothing
      /// unless it is enabled in the config; when enabled, it selects the bird if GetButtonState is
      /// true and opens the promoted app's page otherwise. A regular slot tries to buy the bird
      /// when GetButtonState is false and selects it when true. The press sound plays only on these
      /// action paths.
      /// </summary>
      private void BirdButtonUp( int index )
      {
            // Editor log of the three checks used below, for the same 0-based index.
            GalmeLorLibrary.EditorLog( "BirdButtonUp " + index + ", GameScript.Instance.shopButtonsAndCrosspromoManager.IsCPCharacter( index-1 ) = " + GameScript.Instance.shopButtonsAndCrosspromoManager.IsCPCharacter( index - 1 )
                  + ", GameScript.Instance.GetButtonState( index-1 ) = " + GameScript.Instance.GetButtonState( index - 1 ) );

            if ( GameScript.Instance.shopButtonsAndCrosspromoManager.IsCPCharacter( index - 1 ) )
            {
                  if ( GameScript.Instance.shopButtonsAndCrosspromoManager.IsCPEnabledInConfig( index - 1 ) )
                  {
                        if ( GameScript.Instance.GetButtonState( index - 1 ) )
                        {
                              ChooseBird( index - 1 );
                              SoundManager.Instance.Play( SoundManager.Sound.buttonDown );
                        }
                        else
                        {
                              GameScript.Instance.shopButtonsAndCrosspromoManager.OpenCPAppPage( index - 1 );
                              SoundManager.Instance.Play( SoundManager.Sound.buttonDown );
                        }
                  }
                  else
                        return;
            }
            else
            {
                  if ( !GameScript.Instance.GetButtonState( index - 1 ) )
                  {
                        GameScript.Instance.TryBuyBird( index - 1 );
                        SoundManager.Instance.Play( SoundManager.Sound.buttonDown );
                  }
                  else
                  {
                        ChooseBird( index - 1 );
                        SoundManager.Instance.Play( SoundManager.Sound.buttonDown );
                  }
            }
      }

      /// <summary>
      /// Selects the bird by 0-based index, closes the birds shop and returns to the main menu
      /// after 1.33 seconds. Unlike shopBirdsBack, it does not show the menu ad or the banner
      /// again.
      /// </summary>
      void ChooseBird( int index )
      {
            GameScript.Instance.EnableBird( index );
            GameScript.Instance.DisableBirdsShop();
            PluginsBinding.Instance.ShowMainIconAds( 1f );
            NavigationController.Instance.EnableWindowWithDelay( NavigationController.WindowType.mainMenu, 1.33f );
      }

      /// <summary>
      /// Locks all buttons for 0.8 seconds. Cancelling the pending EnableButtons first restarts the
      /// timer: calls at 0 and 0.5 seconds keep input locked until 1.3 seconds, not just 0.8.
      /// </summary>
      void DisableButtons()
      {
            disableButtons = true;
            CancelInvoke( "EnableButtons" );
            Invoke( "EnableButtons", 0.8f );
      }

      /// <summary>
      /// Invoked by name from DisableButtons, so renaming it means changing both string literals.
      /// </summary>
      void EnableButtons()
      {
            disableButtons = false;
      }

      /// <summary>
      /// Maps a touch to a Button by the collider's position in buttons and returns the first
      /// match. A touch on a collider that is not listed yields Button.none, whose value 85 is one
      /// past the last real button, birdShopPoint5 at 84.
      /// </summary>
      Button GetButton( ObserverTouch touch )
      {
            int index = ( int )Button.none;
            for ( int i = 0; i < buttons.Length; i++ )
                  if ( touch.TouchCollider == buttons[i] )
                  {
                        index = i;
                        break;
                  }

            return ( Button )index;
      }

      /// <summary>
      /// Hardware keys bypass all the button gates: Escape, which Unity also raises for the Android
      /// back key, goes to AndroidBack, and Pause goes to PauseKey, each once per key release.
      /// </summary>
      void Update()
      {
            if ( Input.GetKeyUp( KeyCode.Escape ) )
                  GameScript.Instance.AndroidBack();

            if ( Input.GetKeyUp( KeyCode.Pause ) )
                  GameScript.Instance.PauseKey();
      }

      /// <summary>
      /// Forwards the bounds to highlightController, which must be assigned in the inspector.
      /// </summary>
      public void UpdateHighlight( Bounds bounds )
      {
            highlightController.UpdateHighlight( bounds );
      }

      /// <summary>
      /// The declaration order sets the index into buttons, buttonHighlights and enabledInState,
      /// with values running from 0 to 84. A member appended after birdShopPoint5 would take the
      /// value 85, which none already holds, and every new member needs matching entries in all
      /// three arrays.
      /// </summary>
      enum Button
      {
            achievements,
            leaderboards,
            shopCoins,
            unlockAll,
            snd,
            music,
            saveMe,
            shop_bird1,
            shop_bird2,
            shop_bird3,
            shop_bird4,
            shop_coinVideoAd,     // 11
            shop_coinPack1,
            shop_coinPack2,
            pause,
            pauseResume,
            pauseBackToMenu,
            saveMeForDiamonts,
            shop_bird5,
            shop_bird6,
            share,
            moreGames,
            settings,
            shopBirds,
            shopBirdsBack,
            shopCoinsBack,
            settingsBack,
            restoreIAP,
            sndPause,
            musicPause,
            rateUs,
            playVS,
            mainMenuVideoForCoin,
            unlockAll2,
            play2,
            facebook,
            twitter,
            shop_bird7,
            shop_bird8,
            shop_coinPack3,
            shop_coinPack4,
            mainMenuRateMeButton,
            playWinCash,
            gameOverOk,
            shop_bird9,
            shop_bird10,
            shop_bird11,
            shop_bird12,
            gameMode,
            challangeAFriend,
            multiplayerReminderPopupExit,
            multiplayerReminderPopupPlay,
            gameCenter,
            saveGame,
            pushNotifications,
            gameOverPopupExit,
            multiplayerNoConnectionOk,
            shop_bird13,
            shop_bird14,
            shop_bird15,
            shop_bird16,
            shop_bird17,
            shop_bird18,
            shop_bird19,
            shop_bird20,
            shop_bird21,
            shop_bird22,
            shop_bird23,
            shop_bird24,
            shop_bird25,
            shop_bird26,
            shop_bird27,
            shop_bird28,
            shop_bird29,
            shop_bird30,
            shop_bird31,
            shop_bird32,
            birdShopLeftArrow,
            birdShopRightArrow,
            birdShopPoint0,
            birdShopPoint1,
            birdShopPoint2,
            birdShopPoint3,
            birdShopPoint4,
            birdShopPoint5,

            /// <summary>
            /// Returned by GetButton when no collider matches; 85 equals the number of real
            /// buttons.
            /// </summary>
            none = 85
      }

      /// <summary>
      /// Per-button availability used by enabledInState. mainMenu and game are compared by number
      /// with GameScript's currentState.
      /// </summary>
      public enum GameState
      {
            mainMenu,
            game,
            /// <summary>
            /// Value 2. The gates test for it explicitly before the numeric comparison, so it
            /// matches any state.
            /// </summary>
            all
      }
}
