// Stand-in for the Google Play Games plugin: the saved-game client, kept in a JSON file under persistentDataPath.
namespace GooglePlayGames.BasicApi.SavedGame
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;

    public enum SavedGameRequestStatus
    {
        Success = 1,
        TimeoutError = -1,
        InternalError = -2,
        AuthenticationError = -3,
        BadInputError = -4
    }

    public enum SelectUIStatus
    {
        SavedGameSelected = 1,
        UserClosedUI = 2,
        InternalError = -1,
        TimeoutError = -2,
        AuthenticationError = -3,
        BadInputError = -4
    }

    public enum ConflictResolutionStrategy
    {
        UseLongestPlaytime,
        UseOriginal,
        UseUnmerged,
        UseManual,
        UseLastKnownGood,
        UseMostRecentlySaved
    }

    public interface ISavedGameMetadata
    {
        bool IsOpen { get; }

        string Filename { get; }

        string Description { get; }

        DateTime LastModifiedTimestamp { get; }
    }

    public struct SavedGameMetadataUpdate
    {
        /// <summary>
        /// Only the description can be changed here, while the plugin's builder also takes a cover
        /// image and a played time.
        /// </summary>
        public string UpdatedDescription { get; private set; }

        public class Builder
        {
            private SavedGameMetadataUpdate update;

            public Builder WithUpdatedDescription(string description)
            {
                update.UpdatedDescription = description;
                return this;
            }

            public SavedGameMetadataUpdate Build()
            {
                return update;
            }
        }
    }

    public interface ISavedGameClient
    {
        void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);

        void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback);

        void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);

        void ShowSelectSavedGameUI(string uiTitle, uint maxDisplayedSavedGames, bool showCreateSaveUI, bool showDeleteSaveUI, Action<SelectUIStatus, ISavedGameMetadata> callback);
    }

    internal class SavedGameRecord : ISavedGameMetadata
    {
        public bool IsOpen { get; set; }

        public string Filename { get; set; }

        public string Description { get; set; }

        public DateTime LastModifiedTimestamp { get; set; }

        public byte[] Data { get; set; }

        public SavedGameRecord Copy(bool isOpen)
        {
            SavedGameRecord copy = (SavedGameRecord)MemberwiseClone();
            copy.IsOpen = isOpen;
            return copy;
        }
    }

    internal class SavedGameClient : ISavedGameClient
    {
        private const string FileName = "savedgames.json";

        private readonly PlayGamesPlatform platform;

        public SavedGameClient(PlayGamesPlatform platform)
        {
            this.platform = platform;
        }

        public void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            if (!platform.IsAuthenticated())
            {
                callback(SavedGameRequestStatus.AuthenticationError, null);
                return;
            }
            if (string.IsNullOrEmpty(filename))
            {
                callback(SavedGameRequestStatus.BadInputError, null);
                return;
            }
            // The source and resolutionStrategy arguments are unused, as the single local copy
            // never conflicts, and an unknown filename yields an empty record that reaches the
            // file only on CommitUpdate.
            SavedGameRecord record;
            if (!Load().TryGetValue(filename, out record))
            {
                record = new SavedGameRecord { Filename = filename, Description = string.Empty, LastModifiedTimestamp = DateTime.Now, Data = new byte[0] };
            }
            callback(SavedGameRequestStatus.Success, record.Copy(true));
        }

        public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback)
        {
            if (metadata == null || !metadata.IsOpen)
            {
                completedCallback(SavedGameRequestStatus.BadInputError, null);
                return;
            }
            completedCallback(SavedGameRequestStatus.Success, ((SavedGameRecord)metadata).Data);
        }

        public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            if (metadata == null || !metadata.IsOpen)
            {
                callback(SavedGameRequestStatus.BadInputError, null);
                return;
            }
            SavedGameRecord record = ((SavedGameRecord)metadata).Copy(false);
            record.Data = updatedBinaryData;
            record.LastModifiedTimestamp = DateTime.Now;
            record.Description = updateForMetadata.UpdatedDescription ?? record.Description;
            Dictionary<string, SavedGameRecord> records = Load();
            records[record.Filename] = record;
            platform.WriteFile(FileName, records);
            Debug.Log("Play Games: saved game committed: " + record.Filename);
            callback(SavedGameRequestStatus.Success, record);
        }

        // No selection screen: the most recently saved game is picked; with none, a new one may be created.
        public void ShowSelectSavedGameUI(string uiTitle, uint maxDisplayedSavedGames, bool showCreateSaveUI, bool showDeleteSaveUI, Action<SelectUIStatus, ISavedGameMetadata> callback)
        {
            if (!platform.IsAuthenticated())
            {
                callback(SelectUIStatus.AuthenticationError, null);
                return;
            }
            Dictionary<string, SavedGameRecord> records = Load();
            // The uiTitle, maxDisplayedSavedGames and showDeleteSaveUI arguments are ignored.
            SavedGameRecord latest = records.Values.OrderByDescending(record => record.LastModifiedTimestamp).FirstOrDefault();
            if (latest != null)
            {
                callback(SelectUIStatus.SavedGameSelected, latest.Copy(false));
            }
            else if (showCreateSaveUI)
            {
                callback(SelectUIStatus.SavedGameSelected, new SavedGameRecord { Filename = "Save" + DateTime.Now.ToString("yyyyMMddHHmmss"), Description = string.Empty, Data = new byte[0] });
            }
            else
            {
                callback(SelectUIStatus.UserClosedUI, null);
            }
        }

        private Dictionary<string, SavedGameRecord> Load()
        {
            return platform.ReadFile<Dictionary<string, SavedGameRecord>>(FileName);
        }
    }
}
