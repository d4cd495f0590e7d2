/*
 * Turns game actions into analytics events and forwards them to PluginManager.LogEvent as a name,
 * optionally with string parameters. Awake stores the component in the static Instance so other
 * scripts can reach it. Event names are built from the FlurryEvents enum name, sometimes followed
 * by an id, product, mode or tracking type. Parameter values are read from GameScript.Instance
 * when the call is made, so that object must already exist. Start subscribes to
 * AMPWFHandler.TrackingEvent, and OnDestroy removes the handler again.
 */
using UnityEngine;
using System.Collections.Generic;

public class EventManager : MonoBehaviour {
	
	public static EventManager Instance;
	
	//enum list
	public enum FlurryEvents {
		
		GAME_STARTED,
		GAME_FINISHED,
		MORE_GAMES,
		SHARE,
		VIDEO_AD_REQUESTED,
		VIDEO_AD_CANCEL,
		VIDEO_AD_SUCCESS,
		VIDEO_AD_FAIL,
		SAVE_ME_VIDEO_AD,
		VIDEO_AD_COINS,
		RATE_THIS_APP,
		RATE_THIS_APP_SUCCESS,
		SAVE_ME,

		PURCHASE_FOR_COINS_BIRD_,
		PURCHASE_STARTED_,
		PURCHASE_FINISHED_,

		MAIN_MENU_VIDEO_FOR_COINS,
		MAIN_MENU_BIG_BUTTON,

		ACHIEVEMENT
	}
	
	private void Awake() {
		
		Instance = this;
	}
	
	public void LogEventPurchaseBird(int birdId, int price) {
		
		FlurryEvents evName = FlurryEvents.PURCHASE_FOR_COINS_BIRD_;
		
		 
		 Dictionary<string,string> parameters = new Dictionary<string, string>();
		 
		parameters.Add("bird ID", birdId.ToString());
		parameters.Add("price", price.ToString());
		
		
		// Adding string.Empty turns the enum into its name. For birdId 3 the event is
		// "PURCHASE_FOR_COINS_BIRD_3".
		LogEvent(evName + string.Empty + birdId, parameters);
	}
	
	public void LogEventPurchaseIAP(FlurryEvents type, ProductName productName) {
		
		// Only the two purchase types are accepted. Any other type is reported as an error and
		// nothing is logged.
		if (type != FlurryEvents.PURCHASE_STARTED_ && type != FlurryEvents.PURCHASE_FINISHED_ ) {
			Debug.LogError("LogEventPurchaseIAp assertion error, type = " + type + productName);
			return;
		}
		
		// The event name is the type name with the text of productName appended straight after it.
		LogEvent(type + string.Empty + productName);
	}
	
	//log maim menu video for coins (brid or diamonds)
	public void LogEventMainMenuVideoForCoins() {
		
		// The reward mode is appended after an underscore, so each mode is counted as its own
		// event.
		LogEvent(FlurryEvents.MAIN_MENU_VIDEO_FOR_COINS + "_" + GameScript.Instance.myVideoRewardMode);
		
	}
	
	//log higlight coins on the main menu
	public void LogEventMainMenuBigButton() {
		
		LogEvent(FlurryEvents.MAIN_MENU_BIG_BUTTON + "_" + GameScript.Instance.gameMode);
		
	}
	
