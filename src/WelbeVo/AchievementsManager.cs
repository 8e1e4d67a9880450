/*
 * Coordinates every achievement adapter component on the same GameObject. Initialize gathers them,
 * then a coroutine starts them one per frame and subscribes to their unlock events, relaying each
 * unlock through its own OnAchievementUnlock. Once the last adapter has started, IsInitialized
 * turns true and OnInitialize fires. Callers pick the active adapter by type with
 * SetCurrentAdapter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace WelbeVo
{
	public class AchievementsManager : MonoBehaviour
	{
		/// <summary>
		/// Filled by GetComponents, so it holds only adapters on this GameObject.
		/// </summary>
		private readonly List<AchievementsAdapter> achievementAdapters = new List<AchievementsAdapter>();

		private AchievementsAdapter currentAdapter;

		private bool isInitialized;

		/// <summary>
		/// Null until SetCurrentAdapter succeeds.
		/// </summary>
		public AchievementsAdapter Current
		{
			get
			{
				return currentAdapter;
			}
		}

		public bool IsInitialized
		{
			get
			{
				return isInitialized;
			}
		}

		public event Action<string> OnAchievementUnlock;

		public event Action OnInitialize;

		public void Initialize()
		{
			FindAllAdapters();
			StartCoroutine(StartInitialization());
		}

		/// <summary>
		/// Before Initialize the list is empty, so this throws for every type.
		/// </summary>
		public T GetAdapter<T>() where T : AchievementsAdapter
		{
			T adapter = FindAdapterOfType<T>();
			if (adapter != null)
			{
				return adapter;
			}
			throw new InvalidOperationException();
		}

		public void SetCurrentAdapter<T>() where T : AchievementsAdapter
		{
			T adapter = FindAdapterOfType<T>();
			if (adapter != null)
			{
				currentAdapter = adapter;
				return;
			}
			throw new InvalidOperationException(string.Format("Adapter of type {0} was not found.", typeof(T)));
		}

		private void FindAllAdapters()
		{
			GetComponents(achievementAdapters);
		}

		/// <summary>
		/// Returns the first match in component order; a subclass of T also matches.
		/// </summary>
		private T FindAdapterOfType<T>() where T : AchievementsAdapter
		{
			for (int i = 0; i < achievementAdapters.Count; i++)
			{
				if (achievementAdapters[i] is T)
				{
					return (T)achievementAdapters[i];
				}
			}
			return null;
		}

		/// <summary>
		/// Starts one adapter per frame, so with three adapters the last one starts three frames
		/// after Initialize, and then OnInitialize fires. With no adapters, the flag is set before
		/// StartCoroutine returns.
		/// </summary>
		private IEnumerator StartInitialization()
		{
			for (int i = 0; i < achievementAdapters.Count; i++)
			{
				yield return null;
				achievementAdapters[i].Initialize();
				achievementAdapters[i].OnAchievementUnlock += OnAchievementUnlocked;
			}
			isInitialized = true;
			if (this.OnInitialize != null)
			{
				this.OnInitialize();
			}
		}

		private void OnAchievementUnlocked(string identifier)
		{
			if (this.OnAchievementUnlock != null)
			{
				this.OnAchievementUnlock(identifier);
			}
		}
	}
}
