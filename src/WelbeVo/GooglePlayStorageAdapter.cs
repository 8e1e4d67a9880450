namespace WelbeVo
{
	/// <summary>
	/// Saves game data as a Google Play Games saved game, choosing it with the service's own screens.
	/// </summary>
	public class GooglePlayStorageAdapter : StorageAdapter
	{
		private bool isInitialized;

		public override bool IsInitialized
		{
			get { return isInitialized; }
		}

		public override void Initialize()
		{
			isInitialized = true;
		}

		public void LoadWithOwnGUI<T>() where T : IStorageData
		{
			NotifyLoad(StorageAdapterRequestResult.Failure, null);
		}

		public void SaveWithOwnGUI<T>(T data) where T : IStorageData
		{
			NotifySave(StorageAdapterRequestResult.Failure, null);
		}
	}
}
