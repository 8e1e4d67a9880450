using System;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;

namespace WelbeVo
{
	/// <summary>
	/// Saves game data as a Google Play Games saved game, choosing it with the service's own screens.
	/// Data is kept as OWSerializer XML. Results come through OnLoad and OnSave: the data on success,
	/// else the service status.
	/// </summary>
	public class GooglePlayStorageAdapter : StorageAdapter
	{
		public void LoadWithOwnGUI<T>() where T : IStorageData
		{
			Select("Load game", false, (requestResult, metadata) =>
			{
				if (requestResult != StorageAdapterRequestResult.Success)
				{
					NotifyLoad(requestResult, metadata);
					return;
				}
				PlayGamesPlatform.Instance.SavedGame.ReadBinaryData((ISavedGameMetadata)metadata, (status, data) =>
				{
					if (status != SavedGameRequestStatus.Success || data == null || data.Length == 0)
					{
						NotifyLoad(StorageAdapterRequestResult.Failure, status == SavedGameRequestStatus.Success ? "NoData" : status.ToString());
						return;
					}
					object loaded;
					try
					{
						loaded = OWSerializer.DeserializeXML(data, typeof(T));
					}
					catch (Exception exception)
					{
						NotifyLoad(StorageAdapterRequestResult.Failure, exception.Message);
						return;
					}
					NotifyLoad(StorageAdapterRequestResult.Success, loaded);
				});
			});
		}

		public void SaveWithOwnGUI<T>(T data) where T : IStorageData
		{
			Select("Save game", true, (requestResult, metadata) =>
			{
				if (requestResult != StorageAdapterRequestResult.Success)
				{
					NotifySave(requestResult, metadata);
					return;
				}
				SavedGameMetadataUpdate update = new SavedGameMetadataUpdate.Builder()
					.WithUpdatedDescription(string.Format("Progress {0}", data.WorthValue))
					.Build();
				PlayGamesPlatform.Instance.SavedGame.CommitUpdate((ISavedGameMetadata)metadata, update, OWSerializer.SerializeXML(data, typeof(T)), (status, saved) =>
				{
					if (status == SavedGameRequestStatus.Success)
						NotifySave(StorageAdapterRequestResult.Success, data);
					else
						NotifySave(StorageAdapterRequestResult.Failure, status.ToString());
				});
			});
		}

		/// <summary>
		/// Signs in, lets the player pick a saved game and opens it; the callback gets the open metadata,
		/// else Cancelled or Failure with the status.
		/// </summary>
		private void Select(string title, bool canCreate, Action<StorageAdapterRequestResult, object> callback)
		{
			PlayGamesPlatform platform = PlayGamesPlatform.Instance;
			Action<bool> signedIn = isSuccess =>
			{
				if (!isSuccess)
				{
					callback(StorageAdapterRequestResult.Failure, "AuthenticationError");
					return;
				}
				platform.SavedGame.ShowSelectSavedGameUI(title, 1, canCreate, false, (uiStatus, selected) =>
				{
					if (uiStatus != SelectUIStatus.SavedGameSelected)
					{
						callback(uiStatus == SelectUIStatus.UserClosedUI ? StorageAdapterRequestResult.Cancelled : StorageAdapterRequestResult.Failure, uiStatus.ToString());
						return;
					}
					platform.SavedGame.OpenWithAutomaticConflictResolution(selected.Filename, DataSource.ReadCacheOrNetwork, ConflictResolutionStrategy.UseLongestPlaytime, (status, opened) =>
					{
						if (status == SavedGameRequestStatus.Success)
							callback(StorageAdapterRequestResult.Success, opened);
						else
							callback(StorageAdapterRequestResult.Failure, status.ToString());
					});
				});
			};
			if (platform.IsAuthenticated())
				signedIn(true);
			else
				platform.localUser.Authenticate(signedIn);
		}
	}
}
