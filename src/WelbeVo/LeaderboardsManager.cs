/*
 * Collects the LeaderboardsAdapter components beside it, initializes them over several frames, and
 * keeps the one chosen by type as Current.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace WelbeVo
{
	/// <summary>
	/// Finds leaderboard adapters on the same GameObject and initializes them, as AchievementsManager
	/// does for achievements.
	/// </summary>
	public class LeaderboardsManager : MonoBehaviour
	{
		private readonly List<LeaderboardsAdapter> leaderboardAdapters = new List<LeaderboardsAdapter>();

		private LeaderboardsAdapter currentAdapter;

		public LeaderboardsAdapter Current
		{
			get { return currentAdapter; }
		}

		public void Initialize()
		{
			GetComponents(leaderboardAdapters);
			StartCoroutine(StartInitialization());
		}

		/// <summary>
		/// Takes the first adapter of type T or a subclass; if none is found it throws, and Current
		/// stays as it was.
		/// </summary>
		public void SetCurrentAdapter<T>() where T : LeaderboardsAdapter
		{
			for (int i = 0; i < leaderboardAdapters.Count; i++)
			{
				if (leaderboardAdapters[i] is T)
				{
					currentAdapter = leaderboardAdapters[i];
					return;
				}
			}
			throw new InvalidOperationException(string.Format("Adapter of type {0} was not found.", typeof(T)));
		}

		private IEnumerator StartInitialization()
		{
			// Starts one adapter per frame, the first a frame after Initialize, so Current may be
			// chosen before any adapter has started.
			for (int i = 0; i < leaderboardAdapters.Count; i++)
			{
				yield return null;
				leaderboardAdapters[i].Initialize();
			}
		}
	}
}
