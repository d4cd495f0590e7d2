/*
 * Tracks game and multiplayer progress and reports achievements through PluginManager, using
 * string keys looked up by enum position. Init runs once, from Start or from the first Instance
 * access. It loads persisted counters from PlayerPrefs and subscribes to the AMPWFHandler
 * achievement event and to GameScript's game-start, game-over and game-over-popup events, then
 * checks bird-unlock achievements. Game code also calls the public Check/Add/Save methods, which
 * compare counters, floors or elapsed times against thresholds. Every path ends in
 * ReportAchievement, which drops the report while the player is not signed in per PluginsBinding,
 * or when the achievement is already reached.
 */
using UnityEngine;
using System;

public class AchievementsManager : MonoBehaviour
{
	/// <summary>
	/// Order must match achievementsKeysInPlist, because GetAchievementKey indexes that array by
	/// the enum value; for example tap_1000 has value 30 and reads the key at index 30. LENGTH
	/// equals the key count (39) and has no key of its own.
	/// </summary>
	public enum AchievementType
	{
		reach_floor_10,
		reach_floor_30,			
		reach_floor_60,			
		reach_floor_100,			
		unlock_duck,				
		unlock_6_birds,			
		unlock_all_birds,		
		save_your_bird,		
		multiplayer_play_game_50,		
		multiplayer_play_game_150,		
		multiplayer_play_game_300,		
		multiplayer_play_game_1000,	    
		reach_10_and_fall_down,
		multiplayer_win_game_10,		
		multiplayer_win_game_50,		
		multiplayer_win_game_500,		
		multiplayer_win_game_1000,		
		multiplayer_play_with_friend_20,	
		multiplayer_invite_friends_5,		
		play_in_one_day_50,			
		multiplayer_play_an_invited_game,		
		multiplayer_play_random_game_10,		
		multiplayer_play_with_yourself,	
		dead_after_save,	
		spend_for_save_80,
		multiplayer_facebook_login,
		get_perfect_diamonds_10,		
		reach_without_diamonds_floor_20,		
		reach_floor_10_in_sec_25,	
		reach_floor_5_in_sec_15,	
		tap_1000,						
		tap_10000,						
		tap_100000,					
		play_time_5,
		achi1,	
		achi2,	
		achi3,	
		achi4,	
		achi5,	
	    LENGTH
	}
	
	private static AchievementsManager instance;
	
	/// <summary>
	/// Not loaded from PlayerPrefs in Init, so this daily count starts from zero on every app
	/// launch.
	/// </summary>
	private int gamesPlayedTodayCounter;
	private int tapCounter;
	private int multiplayerPlayGameCounter;
	private int multiplayerWinGameCounter;
	
	/// <summary>
	/// Position i holds the key for AchievementType value i; inserting or removing an entry shifts
	/// every later mapping.
	/// </summary>
	string[] achievementsKeysInPlist = new string[]
	{
		"ACHI_EarlyBird"						
		, "ACHI_ABirdInTheHand"				
		, "ACHI_HenParty"						
		, "ACHI_LightAsAFeather"				
		, "ACHI_UglyDuckling"					
		, "ACHI_Aviarist"						
		, "ACHI_Ornithologist"				
		, "ACHI_RiseFromTheAshes"				
		, "ACHI_Chick"						
		, "ACHI_GracefulSwan"					
		, "ACHI_Falcon"						
		, "ACHI_BaldEagle"					
		, "ACHI_Rollercoaster"				
		, "ACHI_Rookie"						
		, "ACHI_Ace"							
		, "ACHI_Expert"						
		, "ACHI_IAmLegend"					
		, "ACHI_PartyAnimal"					
		, "ACHI_ALittleBirdToldMe"			
		, "ACHI_BatoutofHell"					
		, "ACHI_MakingFriends"				
		, "ACHI_HeadlessMike"					
		, "ACHI_SecretNiceTry"				
		, "ACHI_SecretValarMorghulis"			
		, "ACHI_SecretDiamondDove"			
		, "ACHI_SocialBird"					
		, "ACHI_Collector"					
		, "ACHI_Fussy"						
		, "ACHI_Supersonic"					
		, "ACHI_NewbieTapper"					
		, "ACHI_TraineeTapper"				
		, "ACHI_AdvancedTapper"				
		, "ACHI_MasterTapper"					
		, "ACHI_Pterodactylus",
		"achi1",
		"achi2",
		"achi3",
		"achi4",
		"achi5",
		
	};
	
