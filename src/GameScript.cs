/*
 * Runs a one-button climbing game from a single MonoBehaviour. It keeps coins, stats, unlocked
 * birds and settings in PlayerPrefs, swaps between the menu and game boards, builds a seeded spike
 * layout for each run, moves the bird in Update, and calls the ad, social, leaderboard and
 * multiplayer plugins. At launch, Start runs and then PMIsReady applies remote parameters. A run
 * goes SwitchBoard(State.game) → StartGame, then Update each frame while the component is enabled,
 * then GameOverPopup on a hit. That ends either in GameOverSaveMe → ResumeCountDown or in GameOver
 * → SwitchBoard(State.mainMenu) → AnimCameraToMenu → ReportScores. The switching flag, the
 * component's enabled state (which gates Update) and allowInput are shared by these steps, and
 * each is reset by the coroutine or method that finishes its phase.
 */
using System.Collections;
using UnityEngine;

public class GameScript : MonoBehaviour
{
    /// <summary>
    /// Backing field for Instance; the Instance getter fills it lazily and OnDestroy clears it, so
    /// a reloaded scene finds its new GameScript instead of a destroyed one.
    /// </summary>
    public static GameScript instance;

    /// <summary>
    /// StartGame raises OnGameStarts before birdAnim.StartGame. GameOverPopup raises
    /// OnGameOverPopup after input is frozen, and GameOver raises OnGameOver after the board
    /// switch. SetPause(true) raises OnGamePause before the popup shows, and
    /// ResumeGameCountDownAnim raises one of the last two when its countdown ends.
    /// </summary>
    public System.Action OnGameStarts;
    public System.Action OnGameOverPopup;
    public System.Action OnGameOver;
    public System.Action OnResumeGameAfterGameOver;
    public System.Action OnGamePause;
    public System.Action OnGameUnpause;

	/// <summary>
	/// Deactivated in both Start and PMIsReady when the plugin manager reports the game_center
	/// functionality as off.
	/// </summary>
	public GameObject[] gcButtons;
	/// <summary>
	/// Start reads its exSpriteAnimation and exSprite. GameOver then places it 0.4 in front of the
	/// dead bird on z, tints it with the bird's bubble colour and plays the default clip.
	/// </summary>
	public Transform deadAnimTrans;
	private exSpriteAnimation deadAnim;
	private exSprite deadAnimSprite;
	/// <summary>
	/// Start zeroes only the x of each of these, keeping y and z as set in the scene.
	/// </summary>
	public Transform[] parentsToZeroPos;
					
	/// <summary>
	/// Indexed by bird id, as are birdsNames and the shop lock objects. TryBuyBird charges these
	/// amounts, and the shop tutorial checks index 1 (20 by default). Start writes one label per
	/// entry into birdPricesInShop, so that array must be at least this long.
	/// </summary>
	public int[] birdsPrices = new int[] {0, 20, 500, 200, 100, 2000, 300, 5000, 1000, 75, 400, 10000};

    /// <summary>
    /// Each entry is the PlayerPrefs key of that bird's unlock flag (1 means owned), read by
    /// GetButtonState and written by TryBuyBird and UnlockAllBirds. Reordering or renaming entries
    /// moves saved ownership to a different bird.
    /// </summary>
    private string[] birdsNames = new string[]{"papuga",
        "kura",
        "kingfisher",
        "flaming",
        "tukan",
        "maly",
        "pingwin",
        "sikorka",
        "mewa",
        "kaczka",
        "gil",
        "kwadratowyFlamming",
        "bee",
        "dragon",
        "baloon",
        "pig",
        "copter",
        "butterfly",
        "fly",
        "owl",
        "tukan2",
        "robobird",
        "peacock",
        "littleDragon",
        "bat",
        "steampunkBird",
        "blackSwan",
        "ufo", "CP_jumper", "CP_spider", "CP_circles", "CP_cops"};
					
	public Scroller birdShopScroller;
    public ShopButtonsAndCrosspromoManager shopButtonsAndCrosspromoManager;
	
	public Sprite debugSprite;
	
	public exSpriteFont[] birdPricesInShop; 
	public GameMode gameMode;
	
	/// <summary>
	/// Set before a multiplayer game starts. StartGame then loads and plays the opponent's ghost,
	/// and GameOver stops that playback instead of only ending the recording.
	/// </summary>
	public bool challenged = false;
	public GameObject challangesNotificationObject;
	public exSpriteFont challangesNotificationTxt;
	
	public GameObject[] birds;
	/// <summary>
	/// Set by EnableBird and EnableBirdForCashPlay. It is also sent as the second half of the
	/// "seed;birdId" duel string, selects the screenshot bird and picks the game-over sound.
	/// </summary>
	public int currentBirdId;
	
	public Transform playButtonTrans;
	
	[HideInInspector]
	public Transform cameraTrans;
	/// <summary>
	/// Written to the rigidbody velocity at the end of each Update. A tap sets y to jumpForce, and
	/// otherwise gravity lowers y by gravityForce per second: with 5 and 0.5, about ten seconds
	/// without taps bring y from 5 to 0. x only changes sign at the walls.
	/// </summary>
	public Vector2 moveVector = new Vector2(5f, 0);
	public float jumpForce = 5f;
	public float gravityForce = 0.5f;
	/// <summary>
	/// Used as the lerp fraction cameraSpeed * deltaTime, so at 60 fps and 4 the camera closes
	/// about 6.7% of the gap to the bird's height each frame.
	/// </summary>
	public float cameraSpeed = 4f;
	
	public GameOverPopup gameOverPopup;
	public PausePopup pausePopup;
	public SpikesInitialisator spikesInitialisatorL;
	public SpikesInitialisator spikesInitialisatorR;
	
	public SpriteAnim shopTutorialBgAnim;
	public GuiAnim shopTutorialTxt;
	public GameObject shopTutorialObject;
	public Transform tutorialButton;
	
	/// <summary>
	/// Both are swapped to the newly active bird by EnableBird and EnableBirdForCashPlay. Input,
	/// pausing and game over all act on whichever bird was enabled last.
	/// </summary>
	private Rigidbody2D birdRigid;
	[HideInInspector]
	public BirdAnim birdAnim;
	/// <summary>
	/// Copied from cameraStartPos in Start. Update overwrites only y, so the camera keeps its start
	/// x and z while following the bird.
	/// </summary>
	private Vector3 cameraTargetPosition;
	private Vector3 cameraStartPos;
	
	/// <summary>
	/// Only Start and SwitchBoard assign it; AndroidBack, PauseKey, ChangeGameColor and
	/// OnApplicationPause branch on it.
	/// </summary>
	public State currentState = State.mainMenu; 
	
	public exSprite musicOFF;
	public exSprite soundOFF;
	
	public exSprite musicPauseOFF;
	public exSprite soundPauseOFF;
	
	public exSpriteFont pointsCounter;
	public exSpriteFont bestFloorCounter;
    public exSpriteFont gamesPlayedCounter;
    public exSpriteFont lastGameCounter;
    public exSpriteFont screenshotTxt;

    /// <summary>
    /// -1 marks "not loaded yet": the GamesPlayed and BestFloorReached getters then read
    /// PlayerPrefs once through their setters. points is not lazy and is loaded explicitly in
    /// Start.
    /// </summary>
    private int points = -1;
    private int gamesPlayed = -1;
    private int bestFloorReached = -1;
	public int currentGamePoints = 0;

    private bool needToSetPlayedInMultiplayer = true;
	
	public GameObject challangeAFriendButtonObject;

    public ColorEffect colorEffect;
    public Transform[] menuButtonsParents;

    /// <summary>
    /// Coin rewards read in PMIsReady from REWARD_FB, REWARD_TWITTER and REWARD_MP. They are 0 when
    /// the parameter does not parse or the store review mode is on, and 0 also disables the
    /// matching reward path.
    /// </summary>
    private int fbBirb;
    private int twBirb;
    private int multiplayerBirb;

    /// <summary>
    /// Filled in PMIsReady from a comma-separated remote list. The index points at the next payout
    /// and only moves forward in AddCoinsForVideo.
    /// </summary>
    public int[] videoCoinsRewards;
    public int videoForCoinsRewardsIndex;

    public SyvoVex.Ghost ghostPlayer;
    public GameObject[] ghostPlayerBirds;
    /// <summary>
    /// Built in Start from the first child of each ghost bird. The child is reparented next to its
    /// ghost so it can stay visible after the ghost bird itself is deactivated.
    /// </summary>
    private GameObject[] ghostPlayerBirdsX;
    public Transform ghostindicator;
    private exSpriteFont ghostindicatorLabel;
    /// <summary>
    /// y is set to +20 or -20 by SetIndicatorState, x follows the ghost body in Update, and z stays
    /// 10.
    /// </summary>
    private Vector3 ghostindicatorTargetPosition;
    private bool updateGhostIndicatorPosition;
    private exSprite defaultGhostIco;

    public exSprite rateStarIco;
    public GameObject[] rateButtonIfNotRated;

    /// <summary>
    /// Reset to 0 in StartGame. GameOver, ReportScores, the share text and the menu camera's
    /// descent speed all read it.
    /// </summary>
    public int reachedFloor;
    public int currentFloor;
    public GuiAnim counterGuiAnim;
    public GameObject debugAdsObj;

    /// <summary>
    /// True when AMPWFManager was already initialised at Start or after MultiplayerInitialized;
    /// UpdateMainButtons needs it before showing the multiplayer button.
    /// </summary>
    public bool multiplayerIsInitialized;
    /// <summary>
    /// Guards WaitForEndSwitching so at most one coroutine at a time waits to start a queued game.
    /// </summary>
    private bool waiting;
    [HideInInspector]
    public bool backToEasyModeOnBackFromMulitplayer;
    /// <summary>
    /// Set by SwitchBoard and cleared when the matching camera coroutine ends, or by
    /// EnableMenuImmediatelyInCashPlay; while true, further board switches are refused or queued.
    /// </summary>
    public bool switching;
    /// <summary>
    /// Stays false until the first game is played or the down bar is first shown. Until then the
    /// Disable* methods skip main menu elements 2, 3 and 4.
    /// </summary>
    private bool enableShareButtons;
    public bool showShareButton;
    public bool showMainMenuVideoButton;

    /// <summary>
    /// Orthographic sizes: the game board zooms out to 21.25 and the menu returns to 16.
    /// AnimCameraToGame and AnimCameraToMenu lerp between them.
    /// </summary>
    private float gameCameraSize = 21.25f;
    private float menuCameraSize = 16f;

    #region properties

