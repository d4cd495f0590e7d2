// Stand-in for the Play Games services plug-in, saved games part: an ISavedGameClient over files in
// Application.persistentDataPath/playgames/ (<name>.bin the data, <name>.txt description and played
// seconds, <name>.png the cover). There is one copy of each saved game, so no conflict ever arises.
// The select screen is a stand-in dialog. Callbacks run a frame later, from a hidden object's Update.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        static readonly PlayGamesPlatform instance = new PlayGamesPlatform();
        readonly ISavedGameClient savedGame = new FileSavedGameClient();

        public static PlayGamesPlatform Instance
        {
            get { return instance; }
        }

        public ISavedGameClient SavedGame
        {
            get { return savedGame; }
        }
    }

    // Runs the saved game callbacks on the frame after the call, as the plug-in does.
    class PlayGamesCallbacks : MonoBehaviour
    {
        static PlayGamesCallbacks runner;
        readonly List<Action> pending = new List<Action>();

        public static void Later(Action action)
        {
            if (runner == null)
            {
                runner = new GameObject("PlayGamesCallbacks").AddComponent<PlayGamesCallbacks>();
            }
            runner.pending.Add(action);
        }

        void Update()
        {
            List<Action> due = new List<Action>(pending);
            pending.Clear();
            foreach (Action action in due)
            {
                action();
            }
        }
    }

    class FileSavedGameClient : ISavedGameClient
    {
        static string Folder
        {
            get
            {
                string folder = Path.Combine(Application.persistentDataPath, "playgames");
                Directory.CreateDirectory(folder);
                return folder;
            }
        }

        static string PathOf(string name, string extension)
        {
            return Path.Combine(Folder, name + extension);
        }

        static SavedGameMetadata Metadata(string name)
        {
            SavedGameMetadata meta = new SavedGameMetadata();
            meta.Filename = name;
            meta.Description = "";
            if (File.Exists(PathOf(name, ".txt")))
            {
                string[] lines = File.ReadAllLines(PathOf(name, ".txt"));
                meta.Description = lines[0];
                meta.TotalTimePlayed = TimeSpan.FromSeconds(double.Parse(lines[1], System.Globalization.CultureInfo.InvariantCulture));
            }
            return meta;
        }

        public void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            // Opening creates the saved game when there is none, as the service does.
            if (!File.Exists(PathOf(filename, ".bin")))
            {
                File.WriteAllBytes(PathOf(filename, ".bin"), new byte[0]);
            }
            SavedGameMetadata meta = Metadata(filename);
            Console.WriteLine("[PlayGames] opened saved game \"" + filename + "\"");
            PlayGamesCallbacks.Later(() => callback(SavedGameRequestStatus.Success, meta));
        }

        public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            string name = metadata.Filename;
            SavedGameMetadata meta = Metadata(name);
            if (updateForMetadata.description != null)
            {
                meta.Description = updateForMetadata.description;
            }
            if (updateForMetadata.playedTime.HasValue)
            {
                meta.TotalTimePlayed = updateForMetadata.playedTime.Value;
            }
            File.WriteAllBytes(PathOf(name, ".bin"), updatedBinaryData);
            File.WriteAllLines(PathOf(name, ".txt"), new string[] { meta.Description.Replace("\n", " "),
                meta.TotalTimePlayed.TotalSeconds.ToString(System.Globalization.CultureInfo.InvariantCulture) });
            if (updateForMetadata.pngCoverImage != null)
            {
                File.WriteAllBytes(PathOf(name, ".png"), updateForMetadata.pngCoverImage);
            }
            Console.WriteLine("[PlayGames] saved game \"" + name + "\" written: " + updatedBinaryData.Length + " bytes, \""
                + meta.Description + "\", played " + meta.TotalTimePlayed);
            PlayGamesCallbacks.Later(() => callback(SavedGameRequestStatus.Success, meta));
        }

        public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback)
        {
            string path = PathOf(metadata.Filename, ".bin");
            byte[] data = File.Exists(path) ? File.ReadAllBytes(path) : new byte[0];
            Console.WriteLine("[PlayGames] saved game \"" + metadata.Filename + "\" read: " + data.Length + " bytes");
            PlayGamesCallbacks.Later(() => completedCallback(SavedGameRequestStatus.Success, data));
        }

        /// <summary>
        /// showCreateSaveUI and showDeleteSaveUI are ignored in this stub. The list offers only the
        /// existing saved games and cancel, while the plug-in's select screen can also offer
        /// creating a new save or deleting one when these flags are set.
        /// </summary>
        public void ShowSelectSavedGameUI(string uiTitle, uint maxDisplayedSavedGames, bool showCreateSaveUI, bool showDeleteSaveUI, Action<SelectUIStatus, ISavedGameMetadata> callback)
        {
            List<string> choices = new List<string>();
            foreach (string file in Directory.GetFiles(Folder, "*.bin"))
            {
                choices.Add(Path.GetFileNameWithoutExtension(file));
            }
            choices.Sort(StringComparer.Ordinal);
            if (choices.Count > maxDisplayedSavedGames)
            {
                choices.RemoveRange((int)maxDisplayedSavedGames, choices.Count - (int)maxDisplayedSavedGames);
            }
            string text = choices.Count == 0 ? "no saved games" : "";
            choices.Add("cancel");
            StandInDialog.Open(uiTitle, text, choices.ToArray(), answer =>
            {
                if (answer == "cancel")
                {
                    PlayGamesCallbacks.Later(() => callback(SelectUIStatus.UserClosedUI, null));
                }
                else
                {
                    SavedGameMetadata meta = Metadata(answer);
                    PlayGamesCallbacks.Later(() => callback(SelectUIStatus.SavedGameSelected, meta));
                }
            });
        }
    }

    class SavedGameMetadata : ISavedGameMetadata
    {
        public string Filename { get; set; }
        public string Description { get; set; }
        public TimeSpan TotalTimePlayed { get; set; }
    }
}

