/*
 * Mirrors selected PlayerPrefs values to a Google Play Games saved game named "save1" and restores
 * them from it. Saving and loading both go through OpenSavedGame, whose callback gathers the
 * current int prefs, string prefs and per-bird values into Dict and serializes them. isSaving then
 * decides whether those bytes are committed with playtime and cover metadata, or the stored bytes
 * are read back instead. A successful read replaces Dict, writes each known key back to
 * PlayerPrefs, deletes keys missing from the save, and asks GameScript to refresh. Deserialization
 * goes through a binder that admits only the string dictionary's types.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using CloudSerializer;
using Polenter.Serialization;
using System.Reflection;
using UnityEngine.UI;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

using GooglePlayGames.BasicApi;
using GooglePlayGames;
using GooglePlayGames.BasicApi.SavedGame;

public class SavedGamesScript : MonoBehaviour
{
	/// <summary>
	/// Playtime stored from earlier sessions; adding Time.time gives the running total saved as
	/// "totalTime", e.g. 3600 stored plus 120 seconds played gives 3720.
	/// </summary>
	float previousTimePlayed;
	/// <summary>
	/// Values are held as strings keyed by pref name; int prefs are written with ToString and
	/// parsed back with Convert.ToInt32.
	/// </summary>
	private Dictionary<string, string> Dict = new Dictionary<string, string>();
	/// <summary>
	/// This flag is read in OnSavedGameOpened when the open completes; each open sets it back to
	/// the value it had when that open started, so a save and a load started close together each
	/// keep their own.
	/// </summary>
	bool isSaving = true;
	public Texture2D savedImage;
	byte[] imageData;

	/// <summary>
	/// Keys copied as ints; a listed key absent from PlayerPrefs is left out of the save, and on
	/// load a listed key absent from the save is deleted locally.
	/// </summary>
	string[] intPrefsKeys = {"points", "gamesPlayed", "bestFloorReached", "AdsRemoved", "easyModee", "easyModePurchased", "lastReachedFloor"};
	string[] stringPrefsKeys = {};

	public static SavedGamesScript instance{get; private set;}

	void Awake()
	{
		instance = this;

		previousTimePlayed = PlayerPrefs.GetFloat("totalTime", 0.0f);

		// getScreenshot returns savedImage, so this keeps the texture assigned in the inspector;
		// its PNG bytes are encoded once here and reused as the cover on every save.
		savedImage = getScreenshot();

        if (savedImage != null)
        {
            imageData = savedImage.EncodeToPNG();
        }
    }

    void Start()
    {
        
    }

    public void SavePlayerPrefsToCloud()
    {
			// Without a signed-in player nothing is saved, not even the totalTime pref below.
			if (!PluginsBinding.Instance.IsGameCenterSignedIn()) {
					if (Logger.DEBUG) {
						Debug.LogError("SavePlayerPrefsToCloud: !PluginsBinding.Instance.IsGameCenterSignedIn()");
					}
				return;
			}

			PlayerPrefs.SetFloat("totalTime", previousTimePlayed + Time.time);

      // Must be set before OpenSavedGame, which captures it for the open's callback.
      isSaving = true;

			try {
				OpenSavedGame("save1");
			} catch (System.Exception e) {
				Debug.LogError("SavePlayerPrefsToCloud: ex.Message = " + e.Message);
			}
    }

    void LoadPlayerPrefsFromCloud()
    {
        isSaving = false;
        OpenSavedGame("save1");
    }


    byte[] Serialize(Dictionary<string, string> data)
    {
        MemoryStream ms = new MemoryStream();
        BinaryFormatter bf = new BinaryFormatter();
        bf.Serialize(ms, data);
        return ms.ToArray();
    }

    Dictionary<string, string> Deserialize(byte[] data)
    {
        MemoryStream ms = new MemoryStream(data);
        BinaryFormatter bf = new BinaryFormatter();
        // The binder limits which types the stored bytes may name, so data describing anything
        // other than the string dictionary fails with SerializationException.
        bf.Binder = new SaveDataBinder();
        return (Dictionary<string, string>)bf.Deserialize(ms);
    }

    sealed class SaveDataBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            // Type.GetType returns null for an unknown name, which falls through to the throw; the
            // comparer type is listed because a serialized Dictionary records its comparer.
            Type type = Type.GetType(typeName + ", " + assemblyName);
            if (type != null &&
                (type == typeof(Dictionary<string, string>) ||
                 type == typeof(KeyValuePair<string, string>) ||
                 type == typeof(KeyValuePair<string, string>[]) ||
                 type == typeof(string) ||
                 type == EqualityComparer<string>.Default.GetType()))
            {
                return type;
            }
            throw new SerializationException("Unexpected type in saved data: " + typeName);
        }
    }

		public void ShowSelectUI()
		{
			uint maxNumToDisplay = 5;
			bool allowCreateNew = false;
			bool allowDelete = false;

			ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
			try {
				savedGameClient.ShowSelectSavedGameUI("Select saved game",
					maxNumToDisplay,
					allowCreateNew,
					allowDelete,
					OnSavedGameSelected);
      } catch (Exception e) {
				Debug.LogError("ShowSelectUI: ex.Message = " + e.Message);
      }
		}

		public void OnSavedGameSelected (SelectUIStatus status, ISavedGameMetadata game)
		{
			// The selected game's metadata is not used: any selection loads "save1".
			if (status == SelectUIStatus.SavedGameSelected) {
				// handle selected game save
				LoadPlayerPrefsFromCloud();
			} else {
				// handle cancel or error
			}
		}

		void OpenSavedGame(string filename)
		{

			ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
			// Conflicting copies are settled by longest playtime, which compares the played time
			// SaveGame records from totalTime.
			bool saving = isSaving;

			savedGameClient.OpenWithAutomaticConflictResolution(filename,
				DataSource.ReadCacheOrNetwork,
				ConflictResolutionStrategy.UseLongestPlaytime,
				(status, game) => { isSaving = saving; OnSavedGameOpened(status, game); });
		}

		public void OnSavedGameOpened (SavedGameRequestStatus status, ISavedGameMetadata game)
		{
			// Every successful open, loads included, first refreshes Dict from the current prefs
			// and serializes it; a failed open does nothing further.
			if (status == SavedGameRequestStatus.Success) {
				// handle reading or writing of saved game.

				for (int i=0; i<intPrefsKeys.Length; i++) {
					if (PlayerPrefs.HasKey(intPrefsKeys[i])) {
						if (Logger.DEBUG) {
							Debug.Log("TRUE PlayerPrefs.HasKey: " + intPrefsKeys[i] + ", PlayerPrefs.GetInt(intPrefsKeys[i]) = " + PlayerPrefs.GetInt(intPrefsKeys[i]));
						}
						Dict[intPrefsKeys[i]] = PlayerPrefs.GetInt(intPrefsKeys[i]).ToString();
					}
          else {
            if (Logger.DEBUG) {
              Debug.Log("FALSE PlayerPrefs.HasKey: " + intPrefsKeys[i]);
            }
          }
				}

				for (int i=0; i<stringPrefsKeys.Length; i++) {
									if (PlayerPrefs.HasKey(stringPrefsKeys[i])) {
											Dict[stringPrefsKeys[i]] = PlayerPrefs.GetString(stringPrefsKeys[i]);
									}
				}

        // Each bird name from GameScript is itself a PlayerPrefs int key; with BirdsCount 3, up to
        // three more entries join Dict.
        for (int i = 0; i < GameScript.Instance.BirdsCount; i++)
        {
          if (PlayerPrefs.HasKey(GameScript.Instance.GetBirdName(i)))
          {
            Dict[GameScript.Instance.GetBirdName(i)] = PlayerPrefs.GetInt(GameScript.Instance.GetBirdName(i), 0).ToString();
          }
        }

        if (Logger.DEBUG) {
							Debug.Log("OnSavedGameOpened: Dict.Count = " + Dict.Count);
					}
          byte[] savedData = Serialize(Dict);


			if (isSaving)
			{
				// The played time comes from the totalTime pref, e.g. 3720 seconds becomes a
				// TimeSpan of 1 hour 2 minutes.
				SaveGame(game, savedData, TimeSpan.FromSeconds(PlayerPrefs.GetFloat("totalTime", 0.0f)));
			}
			else
			{
				LoadGameData(game); // will be converted to Dict
			}

			} else {
                // handle error
            }
        }

        void SaveGame(ISavedGameMetadata game, byte[] savedData, TimeSpan totalPlaytime)
        {
            savedImage = getScreenshot();

            ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
            SavedGameMetadataUpdate.Builder builder = new SavedGameMetadataUpdate.Builder();

            builder = builder.WithUpdatedPlayedTime(totalPlaytime).WithUpdatedDescription("Saved game at " + DateTime.Now);
            // The cover image is attached only when a texture was available at Awake.
            if (imageData != null) {
                builder = builder.WithUpdatedPngCoverImage(imageData);
            }
            SavedGameMetadataUpdate updatedMetadata = builder.Build();
            // The commit result arrives later in OnSavedGameWritten, which only logs it.
            savedGameClient.CommitUpdate(game, updatedMetadata, savedData, OnSavedGameWritten);
        }

        public void OnSavedGameWritten(SavedGameRequestStatus status, ISavedGameMetadata game)
        {
            if (status == SavedGameRequestStatus.Success)
            {
                // handle reading or writing of saved game.
                Debug.Log("create game success");
            }
            else
            {
                Debug.Log("createwrite game success");
                // handle error
            }
        }

        public Texture2D getScreenshot()
        {
            return savedImage;
        }

        void LoadGameData(ISavedGameMetadata game)
        {
            ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
            savedGameClient.ReadBinaryData(game, OnSavedGameDataRead);
        }

        public void OnSavedGameDataRead(SavedGameRequestStatus status, byte[] data)
        {
            if (status == SavedGameRequestStatus.Success) {
                    // handle processing the byte array data
                    Dict = Deserialize(data);

                if (Logger.DEBUG) {
                    Debug.Log("OnSavedGameDataRead: Dict.Count = " + Dict.Count);
                }

                for (int i=0; i<intPrefsKeys.Length; i++) {
                                if (Dict.ContainsKey(intPrefsKeys[i])) {
                                    if (Logger.DEBUG) {
                                        Debug.Log("Dict.ContainsKey: " + intPrefsKeys[i] + ", Dict[intPrefsKeys[i]] = " + Dict[intPrefsKeys[i]]);
                                    }
                                // Convert.ToInt32 parses the stored text, e.g. "42" becomes 42;
                                // text that is not an int throws and stops the restore at that
                                // key.
                                PlayerPrefs.SetInt(intPrefsKeys[i], Convert.ToInt32(Dict[intPrefsKeys[i]]));
                                } else if (PlayerPrefs.HasKey(intPrefsKeys[i])) {
                                    // Deleting the local key makes listed keys on the device match
                                    // the save exactly.
                                    PlayerPrefs.DeleteKey(intPrefsKeys[i]);
                                }
                        }

                        for (int i=0; i<stringPrefsKeys.Length; i++) {
                                if (Dict.ContainsKey(stringPrefsKeys[i])) {
                                PlayerPrefs.SetString(stringPrefsKeys[i], Dict[stringPrefsKeys[i]]);
                                } else if (PlayerPrefs.HasKey(stringPrefsKeys[i])) {
                                    PlayerPrefs.DeleteKey(stringPrefsKeys[i]);
                                }
                        }

        for (int i = 0; i < GameScript.Instance.BirdsCount; i++)
        {
          if (Dict.ContainsKey(GameScript.Instance.GetBirdName(i)))
          {
            PlayerPrefs.SetInt(GameScript.Instance.GetBirdName(i), Convert.ToInt32(Dict[GameScript.Instance.GetBirdName(i)]));
          }
          else if (PlayerPrefs.HasKey(GameScript.Instance.GetBirdName(i)))
          {
            PlayerPrefs.DeleteKey(GameScript.Instance.GetBirdName(i));
          }
        }

        // Called only after every key has been written back or deleted.
        GameScript.Instance.RefreshLoadGame();
         } else {
                    Debug.Log("read game error");
                }
        }

    public void LoadGameAfterUserSwitch()
    {
      Debug.LogWarning("LoadGameAfterUserSwitch");
    }
}