    /// <summary>
    /// Falls back to FindObjectOfType when the static is empty and logs a warning if no GameScript
    /// exists in the scene, returning null in that case.
    /// </summary>
    public static GameScript Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<GameScript>();
                if (instance == null) Debug.LogWarning("( instance==null )");
            }
            return instance;
        }
    }

    /// <summary>
    /// Indexes birdsNames directly; an id outside 0..BirdsCount-1 throws IndexOutOfRangeException.
    /// </summary>
    public string GetBirdName(int i)
    {
        return birdsNames[i];
    }

    public int BirdsCount
    {
        get { return birdsNames.Length; }
    }

    /// <summary>
    /// The text is refreshed in both branches, so the hidden label holds the latest count. A count
    /// of zero or less hides the badge; 1234 renders with the current culture's group separator,
    /// such as "1,234".
    /// </summary>
    public void SetChallangesCountNotification(int count)
    {
        if (count > 0)
        {
            challangesNotificationObject.SetActive(true);
            challangesNotificationTxt.text = count.ToString("N0");
        }
        else
        {
            challangesNotificationTxt.text = count.ToString("N0");
            challangesNotificationObject.SetActive(false);
        }
    }

    public GuiAnim[] mainMenuElements;
    public SpriteAnim[] mainMenuSpriteElements;
	public GuiAnim[] birdsShopElements;
	public GuiAnim[] coinsShopElements;
	public SpriteAnim[] coinsShopSpriteElements;
	public GuiAnim[] settingsElements;
	public SpriteAnim[] settingsSpriteElements;
	
	public GuiAnim rateMeParentHide;
	public GameObject rateMeButtonObject;	
	
	public GameObject diamondsForVideoButton;
	
	public GameObject[] shopBirdButtonLocks;
	
	public GuiAnim settingsFixPosGuiAnim;
	public GuiAnim gcFixPosGuiAnim;
	
	public GuiAnim multiplayerStartGameNotification;
	private exSpriteFont multiplayerStartGameNotificationTxt;

	public GuiAnim pauseButton;
	public SpriteAnim pauseButtonSpriteAnim;
    public bool endGameAd = false;

    /// <summary>
    /// Restarts both timers on each call: the banner shows 0.5 s later and hides 4.5 s after the
    /// call. Calling it again within that window replaces the text and pushes the hide back.
    /// </summary>
    private void ShowMPStartGameNotification(string txt)
	{
		CancelInvoke("HideMPNotification");
		Invoke("HideMPNotification", 4.5f);
		multiplayerStartGameNotification.CancelInvoke();
		multiplayerStartGameNotification.Invoke("Show", 0.5f);
		if (multiplayerStartGameNotificationTxt == null)
		{
			// The exSpriteFont is looked up only once and cached.
			multiplayerStartGameNotificationTxt = multiplayerStartGameNotification.GetComponent<exSpriteFont>();
		}
		multiplayerStartGameNotificationTxt.text = txt;
	}
	
	private void HideMPNotification()
	{
		multiplayerStartGameNotification.Hide();
	}

    /// <summary>
    /// Every assignment, including each += reward, writes PlayerPrefs key "points" and redraws the
    /// coin counter. Start must assign it once before the counter is correct.
    /// </summary>
    public int Points
    {
        get { return points; }
        set
        {
            points = value;
            PlayerPrefs.SetInt("points", points);
            pointsCounter.text = points.ToString("N0");
        }
    }

    /// <summary>
    /// The first read loads the saved count through the setter, so the label is refreshed as a side
    /// effect of reading.
    /// </summary>
    public int GamesPlayed
    {
        get
        {
            if (gamesPlayed == -1)
            {
                GamesPlayed = PlayerPrefs.GetInt("gamesPlayed", 0);
            }
            return gamesPlayed;
        }
        set
        {
            gamesPlayed = value;
            PlayerPrefs.SetInt("gamesPlayed", gamesPlayed);
            gamesPlayedCounter.text = "Games played: " + gamesPlayed.ToString("N0");
        }
    }

    /// <summary>
    /// Lazy like GamesPlayed. GameOver raises it only when reachedFloor is higher, which also
    /// forces the next screenshot.
    /// </summary>
    public int BestFloorReached
    {
        get
        {
            if (bestFloorReached == -1)
            {
                BestFloorReached = PlayerPrefs.GetInt("bestFloorReached", 0);
            }
            return bestFloorReached;
        }
        set
        {
            bestFloorReached = value;
            PlayerPrefs.SetInt("bestFloorReached", bestFloorReached);
            bestFloorCounter.text = "Highscore: " + bestFloorReached.ToString("N0");
        }
    }

    private bool easyMode = false;

    /// <summary>
    /// The getter re-reads PlayerPrefs on every call, so the private field only mirrors the last
    /// read or write; key "easyModee" is used as spelled.
    /// </summary>
    public bool EasyMode
    {
        get
        {
            easyMode = PlayerPrefs.GetInt("easyModee", 0) == 1;
            return easyMode;
        }
        set
        {
            easyMode = value;
            if (easyMode)
            {
                PlayerPrefs.SetInt("easyModee", 1);
            }
            else
            {
                PlayerPrefs.SetInt("easyModee", 0);
            }
        }
    }

    private bool easyModePurchased = false;

    /// <summary>
    /// Re-reads PlayerPrefs on every get, as EasyMode does.
    /// </summary>
    public bool EasyModePurchased
    {
        get
        {
            easyModePurchased = PlayerPrefs.GetInt("easyModePurchased", 0) == 1;
            return easyModePurchased;
        }
        set
        {
            easyModePurchased = value;
            if (easyModePurchased)
            {
                PlayerPrefs.SetInt("easyModePurchased", 1);
            }
            else
            {
                PlayerPrefs.SetInt("easyModePurchased", 0);
            }
        }
    }

    private bool playedInMultiplayer = false;

    /// <summary>
    /// The setter persists key "mpPlayed" as 1 or 0; StartGame sets it true the first time a
    /// multiplayer game starts.
    /// </summary>
    public bool PlayedInMultiplayer
    {
        get
        {
            if (needToSetPlayedInMultiplayer)
            {
                needToSetPlayedInMultiplayer = true;
                playedInMultiplayer = PlayerPrefs.GetInt("mpPlayed", 0) == 1;
            }
            return playedInMultiplayer;
        }
        set
        {
            playedInMultiplayer = value;
            if (playedInMultiplayer)
            {
                PlayerPrefs.SetInt("mpPlayed", 1);
            }
            else
            {
                PlayerPrefs.SetInt("mpPlayed", 0);
            }
        }
    }

    #endregion properties

    /// <summary>
    /// Marks the purchase, enables the mode button and then toggles EasyMode. A purchase made while
    /// easy mode is off therefore switches it on.
    /// </summary>
    public void UnlockEasyMode()
    {
        EasyModePurchased = true;
        modeButtonController.EnableAfterButton();
        EasyMode = !EasyMode;
        modeButtonController.SwitchMode(EasyMode);
    }

    /// <summary>
    /// Toggles when owned. Otherwise the editor unlocks directly, and a device asks PluginsBinding
    /// to buy the EasyMode product.
    /// </summary>
    public void SwitchEasyMode()
    {
        if (EasyModePurchased)
        {
            EasyMode = !EasyMode;
            modeButtonController.SwitchMode(EasyMode);
        }
        else
        {
            if (Application.isEditor)
            {
                UnlockEasyMode();
            }
            else
            {
                PluginsBinding.Instance.BuyProduct(ProductName.EasyMode);
            }
        }
    }

    public ModeButtonController modeButtonController;
    public MultiplayerReminderPopup multiplayerReminderPopup;

    public GameObject facebookButtonObject;
    public GameObject twitterButtonObject;
    public GameObject rateButtonObject;

    private int socialGameButtonIndex = 0;

    public GuiAnim main3buttonsAnim;
    public GuiAnim socialButtonAnim;

    public GameObject fbIconAfterLiked;
    public GameObject fbIconBeforeLiked;
    public GameObject twitterIconAfterLiked;
    public GameObject twitterIconBeforeLiked;

    public int rateBirb = 0;

    private bool waitForLike = false;
    private bool waitForFollow = false;
    private float waitForLikeFollowTime;

    private bool leftApp = false;

    /// <summary>
    /// socialGameButtonIndex holds the next button to show, cycling rate → facebook → twitter →
    /// rate. For example, index 1 shows Facebook and stores 2. In review mode the index is forced
    /// to 0, so only the rate button ever appears.
    /// </summary>
    private void SwitchSocialButton()
    {
        if (PluginsBinding.Instance.IsInReview())
        {
            socialGameButtonIndex = 0;
        }

        switch (socialGameButtonIndex)
        {
            case 0://rate
                UpdateRateButtons();
                facebookButtonObject.SetActive(false);
                twitterButtonObject.SetActive(false);
                rateButtonObject.SetActive(true);
                socialGameButtonIndex += 1;
                break;
            case 1://facebook
                UpdateFbTwIcon();
                facebookButtonObject.SetActive(true);
                twitterButtonObject.SetActive(false);
                rateButtonObject.SetActive(false);
                socialGameButtonIndex += 1;
                break;
            case 2://twitter
                UpdateFbTwIcon();
                facebookButtonObject.SetActive(false);
                twitterButtonObject.SetActive(true);
                rateButtonObject.SetActive(false);
                socialGameButtonIndex = 0;
                break;
        }
    }

    /// <summary>
    /// Started and stopped by name so a second tap restarts the sequence instead of running two
    /// copies.
    /// </summary>
    public void OpenValtaroFacebook()
	{
        this.StopCoroutine("OpenFacebookPage");
        this.StartCoroutine("OpenFacebookPage");
    }

    /// <summary>
    /// Opens the app link first and sets waitForLike with a timestamp. If OnApplicationPause has
    /// not set leftApp within 0.5 s, it assumes the app did not open and opens the web page
    /// instead, restarting the timestamp.
    /// </summary>
    private IEnumerator OpenFacebookPage()
    {
        leftApp = false;
        waitForLike = true;
        waitForLikeFollowTime = Time.realtimeSinceStartup;
        Application.OpenURL("fb://page/" + "100000000000000");

        yield return new WaitForSeconds(0.5f);

        if (leftApp)
        {
            leftApp = false;
        }
        else//if wait fb and didnt switch apps
        {
            waitForLike = true;
            waitForLikeFollowTime = Time.realtimeSinceStartup;
            Application.OpenURL("http://www.facebook.com/" + "examplegames");
        }

        yield return new WaitForFixedUpdate();
    }

    public void OpenValtaroTwitter()
    {
        this.StopCoroutine("OpenTwitterPage");
        this.StartCoroutine("OpenTwitterPage");
    }

    /// <summary>
    /// Same sequence as OpenFacebookPage, for following on Twitter, with waitForFollow.
    /// </summary>
    private IEnumerator OpenTwitterPage()
    {
        leftApp = false;
        waitForFollow = true;
        waitForLikeFollowTime = Time.realtimeSinceStartup;
        Application.OpenURL("twitter://user?id=" + "1000000000");

        yield return new WaitForSeconds(0.5f);

        if (leftApp)//if wait tw and switched apps
        {
            leftApp = false;
        }
        else//if wait tw and didnt switch apps
        {
            waitForFollow = true;
            waitForLikeFollowTime = Time.realtimeSinceStartup;
            Application.OpenURL("https://twitter.com/intent/follow?screen_name=" + "examplegames");
        }

        yield return new WaitForFixedUpdate();
    }

    /// <summary>
    /// Any non-zero value counts as liked; Like stores a random 1..99.
    /// </summary>
    private bool IsLiked()
    {
        return PlayerPrefs.GetInt("l", 0) != 0;
    }

    /// <summary>
    /// Does nothing if already liked or offline. It only pays and records the like when fbBirb is
    /// non-zero, but it advances the social button in either case.
    /// </summary>
    private void Like()
    {
        if (IsLiked() || Application.internetReachability == NetworkReachability.NotReachable)
        {
            return;
        }

        if (fbBirb != 0)
        {
            // Random.Range with int bounds excludes the maximum, so the stored value is 1..99 and
            // never 0.
            PlayerPrefs.SetInt("l", UnityEngine.Random.Range(1, 100));
            Points += fbBirb;
        }
        SwitchSocialButton();
    }

    private bool IsFollowed()
    {
        return PlayerPrefs.GetInt("f", 0) != 0;
    }

    private void Follow()
    {
        if (IsFollowed() || Application.internetReachability == NetworkReachability.NotReachable)
        {
            return;
        }

        if (twBirb != 0)
        {
            PlayerPrefs.SetInt("f", UnityEngine.Random.Range(1, 100));
            Points += twBirb;
        }
        SwitchSocialButton();
    }

    /// <summary>
    /// Pays the one-time multiplayer reward and hides both reward labels; StartGame calls it before
    /// setting PlayedInMultiplayer.
    /// </summary>
    private void AddPointsForFirstPlayMP()
    {
        Points += multiplayerBirb;
        mpBirbTxt1.transform.parent.gameObject.SetActive(false);
        mpBirbTxt2.transform.parent.gameObject.SetActive(false);
    }

    /// <summary>
    /// Shows the "after" icon when there is no reward to earn or it has already been earned.
    /// </summary>
    private void UpdateFbTwIcon()
    {
        if (fbBirb == 0 || IsLiked())
        {
            fbIconBeforeLiked.SetActive(false);
            fbIconAfterLiked.SetActive(true);
        }
        else
        {
            fbIconBeforeLiked.SetActive(true);
            fbIconAfterLiked.SetActive(false);
        }

        if (twBirb == 0 || IsFollowed())
        {
            twitterIconBeforeLiked.SetActive(false);
            twitterIconAfterLiked.SetActive(true);
        }
        else
        {
            twitterIconBeforeLiked.SetActive(true);
            twitterIconAfterLiked.SetActive(false);
        }
    }

    /// <summary>
    /// Unity passes true when the app goes to the background and false when it returns. Nothing
    /// happens while the game-over popup is up or a CashPlay game is running. Returning during a
    /// run pauses it, and returning to the menu refreshes the main buttons.
    /// </summary>
    private void OnApplicationPause(bool pause)
    {
        if (gameOverPopup.show || PluginManager.CashPlayIsGameInProgress())
        {
            return;
        }

        if (!pause && currentState == State.game)
        {
            SetPause(true);
        }

        if (!pause && currentState == State.mainMenu)
        {
            UpdateMainButtons();
        }

        // Social rewards are granted only if the player came back more than 5 s after the link was
        // opened: opened at 100 s and back at 107 s pays, back at 103 s does not. Both wait flags
        // are cleared on any return, and a like wins if both were pending.
        if (waitForLike || waitForFollow)
        {
            if (!pause)
            {
                leftApp = true;
                if (waitForLikeFollowTime + 5f < Time.realtimeSinceStartup)
                {
                    if (waitForLike)
                    {
                        Like();
                    }
                    else if (waitForFollow)
                    {
                        Follow();
                    }
                }
                waitForLike = false;
                waitForFollow = false;
            }
        }
    }

    /// <summary>
    /// The key is "etar" plus the app version read from PlistAndAppVerReader, with -1 meaning
    /// absent. A new app version therefore reads as not rated.
    /// </summary>
    public bool IsRated()
    {
        if (PlayerPrefs.GetInt("etar" + PlistAndAppVerReader.GetAppVersion(), -1) == -1)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Pays rateBirb and refreshes the rate buttons half a second later. The rated flag is stored
    /// only when the reward is non-zero.
    /// </summary>
    public void Rated()
    {
        if (IsRated())
        {
            return;
        }

        Instance.Points += rateBirb;
        Invoke("UpdateRateButtons", 0.5f);
        if (rateBirb != 0)
        {
            PlayerPrefs.SetInt("etar" + PlistAndAppVerReader.GetAppVersion(), 0);
        }
        SwitchSocialButton();
    }

    /// <summary>
    /// Covers the screen with the white plane and hides icon ads and the banner. Outside the shop
    /// it asks PluginsBinding to show icons again after rating.
    /// </summary>
    public void OpenedRate()
    {
        if (!Instance.shopEnabled)
        {
            PluginsBinding.Instance.showIconsAfterRate = true;
        }
        Instance.whitePlaneAnim.Show();
        PluginsBinding.Instance.HideAllIconAds(0.2f);
        PluginsBinding.Instance.HideBanner();
    }

    /// <summary>
    /// The pack is chosen from the amount passed in: what the price lacks beyond the points held.
    /// </summary>
    public void MissingMoney(int missingMoney)
    {
        // Tiers: up to 1000 buys the small pack, up to 5000 the medium, up to 10000 the big, and
        // anything above that the mega. A 2000 bird with 500 coins passes 1500 and gets the medium
        // pack.
        if (missingMoney <= 1000)
        {
            PluginsBinding.Instance.BuyProduct(ProductName.SmallDiamondPack);
        }
        else if (missingMoney <= 5000)
        {
            PluginsBinding.Instance.BuyProduct(ProductName.MediumDiamondPack);
        }
        else if (missingMoney <= 10000)
        {
            PluginsBinding.Instance.BuyProduct(ProductName.BigDiamondPack);
        }
        else
        {
            PluginsBinding.Instance.BuyProduct(ProductName.MegaDiamondPack);
        }
    }

    /// <summary>
    /// Polls once per fixed step until switching clears, then replays the request. The waiting flag
    /// drops duplicate waiters.
    /// </summary>
    private IEnumerator WaitForEndSwitching(State state)
    {
        if (waiting)
        {
            yield break;
        }

        waiting = true;
        while (switching)
        {
            yield return new WaitForFixedUpdate();
        }
        waiting = false;
        SwitchBoard(state);
    }

    /// <summary>
    /// The single entry point for changing boards. It sets switching, records the state, stops
    /// every coroutine on this component and starts the camera animation that will clear switching
    /// again.
    /// </summary>
    public void SwitchBoard(State toState)
    {
        if (Logger.DEBUG)
        {
            Debug.LogWarning("SwitchBoard: toState = " + toState
                + ", currentState = " + currentState
                + ", switching = " + switching
                + ", waiting = " + waiting);
        }

        // While a switch is running, a request for the game board is queued through
        // WaitForEndSwitching, and a request for the menu is dropped.
        if (switching)
        {
            if (Application.isEditor)
            {
                Debug.LogWarning("switching");
            }
            if (toState == State.game)
            {
                StartCoroutine(WaitForEndSwitching(toState));
            }
            return;
        }

        switching = true;
        currentState = toState;
        // This also stops the social link, down bar, banner, tutorial and countdown coroutines, so
        // any of them running at this moment is cut short.
        StopAllCoroutines();

        switch (currentState)
        {
            case State.game:
                Application.targetFrameRate = 60;
                // Multiplayer runs are not played in easy mode: it is toggled off through
                // SwitchEasyMode, and the flag records that it had been on.
                if (gameMode == GameMode.multiplayer && EasyMode)
                {
                    backToEasyModeOnBackFromMulitplayer = true;
                    SwitchEasyMode();
                }
                DisableSettings();
                DisableBirdsShop();
                DisableCoinsShop();
                if (gameMode == GameMode.single)
                {
                    // Push messages may not start a game during a single-player run; the menu
                    // branch allows them again.
                    AMPWFHandler.AllowPushStartsGame(false);
                }
                PluginsBinding.Instance.HideAllIconAds(0.2f);
                counterGuiAnim.Hide();
                StartCoroutine(AnimCameraToGame(gameCameraSize));
                // Enabling the component turns on Update. StartGame runs here, after the zoom
                // coroutine has started, so play begins while the camera is still zooming.
                enabled = true;
                StartGame();
                if (gameMode != GameMode.cashPlay)
                {
                    pauseButton.Show();
                }
                pauseButtonSpriteAnim.Show();
                PluginManager.SetGameState(PMGameState.gameplay);
                break;

            case State.mainMenu:
                Application.targetFrameRate = 30;
                UpdateMainButtons();
                UpdateMainMenuMiddleButtonController();
                if (gameMode == GameMode.single)
                {
                    AMPWFHandler.AllowPushStartsGame(true);
                }
                counterGuiAnim.Show();
                StartCoroutine(AnimCameraToMenu(menuCameraSize));
                // Disabling the component stops Update, so the bird gets no input or velocity
                // while the menu is shown.
                enabled = false;
                pauseButton.Hide();
                pauseButtonSpriteAnim.Hide();
                PluginManager.SetGameState(PMGameState.main_menu);
                break;
        }
    }

    /// <summary>
    /// Skips the menu animation for CashPlay. It snaps the camera to its start position and size,
    /// restores the player's bird, reports scores, and clears both switching and
    /// ButtonManager.disableButtons.
    /// </summary>
    private void EnableMenuImmediatelyInCashPlay()
    {
        Debug.Log("EnableMenuImmediatelyInCashPlay");
        cameraTrans.position = cameraStartPos;
        GetComponent<Camera>().orthographicSize = menuCameraSize;
        RestoreBirdAfterCashPlay();
        ReportScores();
        switching = false;
        ButtonManager.disableButtons = false;
    }

    /// <summary>
    /// Adds fixedDeltaTime to the lerp factor on each fixed step, so with the default 0.02 the zoom
    /// takes 50 steps (about one second). The loop can overshoot 1, which Mathf.Lerp clamps, and
    /// switching clears at the end.
    /// </summary>
    private IEnumerator AnimCameraToGame(float toSize)
    {
        float lerpFactor = 0f;
        float fromSize = GetComponent<Camera>().orthographicSize;
        do
        {
            lerpFactor += Time.fixedDeltaTime;
            GetComponent<Camera>().orthographicSize = Mathf.Lerp(fromSize, toSize, lerpFactor);
            yield return new WaitForFixedUpdate();
        } while (lerpFactor < 1f);
        switching = false;
    }

    /// <summary>
    /// Scrolls the camera down from the height reached to its start while zooming back to menu
    /// size. It then picks between the shop tutorial, the multiplayer reminder and end-of-game ads,
    /// reports scores and re-enables the menu. switching stays true until the scores are reported.
    /// </summary>
    private IEnumerator AnimCameraToMenu(float toSize)
    {
        float fromHeight = cameraTrans.position.y;
        float lerpFactor = 0f;
        float fromSize = GetComponent<Camera>().orthographicSize;
        // The first downward step is half a unit per floor reached: floor 20 moves 10 units per
        // fixed step. The step grows by fixedDeltaTime each step while the camera is above 10% of
        // its start height, then eases toward -0.4.
        Vector3 translateVector = new Vector3(0f, -reachedFloor * 0.5f, 0f);
        // Decided before the camera moves. It holds when the tutorial pref is still on, bird 1 is
        // locked and the coins already cover bird 1's price.
        bool showShopTutorial = CanShowShopTutorial() && points >= birdsPrices[1] && !GetButtonState(1);

        do
        {
            // The zoom runs twice as fast as on the way in (about half a second at a 0.02 fixed
            // step), and only while the camera is below y 100.
            if (lerpFactor < 1f && cameraTrans.position.y < 100f)
            {
                lerpFactor += Time.fixedDeltaTime * 2f;
                GetComponent<Camera>().orthographicSize = Mathf.Lerp(fromSize, toSize, lerpFactor);
            }

            if (cameraTrans.position.y > 0f)
            {
                cameraTrans.Translate(translateVector);
                if (cameraTrans.position.y > fromHeight * 0.1f)
                {
                    translateVector.y -= Time.fixedDeltaTime;
                }
                else
                {
                    translateVector.y = Mathf.Lerp(translateVector.y, -0.4f, Time.deltaTime * 6f);
                }
            }
            else if (cameraTrans.position.y != 0f)
            {
                cameraTrans.position = cameraStartPos;
            }

            yield return new WaitForFixedUpdate();
        } while (cameraTrans.position.y > 0f || lerpFactor < 1f);

        cameraTrans.position = cameraStartPos;
        ChangeGameColor(0);

        yield return new WaitForSeconds(0.1f);

        // End-of-game ads are shown only if neither the tutorial nor the multiplayer reminder
        // takes the screen. Single player also gets icon ads, and CashPlay gets none.
        if (!showShopTutorial)
        {
            multiplayerReminderPopup.TryShow();
            if (!multiplayerReminderPopup.show)
            {
                switch (gameMode)
                {
                    case GameMode.single:
                        PluginsBinding.Instance.ShowMainIconAds(1f);
                        PluginsBinding.Instance.ShowGameEndAd();
                        break;
                    case GameMode.multiplayer:
                        PluginsBinding.Instance.ShowGameEndAd();
                        break;
                    case GameMode.cashPlay:
                        break;
                }
            }
        }

        yield return new WaitForSeconds(0.1f);

        // Scores are reported only after the camera has landed, and switching clears right after.
        // A queued game cannot start before the report is sent.
        ReportScores();
        switching = false;

        mainMenuElements[2].Show();
        mainMenuElements[5].Show();
        mainMenuElements[6].Show();
        mainMenuSpriteElements[2].Show();
        mainMenuSpriteElements[3].Show();

        // The first return from a game outside review mode turns on the share and down bar
        // buttons.
        if (!enableShareButtons && !PluginsBinding.Instance.IsInReview())
        {
            enableShareButtons = true;
            ShowDownBar();
        }

        if (gameMode == GameMode.single && showShopTutorial)
        {
            StartCoroutine(ShopTutorialAnim());
        }

        yield return new WaitForSeconds(0.1f);

        UpdateMainButtons();
        // Menu navigation is enabled only when no tutorial or reminder popup is covering it.
        if (!showShopTutorial && !multiplayerReminderPopup.show)
        {
            NavigationController.Instance.EnableWindow(NavigationController.WindowType.mainMenu);
        }
    }

    private void ShowDownBar()
    {
        if (!PluginsBinding.Instance.IsInReview())
        {
            StopCoroutine("ShowDownBarCor");
            StartCoroutine("ShowDownBarCor");
        }
    }

    /// <summary>
    /// Waits in 0.2 s steps until both the shop and settings are closed. It then shows the down
    /// bar, plus the share and more-games entries when the remote flags allow them.
    /// </summary>
    private IEnumerator ShowDownBarCor()
    {
        while (shopEnabled || settingsEnabled)
        {
            yield return new WaitForSeconds(0.2f);
        }

        mainMenuElements[2].Show();
        settingsFixPosGuiAnim.Show();
        gcFixPosGuiAnim.Show();

        if (showShareButton)
        {
            mainMenuElements[3].Show();
            mainMenuElements[3].gameObject.SetActive(true);
        }

        if (PluginManager.IsFunctionalityEnable(PMFunctionality.more_games))
        {
            mainMenuElements[4].Show();
            mainMenuElements[4].gameObject.SetActive(true);
        }

        mainMenuSpriteElements[5].gameObject.SetActive(true);
        mainMenuSpriteElements[5].Show();
    }

    public GameObject[] shareScreenshotBirds;

    #region unity methods

    void Awake()
    {
        UnityEngine.Plugin.Utils.fklw();
        // Loaded in Awake so that Start and PMIsReady, which both branch on it, always see the
        // saved value.
        firstGamePlayed = PlayerPrefs.GetInt("firstGamePlayed", 0) == 1;
        gameMode = GameMode.single;
        enableShareButtons = false;
        cameraTrans = GetComponent<Camera>().transform;
        // A zero count hides the challenge badge until PluginsBinding reports real counts.
        SetChallangesCountNotification(0);
		// The ghost indicator starts hidden with its default icon off; StartGame turns it on only
		// for challenged games that have ghost data.
		ghostindicatorLabel = ghostindicator.GetComponentInChildren<exSpriteFont>();
		defaultGhostIco = this.ghostindicator.GetComponent<exSprite>();
		defaultGhostIco.enabled = false;
		ghostindicator.gameObject.SetActive(false);
		ghostindicatorTargetPosition = new Vector3(0.0f, 20.0f, 10.0f);
    }

    /// <summary>
    /// Hides the rate button and shows the star when there is no reward, the current version is
    /// already rated, or review mode is on. Otherwise it hides the star and activates every
    /// rateButtonIfNotRated object.
    /// </summary>
    private void UpdateRateButtons()
    {
        if (Logger.DEBUG)
        {
            Debug.Log("UpdateRateButtons: IsRated() = "
                + IsRated() + ", PluginsBinding.Instance.IsInReview() = "
                + PluginsBinding.Instance.IsInReview());
        }

        if (rateBirb == 0 || IsRated() || PluginsBinding.Instance.IsInReview())
        {
            rateMeButtonObject.SetActive(false);
            rateStarIco.enabled = true;

            for (int i = 0; i < rateButtonIfNotRated.Length; i++)
            {
                rateButtonIfNotRated[i].SetActive(false);
            }
        }
        else
        {
            rateStarIco.enabled = false;

            for (int i = 0; i < rateButtonIfNotRated.Length; i++)
            {
                rateButtonIfNotRated[i].SetActive(true);
            }
        }
    }

    #region waiting for PM is ready handling
    public MainMenuMiddleButtonController mainMenuMiddleButtonController;
    private bool firstGamePlayed = false;

    /// <summary>
    /// Checked in priority order. Before the first game only the shops show. Review mode shows
    /// shops and rate, SHOW_VIDEO_IN_MAIN_MENU shows all buttons, and anything else shows shops and
    /// rate.
    /// </summary>
    private void UpdateMainMenuMiddleButtonController()
    {
        if (!firstGamePlayed)
        {
            mainMenuMiddleButtonController.SetButtonMode(MainMenuMiddleButtonController.Mode.shops);
        }
        else if (PluginsBinding.Instance.IsInReview())
        {
            mainMenuMiddleButtonController.SetButtonMode(MainMenuMiddleButtonController.Mode.shopsRate);
        }
        else if (showMainMenuVideoButton)
        {
            mainMenuMiddleButtonController.SetButtonMode(MainMenuMiddleButtonController.Mode.all);
        }
        else
        {
            mainMenuMiddleButtonController.SetButtonMode(MainMenuMiddleButtonController.Mode.shopsRate);
        }
    }
    #endregion

    #region Launch Game methods

    void Start()
    {
        // Resets time scale on scene load, which matters after Update reloads the level with five
        // touches.
        Time.timeScale = 1f;
        UpdateLoadGameButtonState(false);

        // Both handlers only relabel the push notification button; OnDestroy removes them again.
        PushNotificationsAndroid.OnRegisteredForPushNotificationsEvent += SetNotificationButtonOnAndroidOn;
        PushNotificationsAndroid.OnUnRegisteredForPushNotificationsEvent += SetNotificationButtonOnAndroidOff;

        if (!PluginManager.IsFunctionalityEnable(PMFunctionality.game_center))
            for (int i = 0; i < gcButtons.Length; i++)
                gcButtons[i].SetActive(false);
        // `GamesPlayed = GamesPlayed` reads the saved value through the lazy getter and writes it
        // back through the setter, which fills the label. The same is done for the best floor.
        if (firstGamePlayed)
        {
            enableShareButtons = true;
            mainMenuElements[2].Show();
            GamesPlayed = GamesPlayed;
            BestFloorReached = BestFloorReached;
            reachedFloor = PlayerPrefs.GetInt("lastReachedFloor", 0);
            lastGameCounter.text = "Floor reached: " + reachedFloor;
            screenshotTxt.text = "floor " + reachedFloor;
        }
        else
        {
            // On a fresh install the down bar and the settings and game center buttons stay hidden
            // until a game has been played.
            mainMenuSpriteElements[5].gameObject.SetActive(false);
            settingsFixPosGuiAnim.Hide();
            gcFixPosGuiAnim.Hide();
        }

        challangeAFriendButtonObject.SetActive(false);
        UpdateMainButtons();

        for (int i = 0; i < birdsPrices.Length; i++)
        {
            if (birdPricesInShop[i])
                birdPricesInShop[i].text = birdsPrices[i].ToString("N0");
        }
        Input.multiTouchEnabled = false;

        // Menu button parents are snapped to the world origin before the menu is first shown.
        for (int i = 0; i < menuButtonsParents.Length; i++)
            menuButtonsParents[i].position = Vector3.zero;

        shopTutorialObject.SetActive(false);

        GetComponent<Camera>().orthographicSize = menuCameraSize;
        currentState = State.mainMenu;
        // Captured after the camera size is set; every later return to the menu restores this
        // position.
        cameraStartPos = cameraTrans.position;
        cameraTargetPosition = cameraStartPos;

        // Restores the bird used last, defaulting to id 0.
        EnableBird(PlayerPrefs.GetInt("lastUsedBird", 0));

        SoundManager.Instance.sfx = (PlayerPrefs.GetInt("sfx", 1) == 1);
        SoundManager.Instance.music = (PlayerPrefs.GetInt("music", 1) == 1);
        soundOFF.enabled = !SoundManager.Instance.sfx;
        soundPauseOFF.enabled = !SoundManager.Instance.sfx;

        // Bird 0 is always shown unlocked; the others follow their saved flags.
        for (int i = 0; i < shopBirdButtonLocks.Length; i++)
        {
            if (i == 0)
                SetButtonState(i, true);
            else
                SetButtonState(i, GetButtonState(i));
        }

        deadAnim = this.deadAnimTrans.GetComponent<exSpriteAnimation>();
        deadAnimSprite = this.deadAnimTrans.GetComponent<exSprite>();
        deadAnimSprite.enabled = false;
        enabled = false; //wlaczy sie w switch boardzie

        for (int i = 0; i < parentsToZeroPos.Length; i++)
        {
            parentsToZeroPos[i].position = new Vector3(0.0f, parentsToZeroPos[i].position.y, parentsToZeroPos[i].position.z);
        }

        // HasKey must be checked before Points is assigned below. The Points setter writes the
        // "points" key and would make every launch look like a repeat one.
        if (!PlayerPrefs.HasKey("points"))
        {
            PluginsBinding.Instance.loadGameOnFirstStart = true;
            if (Logger.DEBUG)
            {
                Debug.LogWarning("PIERWSZE URUCHOMIENIE APPKI NA URZADZENIU !!");
            }
        }

        Points = PlayerPrefs.GetInt("points", 0); // UWAGA - !!! ZAWSZE TUTAJ !!! - PO sprawdzeniu !!!				
        adsRemoved = false;
        // adsRemoved is taken from PlayerPrefs here, and PMIsReady later uses it to block every
        // ad.
        if (NoAds())
        {
            adsRemoved = true;
            PluginsBinding.Instance.adsRemoved = true;
        }

        if (AMPWFManager.Instance != null && AMPWFManager.Instance.isAmpwfInitialized)
        {
            multiplayerIsInitialized = true;
        }

        // If the plugin manager is already ready, PMIsReady runs now; the event subscription
        // covers a manager that becomes ready later.
        if (PluginManager.IsPluginManagerReady)
        {
            PMIsReady();
        }

        PluginManager.PluginManagerIsReadyEvent += PMIsReady;

        // Fallback timeout for removing the launch white plane: 1 s in the editor and 3 s on
        // devices. PMIsReady shortens it to 0.25 s once remote data has arrived.
        if (Application.isEditor)
        {
            Invoke("DisableWhitePlane", 1f);
        }
        else
        {
            Invoke("DisableWhitePlane", 3f);
            Debug.LogWarning("Invoke (DisableWhitePlane, 3f)");
        }

        // The child of each ghost bird is detached to sibling level and both are deactivated. This
        // lets EnableGhostBirdX show the child where its ghost was.
        ghostPlayerBirdsX = new GameObject[ghostPlayerBirds.Length];
        for (int i = 0; i < ghostPlayerBirds.Length; i++)
        {
            ghostPlayerBirdsX[i] = ghostPlayerBirds[i].transform.GetChild(0).gameObject;
            ghostPlayerBirdsX[i].transform.parent = ghostPlayerBirds[i].transform.parent;
            ghostPlayerBirds[i].SetActive(false);
            ghostPlayerBirdsX[i].SetActive(false);
        }

        // Players who have already played multiplayer never see the first-play reward labels.
        if (PlayedInMultiplayer)
        {
            mpBirbTxt1.transform.parent.gameObject.SetActive(false);
            mpBirbTxt2.transform.parent.gameObject.SetActive(false);
        }

        UpdateFbTwIcon();
        UpdateRateButtons();
    }

    void OnDestroy()
    {
        // Removes every static event handler added in Start, so the destroyed component is no
        // longer called.
        PluginManager.PluginManagerIsReadyEvent -= PMIsReady;
        PushNotificationsAndroid.OnRegisteredForPushNotificationsEvent -= SetNotificationButtonOnAndroidOn;
        PushNotificationsAndroid.OnUnRegisteredForPushNotificationsEvent -= SetNotificationButtonOnAndroidOff;
        instance = null;
    }

    #endregion Launch Game methods

    public void ChallangeAFriend()
    {
        // Any exception from PluginsBinding.ChallangeAFriend is caught and only its message is
        // logged.
        try
        {
            PluginsBinding.Instance.ChallangeAFriend();
        }
        catch (System.Exception exc)
        {
            Logger.Log("Logged out fb");
            Logger.Log(exc.Message);
        }
    }

    /// <summary>
    /// Runs once per playback because it unsubscribes itself. It swaps the first active ghost bird
    /// for its detached child at the same position and scale and removes the ghost bubble.
    /// </summary>
    public void EnableGhostBirdX()
    {
        BubbleManager.Instance.DisableGhostBubble();
        ghostPlayer.OnPlaybackStop -= EnableGhostBirdX;
        for (int i = 0; i < ghostPlayerBirds.Length; i++)
            if (ghostPlayerBirds[i].activeSelf && ghostPlayerBirdsX[i])
            {
                ghostPlayerBirds[i].SetActive(false);
                ghostPlayerBirdsX[i].transform.position = ghostPlayerBirds[i].transform.position;
                ghostPlayerBirdsX[i].transform.localScale = ghostPlayerBirds[i].transform.localScale;
                ghostPlayerBirdsX[i].SetActive(true);
                break;
            }
    }

    /// <summary>
    /// True only when logged in to AMPWF, multiplayer has been played before, review mode is off
    /// and the device has a network connection.
    /// </summary>
    private bool CanShowChallangeAFriendButton()
    {
        Debug.LogWarning("====== CanShowChallangeAFriendButton: " + (
            AMPWFHandler.IsLoggedIn()
            && PlayedInMultiplayer
            && !PluginsBinding.Instance.IsInReview()
            && Application.internetReachability != NetworkReachability.NotReachable)
            + "\nAMPWFHandler.IsLoggedIn() = " 
            + AMPWFHandler.IsLoggedIn() + "\n");

		return AMPWFHandler.IsLoggedIn() 
			&& PlayedInMultiplayer 
            && !PluginsBinding.Instance.IsInReview() 
			&& Application.internetReachability != NetworkReachability.NotReachable;
	}
	
	public MultiplayerNoConnectionPopup multiplayerNoConnectionPopup;
	
	/// <summary>
	/// Returns true when it showed the no-connection popup, meaning the caller must not start
	/// multiplayer. It returns false when multiplayer is initialised and the network is reachable.
	/// </summary>
	public bool TryShowMultiplayerPopup()
    {
        Debug.Log("TryShowMultiplayerPopup: multiplayerIsInitialized = " 
            + multiplayerIsInitialized + ", Application.internetReachability = " 
            + Application.internetReachability);

		if (!multiplayerIsInitialized
            || Application.internetReachability == NetworkReachability.NotReachable)
		{
			multiplayerNoConnectionPopup.Show();
			return true;
		}
		return false;
	}
	
	public Transform modeButtonTrans;
	public Transform singlePlayerButtonTrans;
	
	private bool lastMultiplayerButtonOnState = true;
	
	/// <summary>
	/// Shows or hides the multiplayer and challenge buttons and moves the other two buttons to
	/// match. With multiplayer on they sit at x ±6.06 with scale 1; with it off they sit at ±3.05
	/// with scale 1.3.
	/// </summary>
	private void SetMultiplayerButtonOn(bool state)
	{
		challangeAFriendButtonObject.SetActive(state && CanShowChallangeAFriendButton());
		if (Logger.DEBUG)
		{
			Debug.LogWarning("challangeAFriendButtonObject setActive: " + (state && AMPWFHandler.IsLoggedIn() && PlayedInMultiplayer) 
			                 + "\nstate = " + state
			                 + ", AMPWFHandler.IsLoggedIn() = " + AMPWFHandler.IsLoggedIn() 
			                 + ", PlayedInMultiplayer = " + PlayedInMultiplayer
			                 + "\nIsInReview() = " + PluginsBinding.Instance.IsInReview());
		}
        buttonMultiPlayer.SetActive(state);
		
		// Transforms are rewritten only when the state changes. Because the last state starts as
		// true, the first "on" call keeps the layout set in the scene.
		if (lastMultiplayerButtonOnState == state)
		{
			return;
		}
		lastMultiplayerButtonOnState = state;
		
		if (state)
		{
			modeButtonTrans.localPosition = new Vector3(-6.06f, -0.35f, 1f);
			modeButtonTrans.localScale = new Vector3(1f, 1f, 1f);
			
			singlePlayerButtonTrans.localPosition = new Vector3(6.06f, -0.35f, 1f);
			singlePlayerButtonTrans.localScale = new Vector3(1f, 1f, 1f);
		}
		else
		{
			modeButtonTrans.localPosition = new Vector3(-3.05f, -0.35f, 1f);
			modeButtonTrans.localScale = new Vector3(1.3f, 1.3f, 1.3f);
			
			singlePlayerButtonTrans.localPosition = new Vector3(3.05f, -0.35f, 1f);
			singlePlayerButtonTrans.localScale = new Vector3(1.3f, 1.3f, 1.3f);
		}
		
	}
	
	/// <summary>
	/// No network, or a plugin manager that is not ready, always hides multiplayer. Otherwise it
	/// needs both initialisation and the ENABLE_MULTIPLAYER flag, and only then are challenge
	/// counts fetched.
	/// </summary>
	public void UpdateMainButtons()
    {
		if (Logger.DEBUG || Application.isEditor)
        {
			Debug.Log(
                "UpdateMainButtons: " 
                + Application.internetReachability 
                + ", PluginsBinding.PluginManagerIsReady = " + PluginsBinding.PluginManagerIsReady 
                + ", multiplayerIsInitialized = " + multiplayerIsInitialized
                + ", allowMultiPlayerButton = " + multiplayerEnabled
                + ", allowCashPlayButton = " + allowCashPlayButton
                );
		}
		
		if (Application.internetReachability == NetworkReachability.NotReachable)
        {
			SetMultiplayerButtonOn(false);
		}
        else
        {
			if (PluginsBinding.PluginManagerIsReady)
            {
				if (multiplayerIsInitialized && multiplayerEnabled)
                {
					SetMultiplayerButtonOn(true);
				}
                else
                {
					SetMultiplayerButtonOn(false);
				}
				
				UpdateVideoButtonInMainMenu();
				
				if (multiplayerEnabled)
					PluginsBinding.Instance.GetChallengeCounts();
			}
            else
            {
				SetMultiplayerButtonOn(false);
			}
		}
	}
	
	public GameObject buttonMultiPlayer;
	public GameObject buttonVideoInMainMenu;

	public GuiAnim videoPopupAnim;
	public exSpriteFont videoPopupTxt;

	public VideoRewardMode myVideoRewardMode;
	public enum VideoRewardMode
	{
		CONSTANT,
		INCREASING
	}

    private bool showMainMenuVideoIncreaseNotification = false;

    public exSpriteFont rateBirbTxt;
    public exSpriteFont fbBirbTxt;
    public exSpriteFont twitterBirbTxt;
    public exSpriteFont videoForCoinsTxt;
    public exSpriteFont mpBirbTxt1;
    public exSpriteFont mpBirbTxt2;

    public GameObject[] soloPlayObjects;
    public GameObject[] multiplayerObjects;
    public ObserverCollider bigPlayButton;

    public LevelDataStruct[] gameData;
    public int gameSeed;
    private bool ghostRecorderEnabled;

    private string videoPreString = "Watch another\nvideo for ";
    private string lastGhostRecorderData = string.Empty;

    public void UpdateVideoButtonInMainMenu()
    {
	}
	
	/// <summary>
	/// Missing or empty parameters count as false. The comparison is case-insensitive, so "yes",
	/// "Yes" and "TRUE" are all true.
	/// </summary>
	private bool CheckRemoteBoolParameterValue(string key)
    {
		string value = PluginManager.GetRemoteParameter(key);
		if (string.IsNullOrEmpty(value))
        {
			return false;
		}
		
		value = value.ToUpper();
		
		return (value == "TRUE" || value == "YES");
	}
	
	private bool allowCashPlayButton;
	public bool multiplayerEnabled;
	
	/// <summary>
	/// Applies everything that depends on the plugin manager or remote parameters. It runs from
	/// Start when the manager is already ready, and otherwise from PluginManagerIsReadyEvent.
	/// </summary>
	private void PMIsReady()
    {
		GalmeLorLibrary.EditorLog("PMIsReady");
		UpdateNotificationButtonOnAndroid();

        // Players who bought ad removal get every ad blocked. Others get the app-start ad unless
        // the Aidem prompt was shown, and always get the banner.
        if (adsRemoved)
            PluginManager.BlockAllAds();
        else
        {
            if (!PluginsBinding.Instance.ShowAidemPrompt())
                PluginsBinding.Instance.ShowAppStartAd();
            PluginsBinding.Instance.ShowBanner(0f);
        }
		
        // Each device is put once at random, 50/50, into CONSTANT or INCREASING video rewards and
        // keeps that mode in PlayerPrefs. The editor always uses INCREASING.
        if (UnityEngine.Application.isEditor)
        {
            myVideoRewardMode = VideoRewardMode.INCREASING;
        }
        else
        {
            if (PlayerPrefs.GetInt("videoRewardMode", -1) == -1)
            {
                if (UnityEngine.Random.Range(0f, 1f) < 0.5f)
                {
                    PlayerPrefs.SetInt("videoRewardMode", (int)(VideoRewardMode.CONSTANT));
                }
                else
                {
                    PlayerPrefs.SetInt("videoRewardMode", (int)(VideoRewardMode.INCREASING));
                }
            }
            myVideoRewardMode = (VideoRewardMode)(PlayerPrefs.GetInt("videoRewardMode", -1));
        }


        // Remote data is in, so the white plane comes off after 0.25 s instead of waiting for the
        // launch fallback.
        CancelInvoke("DisableWhitePlane");
        Invoke("DisableWhitePlane", 0.25f);
        Debug.LogWarning("CancelInvoke (DisableWhitePlane); Invoke (DisableWhitePlane, 0.25f)");
		

        // These flags are read only here, so they keep their values until the next time the plugin
        // manager becomes ready.
        allowCashPlayButton = CheckRemoteBoolParameterValue("ENABLE_CASHPLAY");
        multiplayerEnabled = CheckRemoteBoolParameterValue("ENABLE_MULTIPLAYER");

        showShareButton = CheckRemoteBoolParameterValue("SHOW_SHARE_IN_MAIN_MENU");
        showMainMenuVideoButton = CheckRemoteBoolParameterValue("SHOW_VIDEO_IN_MAIN_MENU");
        showMainMenuVideoIncreaseNotification = CheckRemoteBoolParameterValue("ENABLE_VIDEO_INCREASE_REWARD_NOTIFICATION");

        allowExitFromGameOverPopup = CheckRemoteBoolParameterValue("ENABLE_EXIT_BUTTON_ON_GAMEOVER_POPUP");
        UpdateMainButtons();
		
		shareTxt = PluginManager.GetRemoteParameter("AMPWF_SHARE_SCORE_MESSAGE") ?? string.Empty;
        shareTitleString = PluginManager.GetRemoteParameter("AMPWF_SHARE_TITLE");
		
		// A parameter that does not parse as an int gives no reward.
		if (!int.TryParse(PluginManager.GetRemoteParameter("REWARD_FB"), out fbBirb))
        {
			fbBirb = 0;
		}
		
		if (!int.TryParse(PluginManager.GetRemoteParameter("REWARD_TWITTER"), out twBirb))
        {
			twBirb = 0;
		}

        if (!int.TryParse(PluginManager.GetRemoteParameter("REWARD_RATE"), out rateBirb))
        {
            rateBirb = 0;
        }

		// Review mode zeroes all social rewards after parsing, which also hides their reward
		// paths.
		if (PluginManager.IsInReview())
        {
			fbBirb = 0;
			twBirb = 0;
			rateBirb = 0;
		}
		
		// "10,20,30" becomes [10, 20, 30]. A missing parameter gives a single reward of 10, and an
		// element that is not an int makes int.Parse throw.
		string videoRewardsValues = PluginManager.GetRemoteParameter("REWARD_VIDEOFORCOINS_VALUES");
		if (string.IsNullOrEmpty(videoRewardsValues))
        {
			videoCoinsRewards = new int[1];
			videoCoinsRewards[0] = 10;
		}
        else
        {
			string[] elements = videoRewardsValues.Split(',');
			videoCoinsRewards = new int[elements.Length];
			for (int i = 0; i < videoCoinsRewards.Length; i++)
            {
				videoCoinsRewards[i] = int.Parse (elements[i]);
			}
		}
		
		// Every time remote data is applied, the video payouts restart from the first value.
		videoForCoinsRewardsIndex = 0;
		
			fbBirbTxt.text = "+" + fbBirb;
			twitterBirbTxt.text = "+" + twBirb;
			rateBirbTxt.text = "+" + rateBirb;
			videoForCoinsTxt.text = "+" + videoCoinsRewards[videoForCoinsRewardsIndex];
		
		// The first-multiplayer reward is set up only for players who have never played
		// multiplayer; zero hides both labels.
		if (PlayedInMultiplayer == false)
		{
			if(!int.TryParse(PluginManager.GetRemoteParameter("REWARD_MP"), out multiplayerBirb))
            {
				multiplayerBirb = 0;
			}
			if ( PluginManager.IsInReview() )
            {
				multiplayerBirb = 0;
			}
			
			if ( multiplayerBirb == 0 )
			{
				mpBirbTxt1.transform.parent.gameObject.SetActive(false);
				mpBirbTxt2.transform.parent.gameObject.SetActive(false);
			}
            else
            {
				mpBirbTxt1.text = "+" + multiplayerBirb;
				mpBirbTxt2.text = "+" + multiplayerBirb;
			}
		}
		
		if (multiplayerEnabled)
        {
			PluginsBinding.Instance.FirstChallangeCheck();
            AMPWFHandler.AllowPushStartsGame(true);
			challangeAFriendButtonObject.SetActive(CanShowChallangeAFriendButton());
		}
		
		UpdateRateButtons();
        UpdateFbTwIcon();

        if (Logger.DEBUG) {
            Debug.LogWarning("PMIsReady: allowMultiPlayerButton = "
                + multiplayerEnabled
                + ", IsInReview = " 
                + PluginsBinding.Instance.IsInReview());
        }
		
		UpdateMainMenuMiddleButtonController();


        if (firstGamePlayed)
        {
            enableShareButtons = true;
            ShowDownBar();
        }
        // Defaults of one save-me per game and two tries apply when the remote values do not
        // parse; both go straight to the game-over popup.
        int tmpSaveMeInOneGame = 1;
        int tmpSaveMeMaxTryNumber = 2;
        if (!int.TryParse(PluginManager.GetRemoteParameter("VIDEO_SAVE_ME_IN_ONE_GAME_COUNT"), out tmpSaveMeInOneGame))
        {
            tmpSaveMeInOneGame = 1;
        }
        if (!int.TryParse(PluginManager.GetRemoteParameter("VIDEO_SAVE_ME_MAX_TRY_NUMBER"), out tmpSaveMeMaxTryNumber))
        {
            tmpSaveMeMaxTryNumber = 2;
        }
        gameOverPopup.videoSaveInOneGameCount = tmpSaveMeInOneGame;
        gameOverPopup.videoSaveMaxTry = tmpSaveMeMaxTryNumber;

		if (!PluginManager.IsFunctionalityEnable(PMFunctionality.game_center))
			for (int i = 0; i < gcButtons.Length; i++)
				gcButtons[i].SetActive(false);

        // Slots 0..3 each take a "a;b;c" parameter split on ';'. A missing value or one with fewer
        // than three parts sets that slot to empty strings and "false".
        for (var i = 0; i < 4; ++i)
        {
            string rawCharacterData = PluginManager.GetRemoteParameter("CROSSPROMO_CHARACTER_" + i);

            if (string.IsNullOrEmpty(rawCharacterData))
                shopButtonsAndCrosspromoManager.InitCrosspromoCharacters(i, string.Empty, string.Empty, "false");
            else
            {
                var splittedCharacterData = rawCharacterData.Split(';');

                if (splittedCharacterData.Length >= 3)
                {
                    shopButtonsAndCrosspromoManager.InitCrosspromoCharacters(i, splittedCharacterData[0], splittedCharacterData[1], splittedCharacterData[2]);
                }
                else
                {
                    shopButtonsAndCrosspromoManager.InitCrosspromoCharacters(i, string.Empty, string.Empty, "false");
                }
            }
        }

        shopButtonsAndCrosspromoManager.UpdateCrosspromoButtons();
    }

	/// <summary>
	/// Relabels the button from the push plugin's current registration; nothing changes if no
	/// PushNotificationsAndroid is in the scene.
	/// </summary>
	public void UpdateNotificationButtonOnAndroid()
	{
		GameObject obj = GameObject.Find("PushNotificationButton");
		exSpriteFont txt = obj.GetComponentInChildren<exSpriteFont>();
		PushNotificationsAndroid goPush = GameObject.FindObjectOfType<PushNotificationsAndroid>();
		if (goPush != null)
		{
			if(goPush.isRegisteredForPushNotifications)
				txt.text = "Notifications On";
			else txt.text = "Notifications Off";
		}
	}

    /// <summary>
    /// Handler for the push plugin's registration event. It looks the button up by name each time
    /// and sets the "on" label.
    /// </summary>
    private void SetNotificationButtonOnAndroidOn(string token)
	{
		if (Logger.DEBUG)
		{
			PushNotificationsAndroid goPush = GameObject.FindObjectOfType<PushNotificationsAndroid>();
			Debug.LogWarning ("SetNotificationButtonOnAndroidOn, goPush.isRegisteredForPushNotifications = "+goPush.isRegisteredForPushNotifications);
		}
		GameObject obj = GameObject.Find("PushNotificationButton");
		exSpriteFont txt = obj.GetComponentInChildren<exSpriteFont>();
		txt.text = "Notifications On";	
	}
	
	private void SetNotificationButtonOnAndroidOff(string token)
	{
		if (Logger.DEBUG)
		{
			PushNotificationsAndroid goPush = GameObject.FindObjectOfType<PushNotificationsAndroid>();
			Debug.LogWarning ("SetNotificationButtonOnAndroidOff, goPush.isRegisteredForPushNotifications = "+goPush.isRegisteredForPushNotifications);
		}
		GameObject obj = GameObject.Find("PushNotificationButton");
		exSpriteFont txt = obj.GetComponentInChildren<exSpriteFont>();
		txt.text = "Notifications Off";
	}
	
	#region REWARDED VIDEO METHODS

	/// <summary>
	/// Pays the current video reward. In INCREASING mode with the notification flag on, it then
	/// advances to the next value and shows a popup about it, stopping at the last one. With [10,
	/// 20, 30] the payouts are 10, 20, 30, 30 and so on.
	/// </summary>
	public void AddCoinsForVideo()
    {
		Points += videoCoinsRewards[videoForCoinsRewardsIndex];
        if (myVideoRewardMode == VideoRewardMode.CONSTANT)
        {
            return;
        }
        if (showMainMenuVideoIncreaseNotification && videoForCoinsRewardsIndex < videoCoinsRewards.Length - 1)
        {
			videoForCoinsRewardsIndex += 1;
			videoPopupTxt.text = videoPreString + videoCoinsRewards [videoForCoinsRewardsIndex];
			videoForCoinsTxt.text = "+" + videoCoinsRewards [videoForCoinsRewardsIndex];
			videoPopupAnim.Show();
			PluginsBinding.Instance.HideAllIconAds(0.2f);
		}
	}
	
	public void HideVideoPopup()
	{
		videoPopupAnim.Hide();
	}
	#endregion
	
	/// <summary>
	/// Called once AMPWF finishes initialising, so the multiplayer button can appear without
	/// restarting.
	/// </summary>
	public void MultiplayerInitialized()
	{
		multiplayerIsInitialized = true;
		UpdateMainButtons();
	}
	
	public SpriteAnim whitePlaneAnim;
	public ObserverCollider whitePlaneCollider;

	/// <summary>
	/// The enabled collider doubles as a run-once flag: whichever scheduled call arrives first
	/// removes the plane and opens the main menu, and later calls do nothing.
	/// </summary>
	private void DisableWhitePlane()
	{
        Debug.LogWarning("DisableWhitePlane");
		if (whitePlaneCollider.enabled)
		{
			whitePlaneCollider.enabled = false;
			whitePlaneAnim.Hide();
			UpdateGCButtons();
			NavigationController.Instance.EnableWindow(NavigationController.WindowType.mainMenu);
		}
	}

	#region sound methods
	
	/// <summary>
	/// Toggles sound effects and mirrors the state on both the menu and pause icons and in
	/// PlayerPrefs "sfx".
	/// </summary>
	public void SwitchSfxState()
	{
		SoundManager.Instance.sfx = !SoundManager.Instance.sfx;
		soundOFF.enabled = !SoundManager.Instance.sfx;
		soundPauseOFF.enabled = !SoundManager.Instance.sfx;
		
		if (SoundManager.Instance.sfx)
		{
			PlayerPrefs.SetInt("sfx", 1);
		}
		else
		{
			PlayerPrefs.SetInt("sfx", 0);
		}
	}
	
	/// <summary>
	/// Persists the toggle in PlayerPrefs "music" and starts or stops the normal music at once.
	/// </summary>
	public void SwitchMusicState()
	{
		SoundManager.Instance.music = !SoundManager.Instance.music;
		
		if (SoundManager.Instance.music)
		{
			PlayerPrefs.SetInt("music", 1);
			SoundManager.Instance.Play(SoundManager.Music.normalMusic);			
		}
		else
		{
			PlayerPrefs.SetInt("music", 0);
			SoundManager.Instance.StopMusic();
		}
	}
	#endregion

	/// <summary>
	/// Prepares one run. It records the first game, unlocks input, picks or loads the seed for the
	/// current mode, generates the spike rows from that seed and resets floor and points. It then
	/// starts the bird and sets its first velocity.
	/// </summary>
	public void StartGame()
    {
		if (!firstGamePlayed)
        {
			firstGamePlayed = true;
			PlayerPrefs.SetInt("firstGamePlayed", 1);
		}
		allowInput = true;
		EventManager.Instance.LogEvent(EventManager.FlurryEvents.GAME_STARTED);
		quitGame = false;
        PluginsBinding.Instance.CancelShowMainMenuAd();

		// 10000 rows of left and right spike flags; rows 0..14 keep the default of no spikes.
		gameData = new LevelDataStruct[10000];
		int prevLeft = 0;
		int prevRight = 0;
		// Hides detached ghost birds left over from the last challenge.
		for (int i = 0; i < ghostPlayerBirdsX.Length; i++)
        {
			if (ghostPlayerBirdsX[i].activeSelf)
            {
				ghostPlayerBirdsX[i].SetActive(false);
			}
		}
		PluginsBinding.Instance.HideBanner();
		switch (gameMode)
        {
			case GameMode.single:				
				
				// A fresh random seed is drawn for every single-player run.
				gameSeed = UnityEngine.Random.Range (int.MinValue, int.MaxValue);
				PluginsBinding.Instance.ShowBanner(0f);

                // Ghost recording in single player happens only outside easy mode; ReportScores
                // attaches it to the highscore.
                if (!EasyMode)
                {
				    ghostRecorderEnabled = true;
                }

                if (Application.isEditor)
                {
                    ShowMPStartGameNotification("Playing single player\neditor test msg");
                }
				break;
			
			case GameMode.multiplayer:
			
				if (PlayedInMultiplayer == false)
				{
					AddPointsForFirstPlayMP();
					PlayedInMultiplayer = true;
				}
			
				// The challenge string is "seed;birdId", the same form ReportScores sends. An
				// unparsable seed is replaced by a random one and an unparsable bird id by 0.
				if (challenged)
				{
					int ghostBirdId = 0;
					if (string.IsNullOrEmpty(PluginsBinding.Instance.currentPrimaryData))
					{
						Debug.LogWarning ("error parse primary data: IsNullOrEmpty");
						gameSeed = UnityEngine.Random.Range (int.MinValue, int.MaxValue);
					}
					else
					{
						string[] data = PluginsBinding.Instance.currentPrimaryData.Split(';');
						if (data.Length < 2)
						{
							Debug.LogWarning ("error parse primary data: Split(';').Length<2");
						}
						else
						{
							if (!int.TryParse(data[0], out gameSeed))
							{
								Debug.LogWarning ("error parse primary data: gameSeed");
								gameSeed = UnityEngine.Random.Range (int.MinValue, int.MaxValue);
							}
							if (!int.TryParse(data[1], out ghostBirdId))
							{
								Debug.LogWarning ("error parse primary data: ghostBirdId");
								ghostBirdId = 0;
							}
						}
					}
					
					// Ghost playback needs the recorded path; without it only the seed is shared.
					if (!string.IsNullOrEmpty(PluginsBinding.Instance.currentAdditionalData))
					{
						// An out-of-range ghost bird id falls back to bird 0 so the arrays below
						// can be indexed.
						if (ghostBirdId >= ghostPlayerBirds.Length)
						{
							ghostBirdId = 0;
						}
						ghostPlayer.Play(PluginsBinding.Instance.currentAdditionalData);
						ghostPlayer.OnPlaybackStop += this.EnableGhostBirdX;
						ghostPlayerBirds[ghostBirdId].SetActive(true);
						Color ghostColor = birds[ghostBirdId].GetComponent<BirdAnim>().bubbleColor;
						// The ghost uses its bird's bubble colour at 66% opacity for both the
						// bubble and the default icon.
						ghostColor.a = 0.66f;
						
						if (Logger.DEBUG)
						{
								Debug.Log("(PluginsBinding.Instance.currentGhostIco==null) = "+(PluginsBinding.Instance.currentGhostIco==null));
						}
						// The tinted default icon is used only when no player icon was supplied.
						if (PluginsBinding.Instance.currentGhostIco == null)
						{
							defaultGhostIco.enabled = true;
							defaultGhostIco.color = ghostColor;
						}
						else
						{
							defaultGhostIco.enabled = false;
						}
						updateGhostIndicatorPosition = true;
						BubbleManager.Instance.EnableGhostBubble(ghostPlayer.bodyTrans, ghostColor, birds[ghostBirdId].GetComponent<BirdAnim>().bubbleType);
						
						
						if (Logger.DEBUG)
						{
							Debug.Log("PluginsBinding.Instance.currentGhostName = " + PluginsBinding.Instance.currentGhostName);
						}
						if (string.IsNullOrEmpty(PluginsBinding.Instance.currentGhostName))
						{
							ghostindicatorLabel.text = string.Empty;
						}
						else
						{
							ghostindicatorLabel.text = PluginsBinding.Instance.currentGhostName;
						}
					}
				}
				else
                {
					gameSeed = UnityEngine.Random.Range (int.MinValue, int.MaxValue);
				}
				
				// Every multiplayer run, challenged or not, is recorded so it can be sent as a
				// duel.
				ghostRecorderEnabled = true;
                if (challenged)
                {
                    ShowMPStartGameNotification("Playing against\n" + PluginsBinding.Instance.currentGhostName);
                }
                else if (string.IsNullOrEmpty(PluginsBinding.Instance.currentGhostName))
                {
                    ShowMPStartGameNotification("Recording game for\nunknown player");
                }
                else
                {
                    ShowMPStartGameNotification("Recording game for\n" + PluginsBinding.Instance.currentGhostName);
                }
                break;
			
			case GameMode.cashPlay:
				EnableBirdForCashPlay();
				break;
		}
		
		if (Logger.DEBUG)
		{
			Debug.Log("START GAME: gameSeed = " + gameSeed);
		}
		// Normal mode: the spike chance starts at 0.38 and grows by 0.00075 per row up to 0.85,
		// which it reaches after about 627 rows. At most 5 spikes in a row are allowed per side.
		// Easy mode uses 0.2, 0.0002 and 0.66 (about 2300 rows) and allows 3 in a row.
		int leftRightComboAmount = 5;
		float addRate = 0.38f;
		float addRateStep = 0.00075f;
		float addRateMax = 0.85f;
		bool easyMode = EasyMode;
        if (easyMode)
        {
			leftRightComboAmount = 3;
			addRate = 0.2f;
			addRateStep = 0.0002f;
			addRateMax = 0.66f;
        }
        // Seeding Unity's global random here makes the layout a pure function of gameSeed, so a
        // challenger gets the same spikes.
        UnityEngine.Random.seed = gameSeed;
        for (int i = 15; i < gameData.Length; i++)
        {
            gameData[i] = new LevelDataStruct((UnityEngine.Random.Range(0f, 1f) < addRate), (UnityEngine.Random.Range(0f, 1f) < addRate));
			
            // Within the first 130 rows, a spike–gap–spike pattern on one side has its second
            // spike removed.
            if (i < 130)
            {
                if (gameData[i - 2].leftSpike && !gameData[i - 1].leftSpike && gameData[i].leftSpike)
                {
                    gameData[i].leftSpike = false;
                }
                if (gameData[i - 2].rightSpike && !gameData[i - 1].rightSpike && gameData[i].rightSpike)
                {
                    gameData[i].rightSpike = false;
                }
            }
			if (addRate < addRateMax) addRate += addRateStep;
			
			// Counts consecutive spikes per side. The first spike past the limit is removed and
			// the counter restarts: with limit 5, a sixth spike in a row is cleared.
			if (gameData[i].leftSpike)
            {
				prevLeft += 1;
				if (prevLeft > leftRightComboAmount)
                {
					gameData[i].leftSpike = false;
					prevLeft = 0;
				}
			}
            else
            {
				prevLeft = 0;
			}
			
			if (gameData[i].rightSpike)
            {
				prevRight += 1;
				if (prevRight > leftRightComboAmount)
                {
                    gameData[i].rightSpike = false;
					prevRight = 0;
				}
			}
            else
            {
				prevRight = 0;
			}
        }


        // Per-run counters are cleared before the bird starts.
        reachedFloor = 0;
        currentGamePoints = 0;

		birdAnim.enabled = true;
        if (OnGameStarts != null)
        {
            OnGameStarts();
        }
		birdAnim.StartGame(ghostRecorderEnabled);

		// The first horizontal push follows the bird's current facing, and the first move is a
		// jump at jumpForce.
		if (birdAnim.rightDirection)
        {
			moveVector.x = Mathf.Abs(moveVector.x);
		}
        else
        {
			moveVector.x = -Mathf.Abs(moveVector.x);
		}
		moveVector.y = jumpForce;
		// Each start adds one to the stored games-played count.
		GamesPlayed += 1;

		// Floor 0 resets the walls and spikes to the first colour band.
		ChangeGameColor(0);
	}

	/// <summary>
	/// Ends a run. It stops recording or ghost playback, hides the ghost indicator and updates the
	/// best floor, last floor and leaderboard. It plays the death effect unless the run was quit
	/// from pause, then resets the bird and switches to the menu.
	/// </summary>
	public void GameOver()
	{
		EventManager.Instance.LogEvent(EventManager.FlurryEvents.GAME_FINISHED);
		switch (gameMode)
		{
			case GameMode.single:
				if (ghostRecorderEnabled)
                {
					birdAnim.StopRecordingGhost();
				}
				break;
				
			case GameMode.multiplayer:
				if (challenged)
                {
					if (ghostRecorderEnabled)
                    {
						birdAnim.StopRecordingGhost();
					}
					BubbleManager.Instance.DisableGhostBubble();
					ghostPlayer.OnPlaybackStop -= this.EnableGhostBirdX;
					ghostPlayer.Stop();
					for (int i = 0; i < ghostPlayerBirds.Length; i++)
                    {
						ghostPlayerBirds[i].SetActive(false);
						ghostPlayerBirdsX[i].SetActive(false);
					}
				}
				else
				{
					if (ghostRecorderEnabled)
					{
						birdAnim.StopRecordingGhost();
					}	
				}
				break;
			case GameMode.cashPlay:
				break;
		}
		
		// Indicator updates stop and the indicator is forced hidden.
		if (updateGhostIndicatorPosition)
		{
			updateGhostIndicatorPosition = false;
			SetIndicatorState(GhostIndicatorState.hide);
		}
        SwitchSocialButton();
        PluginsBinding.Instance.HideAllIconAds(0.2f);
        SoundManager.Instance.Stop(SoundManager.Sound.gameOverClock);
		// A new best forces the next screenshot.
		if (BestFloorReached < reachedFloor)
		{
			BestFloorReached = reachedFloor;
			forceScreenshot = true;
		}
		
		if (Logger.DEBUG)
		{
			Debug.Log("GameScript: GAME OVER: gameSeed = " + gameSeed + ", ghostRecorderEnabled = " + ghostRecorderEnabled);
		}
		
		lastGameCounter.text = "Floor reached: " + reachedFloor;
		PlayerPrefs.SetInt("lastReachedFloor", reachedFloor);
        // The share screenshot text combines the three counter labels on separate lines.
        screenshotTxt.text = lastGameCounter.text + "\n" + bestFloorCounter.text + "\n" + gamesPlayedCounter.text;
		// Easy-mode runs go to a separate leaderboard.
		if (EasyMode)
        {
			PluginsBinding.Instance.ReportScore(reachedFloor, LeaderboardName.TotalScoreEasyMode);
		}
		else
		{
			PluginsBinding.Instance.ReportScore(reachedFloor, LeaderboardName.TotalScore);
		}
		// A run quit from the pause popup skips the death animation and sound and clears the pause
		// flag.
		if (isPaused)
        {
			isPaused = false;
		}
        else
        {
            deadAnimTrans.position = birdAnim.trans.position - new Vector3(0.0f, 0.0f, 0.4f);
            deadAnimSprite.color = birdAnim.bubbleColor;
            deadAnimSprite.enabled = true;
            deadAnim.PlayDefault();

			switch(currentBirdId)   
			{
				// Bird 1 has its own game-over sound.
				case 1: //chicken
					SoundManager.Instance.Play(SoundManager.Sound.gameOverChicken);
					break;
				default:
			    	SoundManager.Instance.Play(SoundManager.Sound.gameOver);
					break;
			}
		}
		birdAnim.ResetBird();
		SwitchBoard(State.mainMenu);

        if (OnGameOver != null)
        {
            OnGameOver();
        }
	}
	/// <summary>
	/// Runs after the menu camera lands. It takes the recorded ghost string for the mode and sends
	/// a duel score for multiplayer. It reports the highscore with "seed;birdId" and ghost data
	/// when recording was on, or the plain floor otherwise, and easy mode reports nothing here.
	/// </summary>
	private void ReportScores()
	{
		if (Logger.DEBUG)
		{
			Debug.Log("ReportScores; quitGame = " + quitGame + ", ghostRecorderEnabled = " + ghostRecorderEnabled + ", gameMode = " + gameMode);
		}
		int tmpReachedFloor = reachedFloor;
		float reachedYPos = birdAnim.FindHighestYPos();
		float expectedYPos = 24f + 48f * (tmpReachedFloor - 1) - 6f;
		if (expectedYPos > reachedYPos)
		{
			tmpReachedFloor = Mathf.RoundToInt(expectedYPos / 48f);
		}
		if (Logger.DEBUG)
        {
			Debug.LogWarning("reachedFloor = " + reachedFloor + ", reachedYPos = " + reachedYPos + ". expectedYPos = " + expectedYPos + ". tmpReachedFloor = " + tmpReachedFloor);
		}
		switch (gameMode)
		{
			case GameMode.single:
				if (ghostRecorderEnabled)
				{
					lastGhostRecorderData = birdAnim.GetGhostString();
				}
				break;
			
			case GameMode.multiplayer:
				if (ghostRecorderEnabled)
                {
					lastGhostRecorderData = birdAnim.GetGhostString();
					PluginsBinding.Instance.ReportDuelScore(reachedFloor, gameSeed+";"+currentBirdId, lastGhostRecorderData);
				}
				break;
			
			case GameMode.cashPlay:
				break;
		}
		
		if (EasyMode)
        {
		}
		else if (ghostRecorderEnabled)
        {
			PluginsBinding.Instance.ReportHighscore(reachedFloor, gameSeed+";"+currentBirdId, lastGhostRecorderData);
		}
		else
		{
			PluginsBinding.Instance.ReportHighscore(reachedFloor);
        }
		// Recording is turned off so the next run decides it afresh.
		ghostRecorderEnabled = false;
	}
	
	private bool quitGame = false;
	public bool isPaused = false;
	public bool resumingGame = false;
	private bool resumingAfterPause = false;
	
	/// <summary>
	/// True only while the "ShowTutorial" pref is still 1 and bird 1 is locked.
	/// </summary>
	private bool CanShowShopTutorial()
	{
		if (PlayerPrefs.GetInt("ShowTutorial", 1) == 1)
		{
			if (GetButtonState(1))
			{
				return false;
			}
			return true;
		}
		return false;
	}
	
	public bool shopTutorialIsDisplayed = false;
	public SpriteAnim countdownBeforeResumeGameBg;
	public exSpriteFont countdownBeforeResumeGame;
	
	/// <summary>
	/// Shows the shop tutorial in stages: the object at once, the background after 1 s, and the
	/// text 1.5 s later only if the background is still showing. Push-started games are blocked
	/// meanwhile.
	/// </summary>
	private IEnumerator ShopTutorialAnim()
	{
		shopTutorialIsDisplayed = true;
		AMPWFHandler.AllowPushStartsGame(false);
		// The tutorial button is brought to z -3 and its original position is kept for
		// ShopTutorialHideAnim.
		tutorialButtonStartPos = tutorialButton.localPosition;
		tutorialButton.localPosition = new Vector3(tutorialButtonStartPos.x, tutorialButtonStartPos.y, -3f);
		shopTutorialObject.SetActive(true);
		yield return new WaitForSeconds(1.0f);
		shopTutorialBgAnim.Show();
		yield return new WaitForSeconds(1.5f);
		if (shopTutorialBgAnim.show)
		{
			shopTutorialTxt.Show();
		}
	}
	
	private Vector3 tutorialButtonStartPos;
	
	/// <summary>
	/// Turns the tutorial off for good and allows push-started games again.
	/// </summary>
	private void HideShopTutorial()
	{
		PlayerPrefs.SetInt("ShowTutorial", 0);
		StartCoroutine(ShopTutorialHideAnim());
		AMPWFHandler.AllowPushStartsGame(true);
	}
	
	/// <summary>
	/// Disables the tutorial collider, fades it out and after 1 s deactivates it and returns the
	/// button to its place.
	/// </summary>
	private IEnumerator ShopTutorialHideAnim()
	{
		shopTutorialObject.GetComponent<ObserverCollider>().enabled = false;
		shopTutorialBgAnim.Hide();
		shopTutorialTxt.Hide();
		yield return new WaitForSeconds(1.0f);
		shopTutorialObject.SetActive(false);
		tutorialButton.localPosition = tutorialButtonStartPos;
		shopTutorialIsDisplayed = false;
	}
	
	[HideInInspector]
	public bool allowExitFromGameOverPopup = true;
	
	/// <summary>
	/// Called on a spike hit. allowInput makes it run only once per life. Single and multiplayer
	/// show the save-me popup with the clock sound, while CashPlay ends the run at once. The bird
	/// is frozen and the end-game ad is cached.
	/// </summary>
	public void GameOverPopup(int spikeIndex)
	{
		if (!allowInput)
			return;
		
		switch (gameMode)
		{
			case GameMode.single:
				SoundManager.Instance.Play(SoundManager.Sound.gameOverClock);
                gameOverPopup.Show();
				break;
			
			case GameMode.multiplayer:
				SoundManager.Instance.Play(SoundManager.Sound.gameOverClock);
                gameOverPopup.Show();
				break;
			
			case GameMode.cashPlay:
				GameOver();
				break;
		}
		
		PluginsBinding.Instance.CacheGameEndAd();
		
		NavigationController.Instance.DeactivateWindows();
		allowInput = false;
		birdAnim.enabled = false;
		birdRigid.velocity = Vector2.zero;

        if (OnGameOverPopup != null)
        {
            OnGameOverPopup();
        }
	}
	
	/// <summary>
	/// Ends the run from the pause popup. GameOver sees isPaused still set and so skips the death
	/// effect.
	/// </summary>
	public void QuitGame()
	{
		quitGame = true;
		enabled = false; // wylaczam update
		allowInput = false;
		birdAnim.enabled = false;
		birdRigid.velocity = Vector2.zero;
		GameOver();
		pausePopup.Hide();
	}
	
	/// <summary>
	/// Pausing is refused during the resume countdown. Pausing freezes Update, input and the bird
	/// and shows the popup; unpausing hides it and runs the countdown before play resumes.
	/// </summary>
	public void SetPause(bool pause)
	{
		
		if (resumingGame)
			return;
		
		isPaused = pause;
		if (pause)
		{
			if (!enabled)
				return;
			
            if (OnGamePause != null)
            {
                OnGamePause();
            }
            pausePopup.Show();
			enabled = false; // wylaczam update
			allowInput = false;
			birdAnim.enabled = false;
			birdRigid.velocity = Vector2.zero;
			PluginsBinding.Instance.ShowPauseIconAds(0.5f);
		}
		else
		{
			pausePopup.Hide();
			ResumeCountDown(true);
			PluginsBinding.Instance.HideAllIconAds(0.2f);
		}
	}

	/// <summary>
	/// Restarts the countdown coroutine by name. afterPause decides which event fires when it ends.
	/// </summary>
	private void ResumeCountDown(bool afterPause = false)
	{
        resumingAfterPause = afterPause;
        StopCoroutine("ResumeGameCountDownAnim");
        StartCoroutine("ResumeGameCountDownAnim");
    }
    
    /// <summary>
    /// Waits 0.2 s and then counts 3, 2, 1 one second apart. Vertical speed is cleared so play
    /// resumes from a standstill. resumingGame stays true for the whole countdown, which blocks
    /// SetPause.
    /// </summary>
    private IEnumerator ResumeGameCountDownAnim()
	{
		resumingGame = true;
		yield return GalmeLorLibrary.WaitForRealSeconds(this, 0.2f);
		countdownBeforeResumeGameBg.Show();
		countdownBeforeResumeGame.text = "3";
		yield return GalmeLorLibrary.WaitForRealSeconds(this, 1.0f);
		countdownBeforeResumeGame.text = "2";
		yield return GalmeLorLibrary.WaitForRealSeconds(this, 1.0f);
		countdownBeforeResumeGame.text = "1";
		yield return GalmeLorLibrary.WaitForRealSeconds(this, 1.0f);
		countdownBeforeResumeGame.text = string.Empty;
		countdownBeforeResumeGameBg.Hide();
		moveVector.y = 0;
      	allowInput = true;
        enabled = true;
		birdAnim.enabled = true;
		if (resumingAfterPause)
        {
            resumingAfterPause = false;
            if (OnGameUnpause != null)
            {
                OnGameUnpause();
            }
        }
		else
        {
            if (OnResumeGameAfterGameOver != null)
            {
                OnResumeGameAfterGameOver();
            }
        }
		resumingGame = false;
	}

    /// <summary>
    /// Continues a run after game over: reports the save achievement, stops the clock, closes the
    /// popup, clears spikes around the bird and counts the player back in. A watched video is also
    /// counted against the save-me limits.
    /// </summary>
    public void GameOverSaveMe(bool watchedVideo = false)
    {
        AchievementsManager.Instance.SaveYourBird();
        SoundManager.Instance.Stop(SoundManager.Sound.gameOverClock);
        gameOverPopup.allowButton = false;
        gameOverPopup.Hide();
        EnableGodMode();
        if (watchedVideo)
        {
            gameOverPopup.UsedSaveMeVideo();
        }
        ResumeCountDown();
    }

    public bool godMode;
	
	/// <summary>
	/// Passes the bird's current height and 12 to both spike initialisers so the bird is not hit
	/// again right after resuming.
	/// </summary>
	private void EnableGodMode()
	{
        spikesInitialisatorL.DisableSpikes(birdAnim.trans.position.y, 12f);
        spikesInitialisatorR.DisableSpikes(birdAnim.trans.position.y, 12f);
    }

    private Vector2 currentPos;
    private bool allowInput;
	
	void Update()
	{
		// Five simultaneous touches reload scene 0.
		if (Input.touchCount == 5)
		{
			Application.LoadLevel(0);
			return;
		}
		// Indicator tracking runs before the input check, so it continues while input is frozen.
		if (updateGhostIndicatorPosition)
		{
			UpdateIndicatorState();
			ghostindicatorTargetPosition.x = ghostPlayer.bodyTrans.position.x;
			ghostindicator.localPosition = Vector3.Lerp(ghostindicator.localPosition, ghostindicatorTargetPosition, Time.deltaTime * 12f);
		}
		if (!allowInput)
			return;
		
		currentPos = birdRigid.position;
		if (Input.GetMouseButtonDown(0))
		{
			// Screen y counts from the bottom, so taps in the top tenth never jump: on a
			// 1920-pixel screen anything above 1728 is ignored.
			if (Input.mousePosition.y < Screen.height * 0.9f)
			{
				moveVector.y = jumpForce;
				birdAnim.PlayJump();
			}
		}
		else if (Input.GetKeyDown(KeyCode.Space))
		{
			moveVector.y = jumpForce;
			birdAnim.PlayJump();
		}
		else if (currentPos.y > birdAnim.downBound)
		{
			moveVector.y -= gravityForce * Time.deltaTime;
		}
		else if (currentPos.y < birdAnim.downBound)
		{
			currentPos.y = birdAnim.downBound;
			birdRigid.MovePosition(currentPos);
			moveVector.y = 0;
	
			//CHECK DOWN ACHIEVEMENT
			CheckDownAchievement();
		}
		
		
		// At a wall the horizontal speed is pointed back inward and the bird turns to face it.
		if (birdAnim.rightDirection && currentPos.x >= birdAnim.maxBounds)
		{
			moveVector.x = - Mathf.Abs(moveVector.x);
			birdAnim.ChangeDirection();
		}
		else if (!birdAnim.rightDirection && currentPos.x <= birdAnim.minBounds)
		{
			moveVector.x = Mathf.Abs(moveVector.x);
			birdAnim.ChangeDirection();
		}
		
		// Only the camera's y follows the bird; the lerp uses cameraSpeed.
		cameraTargetPosition.y = currentPos.y;
		cameraTrans.position = Vector3.Lerp(cameraTrans.position, cameraTargetPosition, cameraSpeed * Time.deltaTime);
		birdRigid.velocity = moveVector;
	}
	
	private bool fallDownAchievementWasSend = false;
	/// <summary>
	/// Sent at most once while this component exists, for a fall to the bottom after reaching floor
	/// 10.
	/// </summary>
	private void CheckDownAchievement()
	{
		if (reachedFloor < 10 || fallDownAchievementWasSend)
			return;
		
		fallDownAchievementWasSend = true;
		AchievementsManager.Instance.ReportAchievement(AchievementsManager.AchievementType.reach_10_and_fall_down, 1f);
	}
	
	private enum GhostIndicatorState
	{
		hide,
		showUp,
		showDown
	}
	
	private GhostIndicatorState currentGhostIndicatorState;
	
	/// <summary>
	/// The indicator shows when the ghost is more than 20 units above or below the camera target. A
	/// ghost 30 units above shows the upward indicator.
	/// </summary>
	private void UpdateIndicatorState()
	{
		if (ghostPlayer.bodyTrans.position.y - cameraTargetPosition.y > 20f)
		{
			SetIndicatorState(GhostIndicatorState.showUp);
		}
		else if (ghostPlayer.bodyTrans.position.y - cameraTargetPosition.y < -20f)
		{
			SetIndicatorState(GhostIndicatorState.showDown);
		}
		else
		{
			SetIndicatorState(GhostIndicatorState.hide);
		}
	}
	
	/// <summary>
	/// Acts only on a change of state. The downward indicator is flipped and its label
	/// counter-flipped only when the default icon is used.
	/// </summary>
	private void SetIndicatorState(GhostIndicatorState state)
	{
		if (state != currentGhostIndicatorState)
		{
			switch (state)
			{
				case GhostIndicatorState.hide:
					ghostindicator.gameObject.SetActive(false);
					break;
				case GhostIndicatorState.showUp:
					ghostindicatorTargetPosition.y = 20.0f;
					ghostindicator.localScale = new Vector3(1.0f, 1.0f, 1.0f);
					ghostindicatorLabel.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
					ghostindicator.localPosition = ghostindicatorTargetPosition;
					ghostindicator.gameObject.SetActive(true);
					break;
				case GhostIndicatorState.showDown:
					ghostindicatorTargetPosition.y = -20.0f;
					if (defaultGhostIco.enabled)
					{
						ghostindicator.localScale = new Vector3(-1.0f, 1.0f, 1.0f);
						ghostindicatorLabel.transform.localScale = new Vector3(1.0f, -1.0f, 1.0f);
					}
					else
					{
						ghostindicator.localScale = new Vector3(1.0f, 1.0f, 1.0f);
						ghostindicatorLabel.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
					}
					ghostindicator.localPosition = ghostindicatorTargetPosition;
					ghostindicator.gameObject.SetActive(true);
					break;
			}
			currentGhostIndicatorState = state;
		}
	}
	
	#endregion
	
	/// <summary>
	/// Saves the choice as "lastUsedBird", activates only that bird and points birdRigid and
	/// birdAnim at it. Every other bird is deactivated.
	/// </summary>
	public void EnableBird(int id)
	{
		PlayerPrefs.SetInt("lastUsedBird", id);
		currentBirdId = id;
		for (int i = 0; i < birds.Length; i++)
		{
			if (i == currentBirdId)
            {
				birds[i].SetActive(true);
				birdRigid = birds[i].GetComponent<Rigidbody2D>();
				birdAnim = birds[i].GetComponent<BirdAnim>();
			}
            else
            {
				birds[i].SetActive(false);
			}
		}
	}
	
	private int birdIdToRestoreAfterCashPlay;
	
	/// <summary>
	/// Must be called before EnableBirdForCashPlay; RestoreBirdAfterCashPlay returns to the id kept
	/// here.
	/// </summary>
	public void SaveBirdIdBeforeCashPlay()
	{
		birdIdToRestoreAfterCashPlay = currentBirdId;
	}
	
	/// <summary>
	/// Forces bird 0 without saving it as the last-used bird, so the player's choice survives
	/// CashPlay.
	/// </summary>
	public void EnableBirdForCashPlay()
	{
		currentBirdId = 0;
		for (int i = 0; i < birds.Length; i++)
		{
			if (i == currentBirdId)
            {
				birds[i].SetActive(true);
				birdRigid = birds[i].GetComponent<Rigidbody2D>();
				birdAnim = birds[i].GetComponent<BirdAnim>();
			}
            else
            {
				birds[i].SetActive(false);
			}
		}
	}
	
	public void RestoreBirdAfterCashPlay()
	{
		EnableBird(birdIdToRestoreAfterCashPlay);
	}
	
	public bool shopEnabled;
	private bool settingsEnabled;
	
	/// <summary>
	/// Hides the whole main menu, shows the coins shop and keeps the banner hidden while the shop
	/// is open.
	/// </summary>
	public void EnableCoinsShop()
    {
		PluginManager.SetGameState(PMGameState.store);
		
		shopEnabled = true;
		
		for (int i = 0; i < mainMenuElements.Length; i++)
		{
			mainMenuElements[i].Hide();
		}
		
		for (int i = 0; i < mainMenuSpriteElements.Length; i++)
		{
			if (mainMenuSpriteElements[i])
            {
				mainMenuSpriteElements[i].Hide();
			}
		}
		
		for (int i = 0; i < coinsShopElements.Length; i++)
		{
			coinsShopElements[i].Show();
		}
		
		for (int i = 0; i < coinsShopSpriteElements.Length; i++)
		{
			coinsShopSpriteElements[i].Show();
		}
		
		StopCoroutine("QuickFixCloseBanner");
		StartCoroutine("QuickFixCloseBanner");
	}
	
	/// <summary>
	/// Sets up and opens the birds shop. Opening it from the tutorial ends the tutorial and scrolls
	/// the list back to the start.
	/// </summary>
	public void EnableBirdsShop()
    {
		PluginManager.SetGameState(PMGameState.store);

        shopButtonsAndCrosspromoManager.InitializeShop();
		
		birdShopScroller.enabled = true;
        shopButtonsAndCrosspromoManager.OpenBirdsShop();
		if (shopTutorialObject.activeSelf)
		{
			HideShopTutorial();
            birdShopScroller.SetSliderPos(0);
		}
		
		shopEnabled = true;
		
		for (int i = 0; i < mainMenuElements.Length; i++)
		{
			mainMenuElements[i].Hide();
		}
		
		for (int i = 0; i < mainMenuSpriteElements.Length; i++)
		{
			if (mainMenuSpriteElements[i])
            {
				mainMenuSpriteElements[i].Hide();
			}
		}
		
		for (int i = 0; i < birdsShopElements.Length; i++)
		{
			birdsShopElements[i].Show();
		}
		
		StopCoroutine("QuickFixCloseBanner");
		StartCoroutine("QuickFixCloseBanner");
	}

    /// <summary>
    /// Hides the banner right away and then once a second until the shop closes.
    /// </summary>
    private IEnumerator QuickFixCloseBanner()
    {
        do
        {
            PluginsBinding.Instance.HideBanner();
            yield return new WaitForSeconds(1f);
        } while (shopEnabled);
    }

	/// <summary>
	/// Relabels the game center status text only when the given state differs from the last one
	/// shown.
	/// </summary>
	private void UpdateGCButtons(bool state)
	{
		if (lastStateGCButtons == state)
		{
			return;
		}
		GameObject obj = GameObject.Find("GameCenterStatus");
		if (state)
		{
			(obj.GetComponent(typeof(exSpriteFont)) as exSpriteFont).text = "Sign Out";
		}
		else
		{
			(obj.GetComponent(typeof(exSpriteFont)) as exSpriteFont).text = "Sign In";
		}
		lastStateGCButtons = state;
	}

    /// <summary>
    /// Starts as true, so "signed in" is assumed until the first check says otherwise.
    /// </summary>
    bool lastStateGCButtons = true;

    /// <summary>
    /// Asks PluginsBinding for the sign-in state and relabels the status text only on a change. A
    /// missing "GameCenterStatus" object is skipped.
    /// </summary>
    void UpdateGCButtons()
    {
        bool pmSignedIn = PluginsBinding.Instance.IsGameCenterSignedIn();

        if (lastStateGCButtons == pmSignedIn)
            return;

        GameObject obj = GameObject.Find("GameCenterStatus");
        if (obj != null)
        {
            if (pmSignedIn)
                (obj.GetComponent(typeof(exSpriteFont)) as exSpriteFont).text = "Sign Out";
            else
                (obj.GetComponent(typeof(exSpriteFont)) as exSpriteFont).text = "Sign In";
        }

        lastStateGCButtons = pmSignedIn;
    }
	
	/// <summary>
	/// Settings element 4 is the load-game button. Enabling it shows it right away only if settings
	/// are open; disabling only deactivates it.
	/// </summary>
	public void UpdateLoadGameButtonState(bool state)
	{
		if (state)
		{
			settingsElements[4].gameObject.SetActive(true);

			if (settingsEnabled)
            {
				settingsElements[4].Show();
				settingsSpriteElements[4].Show();
			}
		}
        else
        {
			settingsElements[4].gameObject.SetActive(false);
		}
	}

    exSpriteFont gameCenterButtonTxt = null;
    /// <summary>
    /// Found once by the object name "GameCenterButton" and cached; the result stays null if no
    /// such object exists.
    /// </summary>
    exSpriteFont GameCenterButtonTxt
    {
        get
        {
            if (gameCenterButtonTxt == null)
            {
                GameObject obj = GameObject.Find("GameCenterButton");
                if (obj)
                {
                    gameCenterButtonTxt = obj.GetComponentInChildren<exSpriteFont>();
                }
            }
            return gameCenterButtonTxt;
        }
    }


	private string _GCPlayerName;

	/// <summary>
	/// Reads the saved name on first use, defaulting to "_". The setter saves each new value.
	/// </summary>
	private string CurrentGCPlayerName
    {
		get
        {
			if (string.IsNullOrEmpty(_GCPlayerName))
			{
				_GCPlayerName = PlayerPrefs.GetString("GCPlayerName", "_");
			}
			return _GCPlayerName;
		}
		set
        {
			_GCPlayerName = value;
			PlayerPrefs.SetString("GCPlayerName", _GCPlayerName);
		}
	}
	
	/// <summary>
	/// Delays the status refresh so the plugin's sign-in state has time to change first.
	/// </summary>
	public void InvokeChangeGPGCStatus(float delay = 0.1f)
	{
		Invoke ("ChangeGPGCStatus", delay);
	}
	
	/// <summary>
	/// Reads the plugin's sign-in state, then updates the load-game button, the status text,
	/// PlayerPrefs "GPGS_ENABLED" and the button label to match.
	/// </summary>
	private void ChangeGPGCStatus()
	{
		bool newState = PluginsBinding.Instance.IsGameCenterSignedIn ();
		UpdateLoadGameButtonState(newState);
		UpdateGCButtons(newState);
		if (newState)
		{
			PlayerPrefs.SetInt ("GPGS_ENABLED", 1);
			GameCenterButtonTxt.text = "Sign Out";
		}
        else
        {
			PlayerPrefs.SetInt ("GPGS_ENABLED", 0);
			GameCenterButtonTxt.text = "Sign In";
			
		}
	}
	
	/// <summary>
	/// Same as the parameterless form but with the state given, and it can show a logout
	/// confirmation.
	/// </summary>
	public void ChangeGPGCStatus(bool state, bool showLogoutPopup = true)
	{
		UpdateLoadGameButtonState(state);
		UpdateGCButtons(state);
		if (state)
		{
			PlayerPrefs.SetInt ("GPGS_ENABLED", 1);
			GameCenterButtonTxt.text = "Sign Out";
		}
        else
        {
			PlayerPrefs.SetInt ("GPGS_ENABLED", 0);
			GameCenterButtonTxt.text = "Sign In";
			if (showLogoutPopup)
            {
                PluginsBinding.Instance.ShowPopup("Google Play Game Services", "You have been successfully logged out.", "Ok");
			}
		}
	}
	
	/// <summary>
	/// Hides the main menu and shows every settings element. In the editor the cloud button is set
	/// to syncing.
	/// </summary>
	public void EnableSettings()
	{
		settingsEnabled = true;
		
		for (int i = 0; i < mainMenuElements.Length; i++)
		{
			mainMenuElements[i].Hide();
		}
		
		for (int i = 0; i < mainMenuSpriteElements.Length; i++)
		{
			if (mainMenuSpriteElements[i])
            {
				mainMenuSpriteElements[i].Hide();
			}
		}
		
		for (int i = 0; i < settingsElements.Length; i++)
		{
			settingsElements[i].Show();
		}
		
		for (int i = 0; i < settingsSpriteElements.Length; i++)
		{
			settingsSpriteElements[i].Show();
		}
		
		if (Application.isEditor)
		{
			CloudButtonController.Instance.SetState(CloudButtonController.State.syncing);
		}
	}
	
	/// <summary>
	/// Closes the coins shop and brings the menu back. Until share buttons are enabled, main menu
	/// elements 2, 3 and 4 stay hidden.
	/// </summary>
	public void DisableCoinsShop()
	{
		PluginManager.SetGameState(PMGameState.main_menu);
		
		StopCoroutine("QuickFixCloseBanner");
		shopEnabled = false;
		
		for (int i = 0; i < mainMenuElements.Length; i++)
		{
			if (enableShareButtons == false && ( i == 2 || i == 3 || i == 4))
			{
				continue;
			}
			
			mainMenuElements[i].Show();
		}
		
		for (int i = 0; i < mainMenuSpriteElements.Length; i++)
		{
			if (mainMenuSpriteElements[i])
            {
				mainMenuSpriteElements[i].Show();
			}
		}
		
		for (int i = 0; i < coinsShopElements.Length; i++)
		{
			coinsShopElements[i].Hide();
		}
		
		for (int i = 0; i < coinsShopSpriteElements.Length; i++)
		{
			coinsShopSpriteElements[i].Hide();
		}
	}
	
	/// <summary>
	/// Closes the birds shop the same way as DisableCoinsShop.
	/// </summary>
	public void DisableBirdsShop()
	{
		PluginManager.SetGameState(PMGameState.main_menu);
		
		StopCoroutine("QuickFixCloseBanner");
		shopEnabled = false;
		
		birdShopScroller.enabled = false;
        shopButtonsAndCrosspromoManager.CloseBirdsShop();
		
		for (int i = 0; i < mainMenuElements.Length; i++)
		{
			if (enableShareButtons == false && ( i == 2 || i == 3 || i == 4))
			{
				continue;
			}
			
			mainMenuElements[i].Show();
		}
		
		for (int i = 0; i < mainMenuSpriteElements.Length; i++)
		{
			if (mainMenuSpriteElements[i])
            {
				mainMenuSpriteElements[i].Show();
			}
		}
		
		for (int i = 0; i < birdsShopElements.Length; i++)
		{
			birdsShopElements[i].Hide();
		}
	}
	
	/// <summary>
	/// Closes settings, clears the shop flag too, restores the menu and refreshes the game center
	/// text.
	/// </summary>
	public void DisableSettings()
	{
		settingsEnabled = false;
		shopEnabled = false;
		
		for (int i = 0; i < mainMenuElements.Length; i++)
		{
            if (enableShareButtons == false && (i == 2 || i == 3 || i == 4))
            {
				continue;
			}
			
			mainMenuElements[i].Show();
		}
		
		for (int i = 0; i < mainMenuSpriteElements.Length; i++)
		{
			if (mainMenuSpriteElements[i])
            {
				mainMenuSpriteElements[i].Show();
			}
		}
		
		for (int i = 0; i < settingsElements.Length; i++)
		{
			settingsElements[i].Hide();
		}
		
		for (int i = 0; i < settingsSpriteElements.Length; i++)
		{
			settingsSpriteElements[i].Hide();
		}
		
		UpdateGCButtons();
		
		if (Application.isEditor)
		{
			CloudButtonController.Instance.SetState(CloudButtonController.State.ok);
		}
	}

    #region settings

    /// <summary>
    /// Re-reads every saved value (coins, stats, last floor, bird locks) and reapplies it to the UI
    /// and the mode button.
    /// </summary>
    public void RefreshLoadGame() 
    {
        if (Logger.DEBUG)
        {
            Debug.LogWarning("RefreshLoadGame: Time.timeScale = " + Time.timeScale);
        }
		Points = PlayerPrefs.GetInt("points", 0);
        GamesPlayed = PlayerPrefs.GetInt("gamesPlayed", 0);
        BestFloorReached = PlayerPrefs.GetInt("bestFloorReached", 0);
        reachedFloor = PlayerPrefs.GetInt("lastReachedFloor", 0);
        lastGameCounter.text = "Floor reached: " + reachedFloor;
        screenshotTxt.text = "floor " + reachedFloor;
        for (int i = 0; i < shopBirdButtonLocks.Length; i++)
        {
            if (i == 0)
                SetButtonState(i, true);
            else
                SetButtonState(i, GetButtonState(i));
        }
		modeButtonController.RefreshButtonAfterLoadGame();
    }
	
	#endregion
	
	#region shop methods
	
	/// <summary>
	/// Bird 0 is always owned; others need their name key set to 1.
	/// </summary>
	public bool GetButtonState(int id)
	{
		if (id == 0)
		{
			return true;
		}
		return PlayerPrefs.GetInt(birdsNames[id], 0) == 1;
	}
	
	/// <summary>
	/// Bird 0 is always granted. Otherwise, if coins cover the price, the coins are spent, the bird
	/// is unlocked, achievements are checked and the game is saved, and it returns true. If not,
	/// the missing amount goes to MissingMoney and it returns false.
	/// </summary>
	public bool TryBuyBird(int id)
	{
		if (Logger.DEBUG)
		{
			Debug.Log("TryBuyBird " + id + ", (birdsPrices[id]<=Points) = " + (birdsPrices[id]<=Points));
		}
		
		if (id == 0)
		{
			PlayerPrefs.SetInt(birdsNames[id], 1);
			return true;
		}
		
		if ((birdsPrices[id]) <= Points)
		{
			Points -= birdsPrices[id];
			EventManager.Instance.LogEventPurchaseBird(id, birdsPrices[id]);
			PlayerPrefs.SetInt(birdsNames[id], 1);
			SetButtonState(id, true);
			AchievementsManager.Instance.CheckUnlockBirdsAchievements();
			PluginsBinding.Instance.AndroidSaveGame();
			return true;
		}
		
		MissingMoney(birdsPrices[id] - Points);
		return false;
	}

	/// <summary>
	/// A lock object is active when the bird is locked.
	/// </summary>
	private void SetButtonState(int id, bool state)
	{
		shopBirdButtonLocks[id].SetActive(!state);
	}
	
	/// <summary>
	/// Unlocks every bird in the birds array and reports the three unlock achievements.
	/// </summary>
	public void UnlockAllBirds()
	{
		for (int i = 0; i < birds.Length; i++)
		{
			PlayerPrefs.SetInt(birdsNames[i], 1);
			SetButtonState(i, true);
		}
		AchievementsManager.Instance.ReportAchievement(AchievementsManager.AchievementType.unlock_duck, 1f);
		AchievementsManager.Instance.ReportAchievement(AchievementsManager.AchievementType.unlock_6_birds, 1f);
		AchievementsManager.Instance.ReportAchievement(AchievementsManager.AchievementType.unlock_all_birds, 1f);
    }
	
	public Color[] caldelinGameColors;
    [HideInInspector]
    public Color currentColor;
    public Material sharedWallMaterial;
	/// <summary>
	/// The colour band is (floor / 10) % colour count. Floor 25 with 5 colours gives 25/10 = 2 and
	/// 2 % 5 = 2. Work happens only when the band colour differs from the current one, and the
	/// sound plays only during a game and never for floor 0.
	/// </summary>
	public void ChangeGameColor(int floor)
	{
		if (currentColor != caldelinGameColors[floor / 10 % caldelinGameColors.Length])
		{
			if (floor != 0 && GameScript.Instance.currentState == GameScript.State.game) SoundManager.Instance.Play(SoundManager.Sound.color);
			
			currentColor = caldelinGameColors[floor / 10 % caldelinGameColors.Length];
            spikesInitialisatorL.ChangeColor(currentColor);
            spikesInitialisatorR.ChangeColor(currentColor);
			sharedWallMaterial.color = currentColor;
		}
	}
	
	#endregion
	
	#region ADS methods
	
	/// <summary>
	/// Saves the purchase and sets the flag. Start reads the saved value again, and PMIsReady
	/// blocks ads from it.
	/// </summary>
	public void RemoveAds()
	{
		adsRemoved = true;
		PlayerPrefs.SetInt("AdsRemoved", 1);
	}
	
	public GameObject noAdsButton;
	public GameObject noAdsButton2;
	
	private bool adsRemoved;

    private bool NoAds()
    {
		return PlayerPrefs.GetInt("AdsRemoved", 0) == 1;
	}
	#endregion
	
	#region shareing methods

    public Camera screenshotCamera;
    bool forceScreenshot = false;

	/// <summary>
	/// Restarts the share coroutine by name so only one sharing sequence runs.
	/// </summary>
	public void Share()
	{
        StopCoroutine("OpenSharingMenu");
        StartCoroutine("OpenSharingMenu");
	}

    Texture2D screenshot;

    private void SaveScreenshotPng()
    {
        StopCoroutine("SaveScreenshot");
        StartCoroutine("SaveScreenshot");
	}
	
	/// <summary>
	/// Outside the editor every ad is blocked before the screenshot is taken.
	/// </summary>
	private IEnumerator SaveScreenshot()
	{
		if (!Application.isEditor)
		{
			PluginsBinding.Instance.BlockAllAds();
		}

		yield return StartCoroutine(TakingScreenshot("screenshot.png"));
	}
	
	/// <summary>
	/// Shows only the current bird in the screenshot scene, renders the screenshot camera into a
	/// 1024×512 texture and writes it as PNG under persistentDataPath. The screenshot field keeps
	/// the latest texture for sharing.
	/// </summary>
	private IEnumerator TakingScreenshot(string screenshotName)
	{
		for (int i = 0; i < shareScreenshotBirds.Length; i++)
		{
			shareScreenshotBirds[i].SetActive(i == currentBirdId);
		}
		if (string.IsNullOrEmpty(screenshotName))
		{
			screenshotName = "screenshot.png";
		}
		string pathToImage = Application.persistentDataPath + "/" + screenshotName;
		int width = 1024;
		int height = 512;
		// An old file is deleted first, and the coroutine waits frame by frame until it is gone.
		if (System.IO.File.Exists(pathToImage))
		{
			System.IO.File.Delete(pathToImage);
			do
			{
				yield return new WaitForEndOfFrame();
			} while (System.IO.File.Exists(pathToImage));
		}
		screenshotCamera.gameObject.SetActive(true);
		screenshotCamera.rect = new Rect(0.0f, 0.0f, 1.0f, 1.0f);
		yield return new WaitForEndOfFrame();
		RenderTexture rt = new RenderTexture(width, height, 24);
		screenshotCamera.targetTexture = rt;
		UnityEngine.Object.Destroy(screenshot);
		screenshot = new Texture2D(width, height, TextureFormat.RGB24, false);
		screenshotCamera.Render();
		yield return new WaitForEndOfFrame();
		RenderTexture.active = rt;
		screenshot.ReadPixels(new Rect(0, 0, width, height), 0, 0);
		screenshot.Apply();
		screenshotCamera.targetTexture = null;
		RenderTexture.active = null;
		UnityEngine.Object.Destroy(rt);
		byte[] bytes = screenshot.EncodeToPNG();
		screenshotCamera.gameObject.SetActive(false);
		System.IO.File.WriteAllBytes(pathToImage, bytes);
		// After writing, it waits until the file exists and its length is unchanged across two
		// checks one frame apart.
		do
		{
			yield return new WaitForEndOfFrame();
		} while (!System.IO.File.Exists(pathToImage));
		long size = -1;
		bool fileIsSaved = false;
		while (!fileIsSaved)
		{
			System.IO.FileInfo fileInfo = new System.IO.FileInfo(pathToImage);
			if (fileInfo.Exists)
			{
				if (size == fileInfo.Length)
				{
					fileIsSaved = true;
				}
				size = fileInfo.Length;
			}
			yield return new WaitForEndOfFrame();
		}
	}
	
	private string shareTxt = string.Empty;

    private string shareTitleString = "Bird Climb";

	/// <summary>
	/// Takes a fresh screenshot and then opens the share panel with the remote share text and
	/// title.
	/// </summary>
	private IEnumerator OpenSharingMenu()
	{
		if (!Application.isEditor)
		{
			PluginsBinding.Instance.BlockAllAds();
		}
		
		if (Logger.DEBUG)
		{
			Debug.Log("OpenSharingMenu: " + shareTxt.Replace("$SCORE", GetNumberString(reachedFloor)));
		}
		string[] shareItems = new string[2];
		string pathToImage = Application.persistentDataPath + "/screenshot.png";
		yield return StartCoroutine(TakingScreenshot("screenshot.png"));
		shareItems[1] = pathToImage;
		// Both "$SCORE" and "_result_" are replaced with the floor in N0 format, so floor 1234
		// reads "1,234" in a culture that groups with commas.
		shareItems[0] = shareTxt.Replace("$SCORE", GetNumberString(reachedFloor)).Replace("_result_", GetNumberString(reachedFloor));
		PluginManager.OpenSharePanel(shareItems[0], screenshot, shareTitleString);
	}
	
	private string GetNumberString(int i)
	{
		return i.ToString("N0");
	}
	
	#endregion
	
	#region android button methods
	
	/// <summary>
	/// Back during a run leaves from the game-over popup only when allowed, or toggles pause. In
	/// the menu it closes the shop or settings with ads restored, or else asks to quit.
	/// </summary>
	public void AndroidBack()
	{
		if (PluginsBinding.Instance.DisabledButtons)
		{
			return;
		}
		switch (currentState)
		{
			case State.game:				
				if (gameOverPopup.show && gameOverPopup.allowButton)
				{
					if (allowExitFromGameOverPopup)
					{
						GameOver();
						gameOverPopup.Hide();
					}
				}
				else if (isPaused)
				{
					if (!resumingGame && !gameOverPopup.show)
						Instance.SetPause(false);
				}
				else if (!resumingGame && !gameOverPopup.show)
				{
					Instance.SetPause(true);
				}
				break;
			
			case State.mainMenu:
				if (shopEnabled || settingsEnabled)
				{
					PluginsBinding.Instance.ShowMainMenuAd(0.66f);
					PluginsBinding.Instance.ShowMainIconAds(1);
					PluginsBinding.Instance.ShowBanner(0f);
					DisableSettings();
					DisableBirdsShop();
					DisableCoinsShop();
					NavigationController.Instance.EnableWindowWithDelay( NavigationController.WindowType.mainMenu, 1.33f );
				}
				else
				{
					AndroidQuitGame();
				}
				break;
		}
	}
	
	/// <summary>
	/// Toggles pause during a run unless buttons are disabled, the countdown is running or the
	/// game-over popup is up.
	/// </summary>
	public void PauseKey()
	{
		if (ButtonManager.disableButtons)
			return;
		
		switch (currentState)
		{
			case State.game:				
				if (isPaused)
				{
					if (!resumingGame && !gameOverPopup.show)
                    {
						Instance.SetPause(false);
					}
				}
				else if (!resumingGame && !gameOverPopup.show)
				{
					Instance.SetPause(true);
				}
				break;
				
			case State.mainMenu:				
				break;
		}
	}
	
	/// <summary>
	/// Subscribes for a single popup answer; the handler unsubscribes itself and quits only on
	/// "YES".
	/// </summary>
	private void AndroidQuitGame()
	{
		PluginManager.PopupButtonClickEvent += HandlePluginManagerPopupButtonClickEvent;
		PluginManager.ShowPopup("Exit Game", "Do you want to exit the game?", new string[]{"YES", "NO"});
	}
	
	private void HandlePluginManagerPopupButtonClickEvent (string value)
	{
		PluginManager.PopupButtonClickEvent -= HandlePluginManagerPopupButtonClickEvent;
		if (value == "YES")
		{
			Application.Quit();
		}
	}
	
	/// <summary>
	/// One floor row of the generated level: whether the left and right walls have a spike.
	/// </summary>
	public struct LevelDataStruct
	{
		public bool leftSpike;
		public bool rightSpike;
		
		public LevelDataStruct (bool left, bool right)
		{
			leftSpike = left;
			rightSpike = right;
		}
	}
	#endregion

    /// <summary>
    /// single and multiplayer use the game-over popup and ghost recording; cashPlay ends runs at
    /// once with bird 0.
    /// </summary>
    public enum GameMode
    {
        single,
        multiplayer,
        cashPlay
    }

    /// <summary>
    /// The board SwitchBoard moves between; it decides whether Update is enabled.
    /// </summary>
    public enum State
    {
        mainMenu,
        game
    }
}