namespace GooglePlayGames.BasicApi
{
    public enum DataSource
    {
        ReadCacheOrNetwork
    }
}

namespace GooglePlayGames.BasicApi.SavedGame
{
    public enum ConflictResolutionStrategy
    {
        UseLongestPlaytime
    }

    /// <summary>
    /// Only two of the plug-in's status values are kept here; the plug-in also has TimeoutError,
    /// AuthenticationError and BadInputError. Every request in this stub reports Success, and a
    /// failing file access throws instead of giving an error status.
    /// </summary>
    public enum SavedGameRequestStatus
    {
        Success,
        InternalError
    }

    /// <summary>
    /// The plug-in's select screen can also report errors, such as InternalError or TimeoutError;
    /// here the only outcomes are a selection or cancel.
    /// </summary>
    public enum SelectUIStatus
    {
        SavedGameSelected,
        UserClosedUI
    }

    /// <summary>
    /// The plug-in's metadata also has IsOpen, CoverImageURL and LastModifiedTimestamp. Only these
    /// three are kept here, and whether a saved game is open is never tracked, so commit and read
    /// work without a prior open.
    /// </summary>
    public interface ISavedGameMetadata
    {
        string Filename { get; }
        string Description { get; }
        TimeSpan TotalTimePlayed { get; }
    }

    public interface ISavedGameClient
    {
        void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
        void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
        void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback);
        void ShowSelectSavedGameUI(string uiTitle, uint maxDisplayedSavedGames, bool showCreateSaveUI, bool showDeleteSaveUI, Action<SelectUIStatus, ISavedGameMetadata> callback);
    }

    public struct SavedGameMetadataUpdate
    {
        internal string description;
        internal TimeSpan? playedTime;
        internal byte[] pngCoverImage;

        public struct Builder
        {
            SavedGameMetadataUpdate update;

            public Builder WithUpdatedDescription(string description)
            {
                update.description = description;
                return this;
            }

            public Builder WithUpdatedPlayedTime(TimeSpan playedTime)
            {
                update.playedTime = playedTime;
                return this;
            }

            public Builder WithUpdatedPngCoverImage(byte[] newPngCoverImage)
            {
                update.pngCoverImage = newPngCoverImage;
                return this;
            }

            public SavedGameMetadataUpdate Build()
            {
                return update;
            }
        }
    }
}
