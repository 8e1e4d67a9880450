using System;
using System.Collections.Generic;
using UnityEngine;

namespace WelbeVo
{
	/// <summary>
	/// Finds storage adapters on the same GameObject and initializes them.
	/// </summary>
	public class StorageManager : MonoBehaviour
	{
		private readonly List<StorageAdapter> storageAdapters = new List<StorageAdapter>();

		public void Initialize()
		{
			GetComponents(storageAdapters);
			for (int i = 0; i < storageAdapters.Count; i++)
			{
				storageAdapters[i].Initialize();
			}
		}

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