	/// <summary>
	/// Lazily finds the scene's component and runs Init, so handlers are subscribed even when
	/// another script asks before this object's Start has run.
	/// </summary>
	public static AchievementsManager Instance 
	{
		get 
		{
			if(instance == null)
			{
				instance = FindObjectOfType<AchievementsManager>();
				instance.Init();
			}
			return instance;
		}
	}
	
	private string GetAchievementKey(AchievementType type)
	{
		return achievementsKeysInPlist[ (int) type ];
	}
	
	bool initialized = false;
	
	private void Init()
	{
		// Both Instance and Start call Init; without this guard a second run would subscribe every
		// handler twice and report each event twice.
		if(initialized)
			return;
		initialized = true;
		
		tapCounter = PlayerPrefs.GetInt("tapc", 0);
		multiplayerPlayGameCounter = PlayerPrefs.GetInt("mpgc", 0);
		multiplayerWinGameCounter = PlayerPrefs.GetInt("mwgc", 0);
		
		AMPWFHandler.AchievementEvent += HandleAchievementEvent;
		GameScript.Instance.OnGameStarts += HandleGameStart;
		GameScript.Instance.OnGameOver += HandleGameOver;
		GameScript.Instance.OnGameOverPopup += HandleGameOverPopup;
		CheckUnlockBirdsAchievements();
	}
	
	private void Start()
	{
		Init();
	}
	
	/// <summary>
	/// Compares today's date string with the stored one; on a mismatch, including the first run
	/// when nothing is stored, it saves today's date and returns true. It therefore returns true at
	/// most once per date and should be called once per game start.
	/// </summary>
	bool CheckDateChanged()
	{
		if(DateTime.Now.Date.ToString() == PlayerPrefs.GetString("dateForAchievement", string.Empty))
			return false;
		PlayerPrefs.SetString("dateForAchievement", DateTime.Now.Date.ToString());
		return true;
	}
	
	/// <summary>
	/// Each count is checked against fixed thresholds independently; for example RoundsWon with
	/// count 120 reports the 10- and 50-win achievements but not 500 or 1000.
	/// </summary>
	void HandleAchievementEvent (AMPWFAchievementType type, int count)
	{
		Debug.Log("HandleAchievementEvent: AMPWFAchievementType = " + type + ", count = " + count);
		switch(type)
		{
		case AMPWFAchievementType.FacebookLogin:
			ReportAchievement(AchievementType.multiplayer_facebook_login, 1.0f);
			break;
		case AMPWFAchievementType.InvitedFriends:
			if(count >= 5)
				ReportAchievement(AchievementType.multiplayer_invite_friends_5, 1.0f);
			break;
		case AMPWFAchievementType.PlayWithYourself:
			ReportAchievement(AchievementType.multiplayer_play_with_yourself, 1.0f);
			break;
		case AMPWFAchievementType.RandomBattlesOpened:
			if(count >= 10)
				ReportAchievement(AchievementType.multiplayer_play_random_game_10, 1.0f);
			break;
		case AMPWFAchievementType.RoundsPlayedWithFriends:
			if(count >= 20)
				ReportAchievement(AchievementType.multiplayer_play_with_friend_20, 1.0f);
			break;
		case AMPWFAchievementType.RoundsWon:
			if(count >= 1000)
				ReportAchievement(AchievementType.multiplayer_win_game_1000, 1.0f);
			if(count >= 500)
				ReportAchievement(AchievementType.multiplayer_win_game_500, 1.0f);
			if(count >= 50)
				ReportAchievement(AchievementType.multiplayer_win_game_50, 1.0f);
			if(count >= 10)
				ReportAchievement(AchievementType.multiplayer_win_game_10, 1.0f);
			break;
		case AMPWFAchievementType.PlayInvitedGame:
			ReportAchievement(AchievementType.multiplayer_play_an_invited_game, 1.0f);
			break;
		default:
			break;
		}
	}
	
