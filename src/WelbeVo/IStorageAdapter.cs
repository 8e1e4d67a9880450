using System;

namespace WelbeVo
{
	/// <summary>
	/// A place to save game data. Results come through OnLoad and OnSave with the adapter, the
	/// result and the loaded data (or an error description).
	/// </summary>
	public interface IStorageAdapter
	{
		event Action<IStorageAdapter, StorageAdapterRequestResult, object> OnLoad;

		event Action<IStorageAdapter, StorageAdapterRequestResult, object> OnSave;
	}
}
