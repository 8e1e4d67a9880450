/*
 * Keeps the StorageAdapter components on its GameObject and returns one of them by type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace WelbeVo
{
	/// <summary>
	/// Finds the storage adapters on the same GameObject.
	/// </summary>
	public class StorageManager : MonoBehaviour
	{
		private readonly List<StorageAdapter> storageAdapters = new List<StorageAdapter>();

		public void Initialize()
		{
			GetComponents(storageAdapters);
		}

		/// <summary>
		/// Returns the first adapter of type T or a subclass; until Initialize has run the list is
		/// empty, so this throws.
		/// </summary>
		public T GetAdapter<T>() where T : StorageAdapter
		{
			for (int i = 0; i < storageAdapters.Count; i++)
			{
				if (storageAdapters[i] is T)
				{
					return (T)storageAdapters[i];
				}
			}
			throw new InvalidOperationException(string.Format("Adapter of type {0} was not found.", typeof(T)));
		}
	}
}