	void HandleGameStart ()
	{
		// Start time is shared by CheckSpeedAchievement and HandleGameOver's play-time check.
		startGameTime = Time.time;
		
		if(GameScript.Instance.gameMode == GameScript.GameMode.multiplayer)
		{
			multiplayerPlayGameCounter++;
			PlayerPrefs.SetInt("mpgc", multiplayerPlayGameCounter);
			// Counter is persisted before the checks; at 151 games both the 150 and 50
			// achievements are reported, and already-reached ones are skipped inside
			// ReportAchievement.
			if(multiplayerPlayGameCounter >= 1000)
				ReportAchievement(AchievementType.multiplayer_play_game_1000, 1.0f);
			if(multiplayerPlayGameCounter >= 300)
				ReportAchievement(AchievementType.multiplayer_play_game_300, 1.0f);
			if(multiplayerPlayGameCounter >= 150)
				ReportAchievement(AchievementType.multiplayer_play_game_150, 1.0f);
			if(multiplayerPlayGameCounter >= 50)
				ReportAchievement(AchievementType.multiplayer_play_game_50, 1.0f);
		}
		
		if(CheckDateChanged())
			gamesPlayedTodayCounter = 0;
		gamesPlayedTodayCounter++;
		// Equality fires only on the 50th game of the day, so games 51 and later do not report
		// again.
		if(gamesPlayedTodayCounter == 50)
			ReportAchievement(AchievementType.play_in_one_day_50, 1.0f);
	}
	
	private float startGameTime;
	private float saveUseTime;
	
	void HandleGameOver ()
	{
		// AddTap only updates the field, so taps reach PlayerPrefs here, once per game over.
		PlayerPrefs.SetInt("tapc", tapCounter);
		if((Time.time - startGameTime) >= 5f*60f)
			ReportAchievement(AchievementType.play_time_5, 1.0f);
	}
	
	void HandleGameOverPopup ()
	{
		// saveUseTime is set by SaveYourBird; the popup must appear within 3 seconds of a save to
		// count.
		if((Time.time - saveUseTime) <= 3.0f)
			ReportAchievement(AchievementType.dead_after_save, 1.0f);
	}
	
	/// <summary>
	/// Float division because target is float; for example 25 of 100f gives 0.25.
	/// </summary>
	private float GetProgress(int count, float target)
	{
		return count / target;
	}
	
	/// <summary>
	/// progress is a 0–1 fraction, clamped and sent as a percentage, so 0.02 becomes 2. Only an
	/// exact 1.0 also logs an event through EventManager.
	/// </summary>
	public void ReportAchievement(AchievementType type, float progress = 1.0f) {
		if(Logger.DEBUG)
			Debug.Log("ReportAchievement: " + type + ", progress = " + progress*100.0f);
		
		if(!PluginsBinding.Instance.IsGameCenterSignedIn())
		{
			if(Logger.DEBUG)
				Debug.LogWarning("ReportAchievement: !PluginsBinding.Instance.IsGameCenterSignedIn()");
			return;
		}
		
		if(PluginManager.IsAchievementReached(GetAchievementKey(type)))
		{
			Debug.Log("IsAchievementReached == true, type = " + type);
			return;
		}
		PluginManager.ReportAchievement(GetAchievementKey(type), Mathf.Clamp01(progress)*100.0f);
		if(progress == 1.0f)
			EventManager.Instance.LogEventAchievement(type);
	}
	
	/// <summary>
	/// Sends fixed per-step progress values rather than totals: at tap 100 both the %20 and %100
	/// checks hit, sending 0.02 for tap_1000 and 0.01 for tap_10000; at tap 1000 all three fire.
	/// </summary>
	public void AddTap()
	{
		tapCounter++;
		if((tapCounter % 20) == 0)
			ReportAchievement(AchievementType.tap_1000, 0.02f);
		if((tapCounter % 100) == 0)
			ReportAchievement(AchievementType.tap_10000, 0.01f);
		if((tapCounter % 1000) == 0)
			ReportAchievement(AchievementType.tap_100000, 0.01f);
	}
	
