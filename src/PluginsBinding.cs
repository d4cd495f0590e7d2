/*
 * Connects the game to a static native plugin manager for in-app purchases, ads, rewarded video,
 * app rating, cloud saves and leaderboards, and to the AMPWF multiplayer handler. Awake subscribes
 * a handler to each plugin event and OnDestroy removes the same set, so requests go out as static
 * PluginManager calls and results come back through those handlers, which update GameScript,
 * CloudButtonController and fields here. The banner, interstitial and icon ad requests return
 * early unless adsRemoved is false and pluginManagerIsReady is true. A persisted bonusType records
 * which reward a pending video or rating prompt answers. Cloud saves copy selected integer
 * PlayerPrefs into a string dictionary, serialize it and store it in the slot "save1".
 */
using System.IO;
using System;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PluginsBinding : MonoBehaviour
{
	public delegate void VideoButtonsChangeEventHandler(bool isAvailable);
	
	/// <summary>
	/// Stored in PlayerPrefs as an int (None 0, ContinueGame 1, FreeCoins 2), so reordering the
	/// members changes the meaning of a value saved earlier.
	/// </summary>
	public enum BonusType
	{
		None,
		ContinueGame,
		FreeCoins,
	}
	
	private static PluginsBinding instance;
	
	public event VideoButtonsChangeEventHandler VideoButtonsChange;
	/// <summary>
	/// Store product ids, indexed by casting a ProductName to int. PurchaseSuccessful also casts an
	/// index back to ProductName, so the enum values must follow this order.
	/// </summary>
	private string[] inAppId = { "smallDiamondPack", "mediumDiamondPack", "bigDiamondPack", "megaDiamondPack", "unlockAll", "easyMode" };
	/// <summary>
	/// Runs parallel to inAppId: the four diamond packs are consumable, and unlockAll and easyMode
	/// are not. BuyProduct passes the entry at the same index to the store.
	/// </summary>
	private bool[] isInAppConsumable = { true, true, true, true, false, false };
	/// <summary>
	/// Leaderboard ids, indexed by casting a LeaderboardName to int in ShowLeaderboard and
	/// ReportScore.
	/// </summary>
	private string[] leaderboardsNames = { "leaderboard_total", "leaderboard_total_easyMode" };

	private int highIconSize = 224;
	private string s0 = "iPhone";
	private string s1 = "iPad";
	private string s2 = "GalmeLor";

	public Texture2D savedImage;
	/// <summary>
	/// PNG bytes of savedImage, encoded once in Start when a texture is assigned.
	/// </summary>
	private byte[] imageData;

	public bool DEBUG_editorGameCenterSignedIn = false;
	public bool loadGameOnFirstStart = false;

	/// <summary>
	/// Maps the enum to its store id by array position. A value outside 0–5 throws
	/// IndexOutOfRangeException.
	/// </summary>
	public string GetProductString(ProductName product) 
	{
		return inAppId[(int)product];
	}

	/// <summary>
	/// Finds the scene instance lazily on first access. When none exists it logs an error and
	/// returns null, and it searches again on the next access.
	/// </summary>
	public static PluginsBinding Instance
	{
		get 
		{
            if (instance == null) 
			{	
                instance = FindObjectOfType(typeof(PluginsBinding)) as PluginsBinding;
                if (instance == null)
				{
                    Debug.LogError("PluginsBinding not found!");					
				}
	        }								
	        return instance;		
		}				
	}
	
	/// <summary>
	/// Becomes true only after PMIsReady runs. The ad methods gate on this field, while the public
	/// property below asks PluginManager directly.
	/// </summary>
	private static bool pluginManagerIsReady = false;
	
	/// <summary>
	/// Reports PluginManager's own readiness, not the private field set in PMIsReady.
	/// </summary>
	public static bool PluginManagerIsReady
	{
		get
		{
			return PluginManager.IsPluginManagerReady;
		}
	}
	
	public BlackPlane blackPlane;
	
	/// <summary>
	/// Runs PMIsReady immediately if the manager is already up and also subscribes for later
	/// readiness, then hooks every plugin callback before InitInapps and StartPluginManager start
	/// the plugin. It needs GameScript.Instance, iconAdsCamera and iconAds[0] with a Renderer to
	/// exist at this point.
	/// </summary>
	private void Awake()
	{
		if (PluginManager.IsPluginManagerReady == true)
		{
			PMIsReady();
		}
		PluginManager.PluginManagerIsReadyEvent += PMIsReady;
		PluginManager.PurchaseInappSucesfullEvent += PurchaseSuccessful;
		PluginManager.PurchaseInappFailEvent += PurchaseFailed;
		PluginManager.BackFromBackgroundEvent += ShowBackgroundAd;
		PluginManager.VideoWatchedWithSuccessEvent += VideoWatchedWithSuccess;
		PluginManager.FailWhileWathchingVideoEvent += FailWhileWatchingVideo;
		PluginManager.VideoWatchingCaneceledEvent += VideoWatchingCanceled;
		PluginManager.RateThisAppSuccessEvent += RateThisAppSuccess;
		PluginManager.RateThisAppFailEvent += RateThisAppFail;
		PluginManager.RateThisAppWasOpenEvent += RateThisAppOpened;
		PluginManager.DisableAllTouchesEvent += DisableAllTouches;
		PluginManager.EnableAllTouchesEvent += EnableAllTouches;

		PluginManager.RestoreInappsFailEvent += HandleRestoreInappsFailEvent;
		PluginManager.RestoreInappsSuccessfullEvent += HandleRestoreInappsSuccessfullEvent;
		
		PluginManager.SaveCloudSuccessEvent += HandleSaveCloudSuccessEvent;
		PluginManager.SaveCloudFailEvent += HandleSaveCloudFailEvent;
		PluginManager.LoadCloudSuccessEvent += HandleLoadCloudSuccessEvent;
		PluginManager.LoadCloudFailEvent += HandleLoadCloudFailEvent;
		
		PluginManager.LoginInGCSuccessfullEvent += HandleLoginInGCSuccessfullEvent;
		PluginManager.LoginInGCFailEvent += HandleLoginInGCFailEvent;
		
		PluginManager.SelectCloudSuccessEvent += HandleSelectCloudSuccessEvent;
		PluginManager.SelectCloudFailEvent += HandleSelectCloudFailEvent;
		
		PluginManager.CheckCloudFailEvent += HandleCheckCloudFailEvent;
		PluginManager.CheckCloudSuccessEvent += HandleCheckCloudSuccessEvent;
		
		GameScript.Instance.OnGameOver += AndroidSaveGame;

		// Registers the product id list with the plugin. The same array also serves as the lookup
		// table for purchases.
		PluginManager.InitInapps(inAppId);
		PluginManager.StartPluginManager();
		
		AMPWFHandler.AMPWFInitializedEvent += HandlerAMPWFInitialized;
		
		// Covers the case where the multiplayer handler finished initializing before this
		// subscription, so HandlerAMPWFInitialized still runs.
		if (AMPWFHandler.IsInitialized() == true)
		{
			HandlerAMPWFInitialized();
		}

		AMPWFHandler.DisableTouchesInGame += AmpwfDisableButtons;
		AMPWFHandler.EnableTouchesInGame += AmpwfEnableButtons;
		
		// Cached once here, so later screen-size changes don't reach ShowPauseIconAds or
		// ShowMainIconAds.
		iconSize = CalculateIconScreenSize();
	}

	/// <summary>
	/// Removes every subscription made in Awake, so the static plugin events stop holding this
	/// destroyed object.
	/// </summary>
	private void OnDestroy()
	{
		PluginManager.PluginManagerIsReadyEvent -= PMIsReady;
		PluginManager.PurchaseInappSucesfullEvent -= PurchaseSuccessful;
		PluginManager.PurchaseInappFailEvent -= PurchaseFailed;
		PluginManager.BackFromBackgroundEvent -= ShowBackgroundAd;
		PluginManager.VideoWatchedWithSuccessEvent -= VideoWatchedWithSuccess;
		PluginManager.FailWhileWathchingVideoEvent -= FailWhileWatchingVideo;
		PluginManager.VideoWatchingCaneceledEvent -= VideoWatchingCanceled;
		PluginManager.RateThisAppSuccessEvent -= RateThisAppSuccess;
		PluginManager.RateThisAppFailEvent -= RateThisAppFail;
		PluginManager.RateThisAppWasOpenEvent -= RateThisAppOpened;
		PluginManager.DisableAllTouchesEvent -= DisableAllTouches;
		PluginManager.EnableAllTouchesEvent -= EnableAllTouches;

		PluginManager.RestoreInappsFailEvent -= HandleRestoreInappsFailEvent;
		PluginManager.RestoreInappsSuccessfullEvent -= HandleRestoreInappsSuccessfullEvent;
		
		PluginManager.SaveCloudSuccessEvent -= HandleSaveCloudSuccessEvent;
		PluginManager.SaveCloudFailEvent -= HandleSaveCloudFailEvent;
		PluginManager.LoadCloudSuccessEvent -= HandleLoadCloudSuccessEvent;
		PluginManager.LoadCloudFailEvent -= HandleLoadCloudFailEvent;
		
		PluginManager.LoginInGCSuccessfullEvent -= HandleLoginInGCSuccessfullEvent;
		PluginManager.LoginInGCFailEvent -= HandleLoginInGCFailEvent;
		
		PluginManager.SelectCloudSuccessEvent -= HandleSelectCloudSuccessEvent;
		PluginManager.SelectCloudFailEvent -= HandleSelectCloudFailEvent;
		
		PluginManager.CheckCloudFailEvent -= HandleCheckCloudFailEvent;
		PluginManager.CheckCloudSuccessEvent -= HandleCheckCloudSuccessEvent;
		
		// Unlike Awake, this tolerates a missing GameScript instance.
		if (GameScript.Instance != null)
		{
			GameScript.Instance.OnGameOver -= AndroidSaveGame;
		}
		
		AMPWFHandler.AMPWFInitializedEvent -= HandlerAMPWFInitialized;
		
		AMPWFHandler.DisableTouchesInGame -= AmpwfDisableButtons;
		AMPWFHandler.EnableTouchesInGame -= AmpwfEnableButtons;
		
		// Clearing the static reference makes the next Instance access search the scene again.
		instance = null;
	}

	private void Start()
	{
		if (savedImage != null)
		{
			imageData = savedImage.EncodeToPNG();
		}

		InitMultiplayer();
	}
	
	public bool showIconsAfterRate = false;
	
	/// <summary>
	/// Reads the end-game ad interval from the remote config and then marks the manager ready for
	/// the ad methods.
	/// </summary>
	private void PMIsReady()
	{
		Debug.Log("PluginsBindings.PMISReady");
		
		{
			// A missing or non-integer value falls back to 1, which shows the game-over ad on
			// every attempt. For example, "3" parses to 3.
			if (int.TryParse(PluginManager.GetRemoteParameter("END_GAME_AD_INTERVAL"), out endGameAdInterval) == false)
			{
				endGameAdInterval = 1;
			}
		}
		
		pluginManagerIsReady = true;
	}
	
	/// <summary>
	/// Backed by PlayerPrefs key "BonusType", so the pending reward type persists across sessions
	/// until a handler resets it to None.
	/// </summary>
	private BonusType bonusType
	{
		get
		{
			return (BonusType)PlayerPrefs.GetInt("BonusType", (int)BonusType.None);
		}
		set
		{
			PlayerPrefs.SetInt("BonusType", (int)value);
		}
	}
	
	/// <summary>
	/// Finds the product by an exact, case-sensitive match against inAppId and grants it. An
	/// unknown id grants nothing, but the purchase indicator is still hidden.
	/// </summary>
	private void PurchaseSuccessful(string productId)
	{
		for (int i = 0; i < inAppId.Length; i++)
		{
			if (productId.Equals(inAppId[i]))
			{
				SuccessfulBuyProduct((ProductName)i);
				break;
			}
		}
		HideIndicator();
	}

	/// <summary>
	/// Ghost data for the current challenge, set by HandlerPlayChallenge from the multiplayer
	/// callback.
	/// </summary>
	[HideInInspector] public string currentPrimaryData;
	[HideInInspector] public string currentAdditionalData;
	public Sprite currentGhostIco;

	public void InitMultiplayer()
	{
		Debug.Log ("_InitMultiplayer");
		// HandlerPlayChallenge runs when a challenge starts, and HandlerBackFromBattlesScreen runs
		// when the player leaves the battles screen.
		AMPWFHandler.StartAMPWFManager (HandlerPlayChallenge, HandlerBackFromBattlesScreen);
	}
	
	/// <summary>
	/// Static so Awake can call it directly when the handler is already initialized. It tells
	/// GameScript that multiplayer is ready and sets ghostVersion to 2.
	/// </summary>
	private static void HandlerAMPWFInitialized()
	{
		GalmeLorLibrary.LogW ("____HandlerAMPWFInitialized", false);
		Debug.Log ("____HandlerAMPWFInitialized");

		GameScript.Instance.MultiplayerInitialized ();
		AMPWFHandler.Instance.ghostVersion = 2;
	}
	
	/// <summary>
	/// Clears icon ads so they don't sit over the multiplayer screen, and lets push notifications
	/// start games while it is open.
	/// </summary>
	public void ShowMultiplayerScreen()
	{
		AMPWFHandler.ShowMultiplayerScreen ();

		HideAllIconAds();
		AMPWFHandler.AllowPushStartsGame (true); 
	}
	
	/// <summary>
	/// Switches GameScript to multiplayer and stores the challenge's ghost data before moving the
	/// board to the game state. score and profilePicture are only logged.
	/// </summary>
	private void HandlerPlayChallenge(bool isChallenged, string category, string primaryData = null, string additionalData = null, float? score = null, string opponentName = null, Sprite profilePicture = null)
	{
		Debug.Log ("PlayChallenge, isChallenged = " + isChallenged +
			", category = " + category +
			", primaryData = " + primaryData +
			", additionalData = " + additionalData +
			", score = " + score +
			", opponentName = " + opponentName +
			", profilePicture = " + profilePicture);

		PluginManager.CloseRateThisApp ();

		GameScript.Instance.gameMode = GameScript.GameMode.multiplayer;

		GameScript.Instance.challenged = isChallenged;
		currentPrimaryData = primaryData;
		currentAdditionalData = additionalData;
		// The ghost icon from any previous challenge is cleared, and only the opponent name
		// carries over.
		currentGhostIco = null;

		currentGhostName = opponentName;
		// Stops push notifications from starting another game during this match. ReportDuelScore
		// and HandlerBackFromBattlesScreen turn it back on.
		AMPWFHandler.AllowPushStartsGame (false);

		GameScript.Instance.SwitchBoard(GameScript.State.game);
	}

	/// <summary>
	/// Returns false until the handler is initialized. After that it returns true whenever
	/// IsLoggedIn is true, including when multiplayerBlocked is set, through the second IsLoggedIn
	/// check.
	/// </summary>
	public bool CanShowChallangeAFriendButton()
	{
		if (AMPWFHandler.IsInitialized ()) 
		{
			if (AMPWFHandler.IsLoggedIn () && AMPWFManager.Instance.multiplayerBlocked == false) 
			{
				if (AMPWFUtil.IsLoggedInToFB ()) 
				{
					return true;
				}
				
				if (AMPWFManager.Instance.isLoggedInAsGuest == true) 
				{
					return true;
				}
			}
			
			if (AMPWFHandler.IsLoggedIn ()) 
			{
				return true;
			}
			
			return false;
		}
		
		return false;
	}

	public bool IsGameCenterSignedIn()
	{
		return PluginManager.Instance.gameCenterIsSignedIn ();
	}
	
	public string currentGhostName = string.Empty;

	/// <summary>
	/// Always forwards to the handler. Icon ads are hidden and push starts are disabled only when
	/// logged in and multiplayer is not blocked.
	/// </summary>
	public void ChallangeAFriend()
	{
		if (AMPWFHandler.IsInitialized ()) 
		{
			if (AMPWFHandler.IsLoggedIn () && AMPWFManager.Instance.multiplayerBlocked == false) 
			{
				HideAllIconAds ();
				AMPWFHandler.AllowPushStartsGame (false);
			}
		}
		AMPWFHandler.ChallangeAFriend ();
	}
	
	/// <summary>
	/// The score also becomes the text "floor N", for example 12 gives "floor 12". Nothing is sent
	/// unless logged in, and in that case icon ads are hidden and push starts are allowed again.
	/// </summary>
	public void ReportDuelScore(int score)
	{
		if (AMPWFHandler.IsLoggedIn () == true) 
		{
			AMPWFHandler.ReportDuelScore (score, "floor " + score, "open", null, null);
		
			HideAllIconAds();
			AMPWFHandler.AllowPushStartsGame (true);
		}
	}
	
	public void ReportDuelScore(int score, string primaryData, string additionalData)
	{
		if (AMPWFHandler.IsLoggedIn() == true)
		{
			AMPWFHandler.ReportDuelScore(score, "floor " + score, "open", primaryData, additionalData);
			
			HideAllIconAds();
			AMPWFHandler.AllowPushStartsGame (true);
		}
	}

	/// <summary>
	/// Same "floor N" text as ReportDuelScore, but it leaves icon ads and push starts alone.
	/// </summary>
	public void ReportHighscore(int score)
	{
		if (AMPWFHandler.IsLoggedIn() == true)
		{
			AMPWFHandler.ReportHighscore(score, "floor " + score, "open", null, null);
		}
	}
	
	public void ReportHighscore(int score, string primaryData, string additionalData)
	{
		if (AMPWFHandler.IsLoggedIn() == true)
		{
			AMPWFHandler.ReportHighscore(score, "floor " + score, "open", primaryData, additionalData);
		}
	}
	
	/// <summary>
	/// Restores the menu after the battles screen: banner, main icon ads, push starts and the
	/// challenge count badge. It also leaves multiplayer back into easy mode when GameScript asked
	/// for it.
	/// </summary>
	private void HandlerBackFromBattlesScreen()
	{
		// Cancelling first keeps a single pending re-enable, so buttons come back 0.5 s after the
		// last return, not once per call.
		CancelInvoke("AmpwfEnableButtons");
		Invoke("AmpwfEnableButtons", 0.5f);

		Debug.Log("BackFromBattlesScreen");

		ShowBanner(0.0f);
		ShowMainIconAds();
		AMPWFHandler.AllowPushStartsGame (true);
		GetChallengeCounts ();

		if (GameScript.Instance.backToEasyModeOnBackFromMulitplayer == true)
		{
			GameScript.Instance.backToEasyModeOnBackFromMulitplayer = false;

			GameScript.Instance.SwitchEasyMode ();
		}

		GameScript.Instance.UpdateMainButtons();
	}

	public void FirstChallangeCheck()
	{
		StartCoroutine( "FirstCheckChallangesCount");
	}

	/// <summary>
	/// Waits 0.5 s, then polls the battle count every 0.33 s until it has a value. It passes the
	/// count to GameScript or gives up quietly.
	/// </summary>
	private IEnumerator FirstCheckChallangesCount()
	{
		yield return new WaitForSeconds(0.5f);
		
		int? count = null;
		
		int attempts = 0;
		
		do
		{
			count = AMPWFHandler.GetBattleCount();
			
			yield return new WaitForSeconds(0.33f);
			
			// The post-increment compares the old value, so the loop stops on the 27th poll (about
			// 9.4 s) even if that poll returned a count.
			if (attempts++ > 25)
			{
				Debug.Log("(count==null) - FirstCheckChallangesCount coroutine canceled");
				yield break;
			}
		}
		while (count.HasValue == false);
		
		GameScript.Instance.SetChallangesCountNotification(count.Value);
		yield break;
	}
	
	/// <summary>
	/// Single, non-retrying poll. When the count is not yet known, the badge is left unchanged.
	/// </summary>
	public void GetChallengeCounts()
	{
		int? count = AMPWFHandler.GetBattleCount();

		if (count.HasValue == true)
		{
			GameScript.Instance.SetChallangesCountNotification(count.Value);
		}
	}

	/// <summary>
	/// Three independent reasons to disable buttons: one set by AMPWF events, one by PluginManager
	/// touch events and one by ForceSetDisableButton. Each source clears only its own flag.
	/// </summary>
	private bool ampwfDisableButtons = false;
	private bool pmDisableButtons = false;
	private bool myDisableButtons = false;

	/// <summary>
	/// Buttons stay disabled while any one of the three sources still has its flag set.
	/// </summary>
	public bool DisabledButtons
	{
		get
		{
			if (Logger.DEBUG == true)
			{
				Debug.Log ("get: DisabledButtons = " + (ampwfDisableButtons || pmDisableButtons || myDisableButtons) + 
					" (ampwfDisableButtons = " + ampwfDisableButtons + ", pmDisableButtons = " + pmDisableButtons + ", myDisableButtons = " + myDisableButtons + ")");
			}

			return ampwfDisableButtons || pmDisableButtons || myDisableButtons;
		}
	}

	private void AmpwfDisableButtons()
	{
		ampwfDisableButtons = true;
	}

	private void AmpwfEnableButtons()
	{
		ampwfDisableButtons = false;
	}


	#region

	/// <summary>
	/// Integer PlayerPrefs keys copied to and from the cloud save, with keys spelled exactly as
	/// stored.
	/// </summary>
	string[] intPrefsKeys = new string[]{"points", "gamesPlayed", "bestFloorReached", "AdsRemoved", "easyModee", "easyModePurchased", "lastReachedFloor"};
	/// <summary>
	/// Shared buffer for cloud saves. AndroidSaveGame only adds or overwrites entries, and a
	/// successful load replaces the whole dictionary with the cloud copy.
	/// </summary>
	Dictionary<string, string> Dict = new Dictionary<string, string>();

	/// <summary>
	/// Limits what Deserialize may create: only types in an assembly whose name starts with
	/// "mscorlib" that are System.String or in System.Collections.Generic. Any other type aborts
	/// with SerializationException.
	/// </summary>
	private sealed class SaveDataBinder : SerializationBinder
	{
		public override Type BindToType(string assemblyName, string typeName)
		{
			// The generic namespace prefix covers the dictionary itself and its internal comparer
			// and pairs. The type is then resolved from "typeName, assemblyName".
			if (assemblyName.StartsWith("mscorlib") && (typeName == "System.String" || typeName.StartsWith("System.Collections.Generic.")))
			{
				return Type.GetType(string.Format("{0}, {1}", typeName, assemblyName));
			}

			throw new SerializationException("Unexpected type in saved game data: " + typeName);
		}
	}

	/// <summary>
	/// Writes the dictionary with BinaryFormatter into memory and returns the bytes for
	/// PluginManager.SaveGame.
	/// </summary>
	private byte[] Serialize(Dictionary<string, string> data)
	{
		MemoryStream ms = new MemoryStream();
		BinaryFormatter bf = new BinaryFormatter();
		bf.Serialize(ms, data);
		return ms.ToArray();
	}

	/// <summary>
	/// Reverses Serialize through SaveDataBinder. Data whose root is not a Dictionary&lt;string,
	/// string&gt; fails the cast with InvalidCastException.
	/// </summary>
	private Dictionary<string, string> Deserialize(byte[] data)
	{
		MemoryStream ms = new MemoryStream(data);
		BinaryFormatter bf = new BinaryFormatter();
		bf.Binder = new SaveDataBinder();
		return (Dictionary<string, string>) bf.Deserialize(ms);
	}
	

	
	/// <summary>
	/// Runs on every game over and after each purchase. It copies the listed int prefs and every
	/// bird entry into Dict as decimal strings, serializes Dict and saves it to slot "save1". The
	/// outcome arrives through HandleSaveCloudSuccessEvent or HandleSaveCloudFailEvent.
	/// </summary>
	public void AndroidSaveGame()
	{
		#region 

		if (Logger.DEBUG == true)
		{
			Debug.LogWarning ("AndroidSaveGame 0: , loadGameOnFirstStart = " + loadGameOnFirstStart + ", IsGameCenterSignedIn() = " + Instance.IsGameCenterSignedIn ());
		}

		if (Instance.IsGameCenterSignedIn() == false)
		{
			if (Logger.DEBUG == true)
			{
				Debug.LogWarning ("SavePlayerPrefsToCloud: !PluginsBinding.Instance.IsGameCenterSignedIn()");
			}

			return;
		}
		else if (loadGameOnFirstStart == true)
		{
			// While the first-start load is pending, saving is skipped so local values can't
			// overwrite the cloud copy before it is read.
			return;
		}
		
		if (Logger.DEBUG == true) Debug.LogWarning("AndroidSaveGame 1");
		
		for (int i = 0; i < intPrefsKeys.Length; i++)
		{
			if (PlayerPrefs.HasKey(intPrefsKeys[i]))
			{
				if (Logger.DEBUG == true)
				{
					Debug.Log ("TRUE PlayerPrefs.HasKey: " + intPrefsKeys[i] + ", PlayerPrefs.GetInt(intPrefsKeys[i]) = " + PlayerPrefs.GetInt(intPrefsKeys[i]));
				}

				// Values are stored as text, for example points 1500 becomes "1500".
				// HandleLoadCloudSuccessEvent parses them back with Convert.ToInt32.
				Dict[intPrefsKeys[i]] = PlayerPrefs.GetInt(intPrefsKeys[i]).ToString();
			}
			else
			{
				if (Logger.DEBUG == true)
				{
					Debug.Log ("FALSE PlayerPrefs.HasKey: " + intPrefsKeys[i]);
				}
			}
		}

		// Bird keys come from GameScript, so the bird count and names must match between the
		// saving and loading builds.
		for (int i = 0; i < GameScript.Instance.BirdsCount; i++)
		{
			if (PlayerPrefs.HasKey(GameScript.Instance.GetBirdName(i)) == true)
			{
				Dict[GameScript.Instance.GetBirdName(i)] = PlayerPrefs.GetInt(GameScript.Instance.GetBirdName(i), 0).ToString();
			}
		}

		byte[] dataToPlayerPrefs = Serialize(Dict);

		// The cloud button shows syncing until one of the save callbacks sets ok or failed.
		PluginManager.SaveGame ("save1", dataToPlayerPrefs);
		CloudButtonController.Instance.SetState(CloudButtonController.State.syncing);

		#endregion
	}

	/// <summary>
	/// Requests slot "save1". Data arrives in HandleLoadCloudSuccessEvent, and a failure arrives in
	/// HandleLoadCloudFailEvent.
	/// </summary>
	public void AndroidLoadGame()
	{
		if (Logger.DEBUG == true) Debug.LogWarning("AndroidLoadGame");

		if (Instance.IsGameCenterSignedIn() == false)
		{
			if (Logger.DEBUG == true) Debug.LogWarning("!PluginsBinding.Instance.IsGameCenterSignedIn()");
			return;
		}

		PluginManager.LoadGameData ("save1");
		CloudButtonController.Instance.SetState(CloudButtonController.State.syncing);
	}

	/// <summary>
	/// Opens the plugin's save picker. The chosen file name comes back through
	/// HandleSelectCloudSuccessEvent, which loads it.
	/// </summary>
	public void AndroidLoadGameWithGUI()
	{
		if (Logger.DEBUG == true) Debug.LogWarning("AndroidLoadGameWithGUI");
		
		if (Instance.IsGameCenterSignedIn() == false)
		{
			if (Logger.DEBUG == true) Debug.LogWarning("!PluginsBinding.Instance.IsGameCenterSignedIn()");
			return;
		}
		
		PluginManager.ShowSelectUI();
	}
	
	private void HandleLoadCloudFailEvent()
	{
		// Clearing the flag on failure lets AndroidSaveGame upload local progress again.
		loadGameOnFirstStart = false;
		if (Logger.DEBUG == true) PluginManager.ShowPopup("Logger.DEBUG", "Loading saved progress from cloud failed.", "Ok");
		CloudButtonController.Instance.SetState(CloudButtonController.State.failed);
	}
	
	/// <summary>
	/// Applies the cloud copy to PlayerPrefs and treats it as authoritative. Each known key is set
	/// from the save or deleted locally when the save lacks it, and then GameScript reloads its
	/// state.
	/// </summary>
	private void HandleLoadCloudSuccessEvent(byte[] data)
	{
		loadGameOnFirstStart = false;
		// An empty payload means there is no save yet, so local prefs stay untouched.
		if (data.Length == 0)
		{
			CloudButtonController.Instance.SetState(CloudButtonController.State.ok);
			return;
		}
		
		// Replacing Dict here means the next AndroidSaveGame starts from the loaded entries.
		Dict = Deserialize(data);

		if (Logger.DEBUG == true) Debug.Log("OnSavedGameDataRead: Dict.Count = " + Dict.Count);

		for (int i = 0; i < intPrefsKeys.Length; i++)
		{
			if (Dict.ContainsKey(intPrefsKeys[i]))
			{
				if (Logger.DEBUG == true) Debug.Log("Dict.ContainsKey: " + intPrefsKeys[i] + ", Dict[intPrefsKeys[i]] = " + Dict[intPrefsKeys[i]]);

				// A stored value that isn't a valid int throws FormatException and stops the load
				// partway through.
				PlayerPrefs.SetInt(intPrefsKeys[i], Convert.ToInt32(Dict[intPrefsKeys[i]]));
			}
			else
			{
				// A key missing from the cloud copy is removed locally, so the local value reverts
				// to whatever default the game uses.
				if (PlayerPrefs.HasKey(intPrefsKeys[i]) == true)
				{
					PlayerPrefs.DeleteKey(intPrefsKeys[i]);
				}
			}
		}

		for (int i = 0; i < GameScript.Instance.BirdsCount; i++)
		{
			if (Dict.ContainsKey(GameScript.Instance.GetBirdName(i)) == true)
			{
				PlayerPrefs.SetInt(GameScript.Instance.GetBirdName(i), Convert.ToInt32(Dict[GameScript.Instance.GetBirdName(i)]));
			}
			else
			{
				if (PlayerPrefs.HasKey(GameScript.Instance.GetBirdName(i)) == true)
				{
					PlayerPrefs.DeleteKey(GameScript.Instance.GetBirdName(i));
				}
			}
		}

		// Only runs after every pref has been written, so GameScript sees the complete loaded
		// state.
		GameScript.Instance.RefreshLoadGame();

		if (Logger.DEBUG == true) PluginManager.ShowPopup("Logger.DEBUG", "Your progress was successfuly loaded from cloud.", "Ok");
		CloudButtonController.Instance.SetState(CloudButtonController.State.ok);
	}
			
	private void HandleSaveCloudFailEvent()
	{
		if (Logger.DEBUG == true) PluginManager.ShowPopup("Logger.DEBUG", "Saving progress to cloud failed.", "Ok");
		CloudButtonController.Instance.SetState(CloudButtonController.State.failed);
	}
	
	private void HandleSaveCloudSuccessEvent()
	{
		if (Logger.DEBUG == true) Debug.LogWarning("HandleSaveCloudSuccessEvent!");

		CloudButtonController.Instance.SetState(CloudButtonController.State.ok);
	}
	
	private void HandleSelectCloudFailEvent()
	{
		if (Logger.DEBUG == true) Debug.LogWarning("HandleSelectCloudFailEvent!");
	}
	
	/// <summary>
	/// Loads whichever save the player picked in the picker, which need not be "save1".
	/// </summary>
	private void HandleSelectCloudSuccessEvent(string fileName)
	{
		if (Logger.DEBUG == true) Debug.LogWarning("HandleSelectCloudSuccessEvent!");

		PluginManager.LoadGameData (fileName);
	}

    /// <summary>
    /// Marks the sign-in as failed in both GameScript and the cloud button.
    /// </summary>
    private void HandleLoginInGCFailEvent()
    {
        if (Logger.DEBUG == true) PluginManager.ShowPopup("Logger.DEBUG", "Login to GPGC failed.", "OK");
		GameScript.Instance.ChangeGPGCStatus(false, false);
        CloudButtonController.Instance.SetState(CloudButtonController.State.failed);
    }
	
	private void HandleLoginInGCSuccessfullEvent()
	{
		GameScript.Instance.ChangeGPGCStatus(true, true);
		
		// The flag is cleared only when the load answers, so AndroidSaveGame keeps skipping saves
		// until the cloud copy has been read.
		if (loadGameOnFirstStart == true)
		{
			AndroidLoadGame();
		}
	}
	
	private void HandleCheckCloudSuccessEvent(int value)
	{
		if (Logger.DEBUG == true) Debug.LogWarning("!! !! HandleCheckCloudSuccessEvent: value = " + value);
	}
	
	private void HandleCheckCloudFailEvent()
	{
		if (Logger.DEBUG == true) Debug.LogWarning("!! !! HandleCheckCloudFailEvent");
	}
	
	#endregion

	void HandleRestoreInappsSuccessfullEvent ()
	{
		PluginManager.ShowPopup("Restore purchase", "Restore purchase successful", "OK");

		HideIndicator();
	}
		
	void HandleRestoreInappsFailEvent ()
	{
		PluginManager.ShowPopup("Restore purchase", "Restore purchase failed", "OK");

		HideIndicator();
	}

	/// <summary>
	/// Credits the product's effect, with points 1000, 5000, 10000 or 50000 for the diamond packs.
	/// Every product, including unlocks, then removes ads. logEvent defaults to true.
	/// </summary>
	private void SuccessfulBuyProduct(ProductName product, bool logEvent = true)
	{
		switch (product)
		{
			case ProductName.SmallDiamondPack:
			GameScript.Instance.Points += 1000;
			break;
			
			case ProductName.MediumDiamondPack:
			GameScript.Instance.Points += 5000;
			break;
			
			case ProductName.BigDiamondPack:
			GameScript.Instance.Points += 10000;
			break;
			
			case ProductName.MegaDiamondPack:
			GameScript.Instance.Points += 50000;
			break;
			
			case ProductName.UnlockAll:
			GameScript.instance.UnlockAllBirds();
			break;
			case ProductName.EasyMode:
			GameScript.instance.UnlockEasyMode ();
			break;
		}
		// Runs for every product type, so any successful purchase turns ads off.
		RemoveAds();
		// BuyProduct paused a running game-over countdown. After a purchase it restarts from 3.2 s
		// so the player doesn't lose the continue window.
		if ((GameScript.Instance.gameOverPopup.timer.running == true) && (GameScript.Instance.gameOverPopup.timer.pause == true))
        {
             GameScript.Instance.gameOverPopup.timer.CancelCountdown();
             GameScript.Instance.gameOverPopup.timer.StartCountDown(3.2f, false);
        }

		if (logEvent == true)
		{
			EventManager.Instance.LogEventPurchaseIAP(EventManager.FlurryEvents.PURCHASE_FINISHED_, product);
		}

		// Pushes the new points or unlock to the cloud save. AndroidSaveGame skips this when not
		// signed in.
		Instance.AndroidSaveGame();
	}

	/// <summary>
	/// In-memory flag set by RemoveAds. The banner, interstitial and icon ad requests return early
	/// once it is true.
	/// </summary>
	public bool adsRemoved = false;
	
	private void RemoveAds()
	{
		adsRemoved = true;
		GameScript.Instance.RemoveAds();
		BlockAllAds();
	}
	
	private void PurchaseFailed(string productId)
	{
		PluginManager.ShowPopup("Purchase Failed", "You can try again later", "Ok");
		HideIndicator();
	}
	
	/// <summary>
	/// Restores the audio and countdown that ShowVideo paused, then grants the reward stored in
	/// bonusType and resets it to None. This lets another video request through.
	/// </summary>
	private void VideoWatchedWithSuccess(int value)
	{
		AudioListener.volume = 1f;
		GameScript.Instance.gameOverPopup.timer.pause = false;
		EventManager.Instance.LogEvent(EventManager.FlurryEvents.VIDEO_AD_SUCCESS);
		
		// None grants nothing here, so a stray success callback with no pending request only
		// clears state.
		switch (bonusType)
		{
			case BonusType.ContinueGame:
			GameScript.Instance.GameOverSaveMe(true);
			break;
			case BonusType.FreeCoins:

			GameScript.Instance.AddCoinsForVideo();
			break;
		}
		bonusType = BonusType.None;
		waitForVideoOrOfferWallResponse = false;

		GameScript.Instance.UpdateVideoButtonInMainMenu();
		// ShowVideo unlocked ads to play the video, so a player who removed ads gets them blocked
		// again.
		if (adsRemoved == true)
		{
			PluginManager.BlockAllAds();
		}
	}
	
	/// <summary>
	/// Same cleanup as a successful video but without a reward, so bonusType keeps its value until
	/// the next request or rating prompt overwrites it.
	/// </summary>
	private void FailWhileWatchingVideo()
	{
		AudioListener.volume = 1f;
		GameScript.Instance.gameOverPopup.timer.pause = false;
		EventManager.Instance.LogEvent(EventManager.FlurryEvents.VIDEO_AD_FAIL);
		
		PluginManager.ShowPopup("Sorry", "No video available\nat the moment.", "Ok");

		waitForVideoOrOfferWallResponse = false;

		GameScript.Instance.UpdateVideoButtonInMainMenu();
		if (adsRemoved == true)
		{
			PluginManager.BlockAllAds();
		}
	}
	
	/// <summary>
	/// No reward on cancel. The popup explains that the whole video is needed.
	/// </summary>
	private void VideoWatchingCanceled()
	{
		AudioListener.volume = 1f;
		GameScript.Instance.gameOverPopup.timer.pause = false;
		EventManager.Instance.LogEvent(EventManager.FlurryEvents.VIDEO_AD_CANCEL);
		
		PluginManager.ShowPopup("Sorry", "You need to watch\nthe whole video to\nget a bonus!", "Ok");

		waitForVideoOrOfferWallResponse = false;

		GameScript.Instance.UpdateVideoButtonInMainMenu();
		if (adsRemoved == true)
		{
			PluginManager.BlockAllAds();
		}
	}
	
	/// <summary>
	/// True while the purchase indicator is shown. The rating handlers also clear it.
	/// </summary>
	public bool waitingForPurchase = false;
	
	/// <summary>
	/// The switch has no effect. The handler restores the banner, shows the main icons once if
	/// requested, closes the overlay, records the rating and clears bonusType and
	/// waitingForPurchase.
	/// </summary>
	private void RateThisAppSuccess()
	{
		switch (bonusType)
		{
			case BonusType.ContinueGame:
			break;
			case BonusType.FreeCoins:
			break;
		}
		
		ShowBanner();

		// One-shot flag: it is consumed here so a later rating result doesn't show the icons
		// again, and the icons appear after 1 s.
		if (showIconsAfterRate == true)
		{
			showIconsAfterRate = false;
			ShowMainIconAds(1f);
		}
		
		GameScript.Instance.whitePlaneAnim.Hide();
		GameScript.Instance.Rated();

		bonusType = BonusType.None;
		waitingForPurchase = false;
		EventManager.Instance.LogEvent(EventManager.FlurryEvents.RATE_THIS_APP_SUCCESS);
	}
	
	/// <summary>
	/// Same cleanup as a successful rating without calling GameScript.Rated or logging an event.
	/// </summary>
	private void RateThisAppFail()
	{
		switch (bonusType)
		{
			case BonusType.ContinueGame:
			break;
			case BonusType.FreeCoins:
			break;
		}

		ShowBanner();

		if (showIconsAfterRate == true)
		{
			showIconsAfterRate = false;
			ShowMainIconAds(1f);
		}

		GameScript.Instance.whitePlaneAnim.Hide();
		bonusType = BonusType.None;
		waitingForPurchase = false;
	}
	
	private void RateThisAppOpened()
	{
		GameScript.Instance.OpenedRate();
	}
	
	private void DisableAllTouches()
	{
		pmDisableButtons = true;
	}
	
	private void EnableAllTouches()
	{
		pmDisableButtons = false;
	}

	/// <summary>
	/// Sets only this object's own disable reason. The AMPWF and plugin flags can still keep
	/// buttons disabled.
	/// </summary>
	public void ForceSetDisableButton(bool state)
	{
		myDisableButtons = state;
	}

	/// <summary>
	/// Blocks ads and pauses a running game-over countdown before opening the store, then shows the
	/// blocking indicator. The result arrives in PurchaseSuccessful or PurchaseFailed.
	/// </summary>
	public void BuyProduct(ProductName product)
	{
		BlockAllAds();

		if (GameScript.Instance.gameOverPopup.timer.running == true)
        {
            GameScript.Instance.gameOverPopup.timer.pause = true;
        }
		// The consumable flag is read from the same index as the product id.
		PluginManager.BuyInapp(inAppId[(int)product], isInAppConsumable[(int)product]);
		EventManager.Instance.LogEventPurchaseIAP(EventManager.FlurryEvents.PURCHASE_STARTED_, product);
		ShowIndicator();
	}
	
	/// <summary>
	/// Stores the bonus type first, so the rating callbacks, which reset it to None, see the
	/// request.
	/// </summary>
	public void ShowRateThisApp(BonusType type)
	{
		EventManager.Instance.LogEvent(EventManager.FlurryEvents.RATE_THIS_APP);
		bonusType = type;
		
		PluginManager.ShowRateThisApp();
	}
	
	/// <summary>
	/// Returns false without asking the plugin when ads are removed or IsInReview is true. Before
	/// the plugin is ready, IsInReview is true.
	/// </summary>
	public bool ShowAidemPrompt()
	{
		if (adsRemoved == true)
		{
			return false;
		}

		bool result = false;

		if (IsInReview() == true)
		{
			result = false;
		}
		else
		{				
			result = PluginManager.ShowAidemPrompt();
		}

		return result;
	}
	
	public bool ShowAidemPrompt(bool now)
	{
		if (adsRemoved == true)
		{
			return false;
		}
		
		bool result = false;
		
		if (IsInReview() == true)
		{
			result = false;
		}
		else
		{				
			result = PluginManager.ShowAidemPrompt(now);
		}
		
		return result;
	}

	public void ShowMoreGames()
	{
		PluginManager.ShowMoreGames();
	}

	/// <summary>
	/// Shows the all-time scope of the chosen leaderboard.
	/// </summary>
	public void ShowLeaderboard(LeaderboardName leaderboard)
	{
		PluginManager.ShowLeaderboard(leaderboardsNames[(int)leaderboard], LeaderboardTimeScope.all);
	}
	
	public void ShowLeaderboards()
	{
		PluginManager.ShowLeaderboards(LeaderboardTimeScope.all);
	}
	
	public void ShowAchievements()
	{
		PluginManager.ShowAchievements();
	}
	
	public void ReportScore(int score, LeaderboardName leaderboard)
	{
		PluginManager.ReportScore(score, leaderboardsNames[(int)leaderboard]);
	}

	/// <summary>
	/// Called when the app returns from the background. It caches the ad right away, except in the
	/// editor, and decides 0.5 s later whether to show it.
	/// </summary>
	private void ShowBackgroundAd()
	{
		if (adsRemoved == true)
		{
			return;
		}

		if (pluginManagerIsReady == false)
		{
			return;
		}
		
		if (Application.isEditor == false)
		{
			PluginManager.CacheAdWithVariant("BACKGROUND_AD");
		}
		
		// This Invoke is not cancelled first, so quick repeated returns queue more than one check.
		Invoke("InvokedShowBackgroundAd", 0.5f);
	}
	
	private void InvokedShowBackgroundAd()
	{
		if (adsRemoved == true)
		{
			return;
		}

		if (pluginManagerIsReady == false)
		{
			return;
		}
		
		// Shows the ad only on the main menu or in a paused game, never during active play.
		if (GameScript.Instance.currentState == GameScript.State.mainMenu || 
			(GameScript.Instance.currentState == GameScript.State.game && GameScript.Instance.isPaused == true))
		{
			PluginManager.ShowCachedAdWithVariant("BACKGROUND_AD");
		}
	}
	
	/// <summary>
	/// Drops a pending main-menu ad, for example when leaving the menu before the delay ends.
	/// </summary>
	public void CancelShowMainMenuAd()
	{
		CancelInvoke("ShowMainMenuAdInvoke");
	}
	
	/// <summary>
	/// Caches the ad now and shows it after delay if the state is still main menu. Cancelling first
	/// leaves only the latest request pending.
	/// </summary>
	public void ShowMainMenuAd(float delay)
	{
		if (adsRemoved == true)
		{
			return;
		}

		if (pluginManagerIsReady == false)
		{
			return;
		}
		
		if (Application.isEditor == false)
		{
			PluginManager.CacheAdWithVariant("MAIN_MENU_AD");
		}
		
		CancelInvoke("ShowMainMenuAdInvoke");
		Invoke("ShowMainMenuAdInvoke", delay);
	}
	
	/// <summary>
	/// Same cache-then-show flow as the background ad, shown only if the main menu is still active
	/// 0.5 s later.
	/// </summary>
	public void ShowAppStartAd()
	{
		if (Logger.DEBUG == true)
		{
			Debug.LogWarning("ShowAppStartAd");
		}

		if (adsRemoved == true)
		{
			return;
		}

		if (pluginManagerIsReady == false)
		{
			return;
		}
		
		if (Application.isEditor == false)
		{
			PluginManager.CacheAdWithVariant("APP_START_AD");
		}
		
		Invoke("InvokedShowAppStartAd", 0.5f);
	}
	
	private void InvokedShowAppStartAd()
	{
		if (adsRemoved == true)
		{
			return;
		}
		
		if (pluginManagerIsReady == false)
		{
			return;
		}
		
		if (GameScript.Instance.currentState == GameScript.State.mainMenu)
		{
			PluginManager.ShowCachedAdWithVariant("APP_START_AD");
		}
	}
	
	public void ShowMainMenuAdInvoke()
	{
		if (Logger.DEBUG == true)
		{
			Debug.LogWarning("ShowMainMenuAdInvoke");
		}
		
		if (adsRemoved == true)
		{
			return;
		}
		
		if (pluginManagerIsReady == false)
		{
			return;
		}
		
		if (GameScript.Instance.currentState == GameScript.State.mainMenu)
		{
			PluginManager.ShowCachedAdWithVariant("MAIN_MENU_AD");
		}
	}

	/// <summary>
	/// Read-only view of the remote interval parsed in PMIsReady. It defaults to 1.
	/// </summary>
	public static int EndGameAdInterval
	{
		get
		{
			return endGameAdInterval;
		}
	}
	
	private static int endGameAdInterval = 1;
	/// <summary>
	/// Counts game-over ad attempts this session. Only ShowGameEndAd increments it.
	/// </summary>
	private long counterOfAttemptsToShowGameEndAds = 0;
	
	/// <summary>
	/// Applies the same test as ShowGameEndAd without incrementing, so it caches only when the next
	/// show will be allowed.
	/// </summary>
	public void CacheGameEndAd()
	{
		if (adsRemoved == true)
		{
			return;
		}

		if (pluginManagerIsReady == false)
		{
			return;
		}
		
		bool allow = false;
		
		// With interval 1, the very first attempt is allowed. Otherwise the counter must be a
		// nonzero multiple: with interval 3, counters 3 and 6 pass, which are the 4th and 7th game
		// overs.
		if (counterOfAttemptsToShowGameEndAds == 0 && EndGameAdInterval == 1)
		{
			allow = true;
		}
		else if (counterOfAttemptsToShowGameEndAds != 0 && counterOfAttemptsToShowGameEndAds % EndGameAdInterval == 0)
		{
			allow = true;
		}
		
		if (Logger.DEBUG == true)
		{
			Debug.LogWarning ("CacheGameEndAd: counterOfAttemptsToShowGameEndAds = " + counterOfAttemptsToShowGameEndAds + ", result = " + allow);
		}
		
		if (allow == true && Application.isEditor == false)
		{
			PluginManager.CacheAdWithVariant("GAMEOVER_AD");
		}
	}

	/// <summary>
	/// Decides with the current counter, then increments it even when nothing is shown. A remote
	/// interval of 0 makes the modulo throw DivideByZeroException from the second attempt onward.
	/// </summary>
	public void ShowGameEndAd()
	{
		if (Logger.DEBUG == true)
		{
			Debug.LogWarning ("ShowGameEndAd: counterOfAttemptsToShowGameEndAds = " + counterOfAttemptsToShowGameEndAds + ". EndGameAdInterval = " + EndGameAdInterval);
		}

		if (adsRemoved == true)
		{
			return;
		}

		if (pluginManagerIsReady == false)
		{
			return;
		}

		bool allow = false;
		
		if (counterOfAttemptsToShowGameEndAds == 0 && EndGameAdInterval == 1)
		{
			allow = true;
		}
		else if (counterOfAttemptsToShowGameEndAds != 0 && counterOfAttemptsToShowGameEndAds % EndGameAdInterval == 0)
		{
			allow = true;
		}
		
		// Incremented before the early-out on allow, so every call advances the cycle.
		counterOfAttemptsToShowGameEndAds++;
		
		if (Logger.DEBUG == true)
		{
			Debug.LogWarning ("ShowGameEndAd: result = " + allow);
		}
		
		if (allow == true)
		{
			PluginManager.ShowCachedAdWithVariant("GAMEOVER_AD");
		}
	}
	
	/// <summary>
	/// Checks only the manager's own readiness, not adsRemoved, so it still hides a banner after
	/// ads are removed.
	/// </summary>
	public void HideBanner()
	{
		if (Logger.DEBUG == true)
		{
			Debug.LogWarning("!!! HideBanner !!!");
		}

		if (PluginManager.IsPluginManagerReady == true)
		{
			PluginManager.HideBanner();
		}
	}
	
	/// <summary>
	/// With delay 0 the banner appears immediately. Otherwise it waits through Invoke, and the
	/// banner variant is picked when it actually appears.
	/// </summary>
	public void ShowBanner(float delay = 0)
	{
		if (adsRemoved == true)
		{
			if (Logger.DEBUG == true)
			{
				Debug.LogWarning("!!! ShowBanner: adsRemoved = " + adsRemoved);
			}
			return;
		}
		
		if (pluginManagerIsReady == false)
		{
			return;
		}
		
		// Hiding first makes a repeated call replace the current banner instead of stacking
		// another.
		HideBanner();

		if (delay == 0)
		{
			ShowBannerNow();
		}
		else
		{
			Invoke("ShowBannerNow", delay);
		}
	}

	/// <summary>
	/// Uses "GAME" in the game state and "MENU" in every other state, always at the bottom center.
	/// </summary>
	private void ShowBannerNow()
	{
		string bannerVariant = "MENU";
		
		if (GameScript.Instance.currentState == GameScript.State.game)
		{
			bannerVariant = "GAME";
		}
		
		if (Logger.DEBUG == true)
		{
			Debug.LogWarning ("ShowBanner: bannerVariant = " + bannerVariant);
		}
		
		// Checks the manager directly because a delayed Invoke can run after ShowBanner's checks.
		if (PluginManager.IsPluginManagerReady == true)
		{
			PluginManager.ShowBannerWithVariant(bannerVariant, BannerPosition.bottom_center);
		}
	}

	public void BlockAllAds()
	{
		Debug.Log("---- BlockAllAds");
		PluginManager.BlockAllAds();
	}

	public void UnlockAllAds()
	{
		Debug.Log("---- UnlockAllAds");
		PluginManager.UnlockAllAds();
	}
	
	public void ShowPopup(string title, string message, string button)
	{
		PluginManager.ShowPopup(title, message, button);
	}
	
	public void ShowPopup(string title, string message, string[] buttons)
	{
		PluginManager.ShowPopup(title, message, buttons);
	}
	
	/// <summary>
	/// Set while a video or offer wall request is pending. The video handlers and ShowOfferWall
	/// clear it.
	/// </summary>
	private bool waitForVideoOrOfferWallResponse = false;
	
	private void EmulateEditorVideoWatchedWithSuccess()
	{
		VideoWatchedWithSuccess(0);
	}
	
	/// <summary>
	/// Pauses audio and the game-over countdown, records the bonus type and asks the plugin for a
	/// rewarded video. The "GAME" variant is used for continuing a game and "COINS" for anything
	/// else.
	/// </summary>
	public void ShowVideo(BonusType type)
	{
		// The editor skips the plugin and reports success after a random 1.5–3 s. The pending flag
		// is not set there.
		if (Application.isEditor == true)
		{
			bonusType = type;

			AudioListener.volume = 0f;
			GameScript.Instance.gameOverPopup.timer.pause = true;

			Invoke ("EmulateEditorVideoWatchedWithSuccess", UnityEngine.Random.Range(1.5f, 3f));
		
			return;
		}

		string variant = "COINS";

		if (type == BonusType.ContinueGame)
		{
			variant = "GAME";
		}

		// Only one video or offer wall request may be pending; later calls are ignored until a
		// success, fail or cancel handler clears the flag. No handler answers an offer wall, so
		// ShowOfferWall clears the flag once the wall is shown.
		if (waitForVideoOrOfferWallResponse == false)
		{
			// Unlocks ads so the video can play after BuyProduct or RemoveAds blocked them. The
			// result handlers block them again if ads were removed.
			PluginManager.UnlockAllAds();

			EventManager.Instance.LogEvent(EventManager.FlurryEvents.VIDEO_AD_REQUESTED);
			AudioListener.volume = 0f;

			GameScript.Instance.gameOverPopup.timer.pause = true;
			
			waitForVideoOrOfferWallResponse = true;
			
			bonusType = type;
			
			PluginManager.ShowVideoForCoin(variant);
		}
		
		Debug.Log("ShowVideo: type = " + type + ", variant = " + variant + ", waitForVideoOrOfferWallResponse = " + waitForVideoOrOfferWallResponse);
	}
	
	/// <summary>
	/// Records bonusType for the offer wall and always requests the "GAME" variant.
	/// </summary>
	public void ShowOfferWall(BonusType type)
	{
		if (waitForVideoOrOfferWallResponse == false)
		{
			waitForVideoOrOfferWallResponse = true;

			{
				bonusType = type;

				string variant = "GAME";

				PluginManager.ShowOfferWall(variant);
			}

			waitForVideoOrOfferWallResponse = false;
		}
	}

	public void DisplayThisAppReviewPage()
	{
		DisplayThisAppInStore ();
	}

	/// <summary>
	/// The store id comes from the local parameter "appId", and nothing opens until the manager is
	/// ready.
	/// </summary>
	public void DisplayThisAppInStore()
	{
		if (PluginManager.IsPluginManagerReady == true)
        {
            PluginManager.DisplayAppInStore(PluginManager.GetLocalParameter("appId"));
        }
	}
	
	public void DisplayAppInStore(string appID)
	{
		PluginManager.DisplayAppInStore(appID);
	}
	
	/// <summary>
	/// Shows the blocking indicator. One of the restore handlers shows a popup and hides it again.
	/// </summary>
	public void RestoreInapps()
	{
		ShowIndicator();
		PluginManager.RestoreInapps();
	}
	
	#region Icon Ads
	
	public Camera iconAdsCamera;
	public Transform[] iconAds;
	public Transform[] mainIconAds;
	
	/// <summary>
	/// Pixel size for pause and main-menu icon ads, computed once in Awake.
	/// </summary>
	private int iconSize;

	/// <summary>
	/// extents.y is the icon's half-height and orthographicSize is half the view height, so their
	/// ratio is the icon's share of the screen height. For example, 0.5 / 5 on a 1920-pixel-high
	/// screen gives 192.
	/// </summary>
	private int CalculateIconScreenSize()
	{
		float orthoSize = iconAdsCamera.orthographicSize;

		float ePercent    = (iconAds[0].GetComponent<Renderer>().bounds.extents.y / orthoSize);		
		return (int)(UnityEngine.Screen.height * ePercent);
	}
	
	/// <summary>
	/// Schedules ShowIconAds after delay, replacing any pending one. Nothing is scheduled while ads
	/// are removed, in review or before readiness.
	/// </summary>
	public void ShowIconAds(float delay)
	{
		CancelInvoke("ShowIconAds");
		
		if (adsRemoved == true)
		{
			return;
		}
		
		if (IsInReview() == true)
		{
			return;
		}
		
		if (pluginManagerIsReady == false)
		{
			return;
		}
		
		Invoke ("ShowIconAds", delay);
	}
	
	/// <summary>
	/// Registers each iconAds position, converted to screen pixels, with the plugin. Unlike the
	/// pause and main variants, the size is recomputed for each icon.
	/// </summary>
	public void ShowIconAds ()
	{
		if (adsRemoved == true)
		{
			return;
		}
		
		if (pluginManagerIsReady == false)
		{
			return;
		}

		if (IsInReview() == true)
		{
			return;
		}
		
		float x = 0;
		float y = 0;
		float size = 0;

		for (int i = 0; i < iconAds.Length; i++)
		{
			x = iconAdsCamera.WorldToScreenPoint(iconAds[i].position).x;
			y = iconAdsCamera.WorldToScreenPoint(iconAds[i].position).y;

			float ePercent    = (iconAds[i].GetComponent<Renderer>().bounds.extents.y / iconAdsCamera.orthographicSize);


			// Editor sizing starts from the screen width and rescales to a 1024-pixel height. At
			// 1080x1920 with ratio 0.1: 108 × 1024 / 1920 = 57.6, registered as 57.
			if (UnityEngine.Application.isEditor)
			{
				size = (int)(UnityEngine.Screen.width * ePercent);
				size *= 1024f / UnityEngine.Screen.height;
			}
			else
			{
				size = (int)(UnityEngine.Screen.height * ePercent);
			}

			// Coordinates are Unity screen pixels with the origin at the bottom left, truncated to
			// int.
			PluginManager.RegisterInteractiveIconPlace((int)x, (int)y, (int)size);
		}
	}
	
	public void ShowPauseIconAds(float delay)
	{
		if (adsRemoved == true)
		{
			return;
		}
		
		if (pluginManagerIsReady == false)
		{
			return;
		}
		
		CancelInvoke("ShowPauseIconAds");
		Invoke ("ShowPauseIconAds", delay);
	}
	
	/// <summary>
	/// Uses the same iconAds placements as ShowIconAds but with the cached iconSize.
	/// </summary>
	public void ShowPauseIconAds ()
	{
		if (adsRemoved == true)
		{
			return;
		}
		
		if (pluginManagerIsReady == false)
		{
			return;
		}

		if (IsInReview() == true)
		{
			return;
		}
		
		float x = 0;
		float y = 0;
		
		for (int i = 0; i < iconAds.Length; i++)
		{
			x = iconAdsCamera.WorldToScreenPoint(iconAds[i].position).x;
			y = iconAdsCamera.WorldToScreenPoint(iconAds[i].position).y;
			PluginManager.RegisterInteractiveIconPlace((int)x, (int)y, iconSize);
		}
	}

	public void ShowMainIconAds(float delay)
	{
		if (adsRemoved == true)
		{
			return;
		}
		
		if (pluginManagerIsReady == false)
		{
			return;
		}
		
		CancelInvoke("ShowMainIconAds");
		Invoke ("ShowMainIconAds", delay);
	}

	/// <summary>
	/// Registers the mainIconAds placements with the cached size, and does nothing while ads are
	/// removed, in review or before readiness.
	/// </summary>
	public void ShowMainIconAds ()
	{
		if (adsRemoved == true)
		{
			return;
		}
		
		if (pluginManagerIsReady == false)
		{
			return;
		}

		if (IsInReview() == true)
		{
			return;
		}
		
		float x = 0;
		float y = 0;
		
		for (int i = 0; i < mainIconAds.Length; i++)
		{
			x = iconAdsCamera.WorldToScreenPoint(mainIconAds[i].position).x;
			y = iconAdsCamera.WorldToScreenPoint(mainIconAds[i].position).y;
			PluginManager.RegisterInteractiveIconPlace((int)x, (int)y, iconSize);
		}
	}
	
	/// <summary>
	/// Cancelling all three pending delayed shows keeps a delayed call from registering icons again
	/// after this hide.
	/// </summary>
	public void HideAllIconAds(float timeToHide = 0.2f)
	{
		CancelInvoke("ShowMainIconAds");
		CancelInvoke("ShowPauseIconAds");
		CancelInvoke("ShowIconAds");
		PluginManager.UnregisterAllInteractiveIconPlaces(timeToHide);
	}
	#endregion
	
	public string GetAppLink()
	{
		return PluginManager.GetAppLink();
	}

	public string GetInAppPriceAndCurrencyCode(ProductName product)
	{
		return PluginManager.GetInappPriceWithoutSpecialCharacters(inAppId[(int)product]);
	}

	/// <summary>
	/// Returns a two-element array: the price first and the currency code the plugin reports
	/// second.
	/// </summary>
	public string[] GetInAppPriceAndSymbol(ProductName product)
	{
		string currencyCode;
		string price = PluginManager.GetInappPrice(inAppId[(int)product], out currencyCode);
		return new string[] {price, currencyCode};
	}
	
	public string GetInAppFormattedPrice(ProductName product)
	{
		return PluginManager.GetInappFormattedPrice(inAppId[(int)product]);
	}

	/// <summary>
	/// Treated as in review, meaning no prompts or icon ads, until PMIsReady runs. After that the
	/// plugin decides.
	/// </summary>
	public bool IsInReview()
	{
		bool result = (Application.isEditor == false);

		if (pluginManagerIsReady == true)
		{
			result = PluginManager.IsInReview();
		}
		else
		{
			result = true;
		}

		return result;
	}
	
	/// <summary>
	/// The editor always has a video. Offline, or before PMIsReady, the result is false, and
	/// otherwise the plugin answers for the variant.
	/// </summary>
	public bool IsAnyVideoAdAvaileable(string variant = "GAME")
	{
		if (Application.isEditor == true)
		{
			return true;
		}

		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			return false;
		}

		bool result = Application.isEditor;

		if (pluginManagerIsReady == true)
		{
			result = PluginManager.IsAnyVideoAdAvaileable(variant);
		}
		
		return result;
	}
	
	/// <summary>
	/// Freezes game time and shows the black overlay while a store operation runs. In the editor it
	/// does nothing.
	/// </summary>
	public void ShowIndicator()
	{
		if (Application.isEditor == true)
		{
			return;
		}
		
		Time.timeScale = 0f;
		waitingForPurchase = true;
		
		blackPlane.Anim(true);
	}
	
	/// <summary>
	/// Unpauses a running game-over countdown in every build, and only outside the editor restores
	/// time, removes the overlay and unlocks ads.
	/// </summary>
	public void HideIndicator()
	{		
		if (GameScript.Instance.gameOverPopup.timer.running == true)
        {
            GameScript.Instance.gameOverPopup.timer.pause = false;
        }
		
		if (Application.isEditor == true)
		{
			return;
		}
		
		Time.timeScale = 1f;
		waitingForPurchase = false;
		
		blackPlane.Anim(false);

		// Ads are unlocked 0.1 s later, undoing the BlockAllAds from BuyProduct.
		Invoke("EndHideIndicator", 0.1f);
	}

	private void EndHideIndicator()
	{
		UnlockAllAds();
	}
}