	public void LogEvent(FlurryEvents type) {
		
		// Values that have no case here log nothing: the three purchase events, the two main-menu
		// events and ACHIEVEMENT. Each of those has its own method.
		switch(type) {
			case FlurryEvents.MORE_GAMES:
			case FlurryEvents.SHARE:
			case FlurryEvents.VIDEO_AD_REQUESTED:
			case FlurryEvents.VIDEO_AD_CANCEL:
			case FlurryEvents.VIDEO_AD_SUCCESS:
			case FlurryEvents.VIDEO_AD_FAIL:
			case FlurryEvents.VIDEO_AD_COINS:
			case FlurryEvents.RATE_THIS_APP:
			case FlurryEvents.RATE_THIS_APP_SUCCESS:
			
				// These events are sent under the bare enum name, with no parameters.
				LogEvent(type.ToString());
				break;
				
			case FlurryEvents.GAME_STARTED:
			
				Dictionary<string,string> paramStart =  new Dictionary<string,string>();
				paramStart.Add("bird ID", GameScript.Instance.currentBirdId.ToString());
				paramStart.Add("games played", GameScript.Instance.GamesPlayed.ToString());
				paramStart.Add("game mode", GameScript.Instance.gameMode.ToString());
				LogEvent(type.ToString(), paramStart);
			
				break;
			
			case FlurryEvents.GAME_FINISHED:
			
				Dictionary<string,string> paramFinish =  new Dictionary<string,string>();
				paramFinish.Add("bird ID", GameScript.Instance.currentBirdId.ToString());
				paramFinish.Add("gem collected", GameScript.Instance.currentGamePoints.ToString());
				paramFinish.Add("floor", GameScript.Instance.reachedFloor.ToString());
				paramFinish.Add("game mode", GameScript.Instance.gameMode.ToString());
				
				LogEvent(type.ToString(), paramFinish);
				break;
			case FlurryEvents.SAVE_ME:
		  
				Dictionary<string,string> paramSaveMe =  new Dictionary<string,string>();
				paramSaveMe.Add("bird ID", GameScript.Instance.currentBirdId.ToString());
				// The price comes from the game-over popup's saveMeCurrentPrice, so
				// GameScript.gameOverPopup must be assigned.
				paramSaveMe.Add("price", GameScript.Instance.gameOverPopup.saveMeCurrentPrice.ToString());
				paramSaveMe.Add("floor", GameScript.Instance.reachedFloor.ToString());
				paramSaveMe.Add("game mode", GameScript.Instance.gameMode.ToString());
				
				LogEvent(type.ToString(), paramSaveMe);
				break;
			case FlurryEvents.SAVE_ME_VIDEO_AD:
		  
				Dictionary<string,string> paramSaveMeVideo =  new Dictionary<string,string>();
				paramSaveMeVideo.Add("bird ID", GameScript.Instance.currentBirdId.ToString());
				paramSaveMeVideo.Add("floor", GameScript.Instance.reachedFloor.ToString());
				paramSaveMeVideo.Add("game mode", GameScript.Instance.gameMode.ToString());
				
				LogEvent(type.ToString(), paramSaveMeVideo);
				break;
		}
	}
	
	public void LogEventAchievement(AchievementsManager.AchievementType achievement) {
		
		
		// The achievement's text follows the prefix, so every achievement is counted as a separate
		// event.
		LogEvent("ACHIEVEMENT_" + achievement);
		
	}
	
	/// <summary>
	/// The two private overloads are the only place where events reach PluginManager.
	/// </summary>
	private void LogEvent(string eventName) {
		
		PluginManager.LogEvent(eventName);
	}
	
	private void LogEvent(string eventName, Dictionary<string,string> parameters) {
		
		PluginManager.LogEvent(eventName, parameters);
	}
	
	
	private void Start(){
		
		 
		
		// OnDestroy removes this handler, so the static event does not keep calling a destroyed
		// manager.
		AMPWFHandler.TrackingEvent += HandleTrackingEvent;
	}

	private void OnDestroy(){
		AMPWFHandler.TrackingEvent -= HandleTrackingEvent;
	}
	
	private void HandleTrackingEvent (AMPWFTrackingType t)
	{
		Dictionary<string,string> paramTracking =  new Dictionary<string,string>();
		paramTracking.Add("games played", GameScript.Instance.GamesPlayed.ToString());
			
		// Each tracking type becomes its own event name, sent with the current games-played count.
		LogEvent("AMPWFEVENT_" + t, paramTracking);
	}
}