	/// <summary>
	/// Only floors 5 and 10 are checked, timed from the last HandleGameStart; reaching floor 10 at
	/// 24 seconds qualifies.
	/// </summary>
	public void CheckSpeedAchievement(int floor)
	{
		switch(floor)
		{
		case 5:
			if((Time.time - startGameTime) <= 15f)
				ReportAchievement(AchievementType.reach_floor_5_in_sec_15, 1.0f);
			break;
		case 10:
			if((Time.time - startGameTime) <= 25f)
				ReportAchievement(AchievementType.reach_floor_10_in_sec_25, 1.0f);
			break;
		}
	}
	
	/// <summary>
	/// Counts unlocked birds that are not cross-promo characters; index 9 being unlocked reports
	/// unlock_duck. The full set is birds.Length minus cpButtons.Length, so 32 birds with 4
	/// cross-promo buttons need 28 unlocked.
	/// </summary>
	public void CheckUnlockBirdsAchievements()
	{
		int unlocked = 0;
		for(int i = 0; i < GameScript.Instance.birds.Length; i++)
		{
			if(GameScript.Instance.GetButtonState(i))
			{
				if(i == 9)
					ReportAchievement(AchievementType.unlock_duck, 1.0f);
				if(!GameScript.Instance.shopButtonsAndCrosspromoManager.IsCPCharacter(i))
					unlocked++;
			}
		}
		if(unlocked >= 6)
			ReportAchievement(AchievementType.unlock_6_birds, 1.0f);
		if(unlocked == GameScript.Instance.birds.Length - GameScript.Instance.shopButtonsAndCrosspromoManager.cpButtons.Length)
			ReportAchievement(AchievementType.unlock_all_birds, 1.0f);
	}

	public void CheckSaveForPriceAchievement(int price)
	{
		if(price == 80)
			ReportAchievement(AchievementType.spend_for_save_80, 1.0f);
	}

	/// <summary>
	/// Records the save time read later by HandleGameOverPopup.
	/// </summary>
	public void SaveYourBird()
	{
		saveUseTime = Time.time;
		ReportAchievement(AchievementType.save_your_bird, 1.0f);
	}
	
	/// <summary>
	/// The achievement event is static and would keep calling this destroyed component; clearing
	/// instance lets the next Instance access find a new one.
	/// </summary>
	void OnDestroy ()
	{
		AMPWFHandler.AchievementEvent -= HandleAchievementEvent;
		instance = null;
	}

	/// <summary>
	/// Thresholds are cumulative: floor 125 reports floors 10, 30, 60 and 100 plus achi1 and achi2.
	/// </summary>
	public void CheckReachFloorAchievement(int floor)
	{
		if(floor >= 10)
            Instance.ReportAchievement(AchievementsManager.AchievementType.reach_floor_10, 1.0f);
        if(floor >= 30)
            Instance.ReportAchievement(AchievementsManager.AchievementType.reach_floor_30, 1.0f);
        if(floor >= 60)
            Instance.ReportAchievement(AchievementsManager.AchievementType.reach_floor_60, 1.0f);
        if(floor >= 100)
            Instance.ReportAchievement(AchievementsManager.AchievementType.reach_floor_100, 1.0f);
		if(floor >= 110)
            Instance.ReportAchievement(AchievementsManager.AchievementType.achi1, 1.0f);
		if(floor >= 120)
            Instance.ReportAchievement(AchievementsManager.AchievementType.achi2, 1.0f);
		if(floor >= 130)
            Instance.ReportAchievement(AchievementsManager.AchievementType.achi3, 1.0f);
		if(floor >= 140)
            Instance.ReportAchievement(AchievementsManager.AchievementType.achi4, 1.0f);
		if(floor >= 150)
            Instance.ReportAchievement(AchievementsManager.AchievementType.achi5, 1.0f);
    }
}
