/*
 * Base of storage backends: subclasses report each load or save result through the Notify methods,
 * which raise OnLoad or OnSave with the adapter as sender.
 */
using System;
using UnityEngine;

namespace WelbeVo
{
	/// <summary>
	/// Base for storage backends. Subclasses raise events through the Notify methods.
	/// </summary>
	public abstract class StorageAdapter : MonoBehaviour, IStorageAdapter
	{
		public event Action<IStorageAdapter, StorageAdapterRequestResult, object> OnLoad;

		public event Action<IStorageAdapter, StorageAdapterRequestResult, object> OnSave;

		/// <summary>
		/// A result with no subscribers is dropped, not queued.
		/// </summary>
		protected void NotifyLoad(StorageAdapterRequestResult requestResult, object result)
		{
			if (this.OnLoad != null)
			{
				this.OnLoad(this, requestResult, result);
			}
		}

		protected void NotifySave(StorageAdapterRequestResult requestResult, object result)
		{
			if (this.OnSave != null)
			{
				this.OnSave(this, requestResult, result);
			}
		}
	}
}
