using UnityEngine;

namespace WelbeVo
{
	/// <summary>
	/// Entry to the game services. Initialize (the main-menu start calls it; the first access does
	/// too) builds one persistent services object, from the Resources prefab "Managers/PriledexUnit"
	/// when there is one, holding the managers and their adapters, and initializes each manager.
	/// </summary>
	public static class PriledexUnit
	{
		private static GameObject services;

		public static AchievementsManager Achievements
		{
			get { return GetManager<AchievementsManager>(); }
		}

		public static LeaderboardsManager Leaderboards
		{
			get { return GetManager<LeaderboardsManager>(); }
		}

		public static AdsManager Ads
		{
			get { return GetManager<AdsManager>(); }
		}

		public static StorageManager Storage
		{
			get { return GetManager<StorageManager>(); }
		}

		/// <summary>
		/// Builds the services once; later calls, and calls in later scenes, keep the same object.
		/// </summary>
		public static void Initialize()
		{
			if (services == null)
			{
				CreateServices();
			}
		}

		private static T GetManager<T>() where T : Component
		{
			Initialize();
			return services.GetComponent<T>();
		}

		private static void CreateServices()
		{
			var prefab = Resources.Load<GameObject>("Managers/PriledexUnit");
			services = prefab != null ? Object.Instantiate(prefab) : new GameObject("PriledexUnit");
			Object.DontDestroyOnLoad(services);

			var achievements = AddIfMissing<AchievementsManager, GooglePlayAchievementsAdapter>();
			achievements.Initialize();
			achievements.SetCurrentAdapter<GooglePlayAchievementsAdapter>();

			var leaderboards = AddIfMissing<LeaderboardsManager, GooglePlayLeaderboardsAdapter>();
			leaderboards.Initialize();
			leaderboards.SetCurrentAdapter<GooglePlayLeaderboardsAdapter>();

			AddIfMissing<AdsManager, AdmobAdsAdapter>().Initialize();
			AddIfMissing<StorageManager, GooglePlayStorageAdapter>().Initialize();
		}

		private static TManager AddIfMissing<TManager, TAdapter>() where TManager : Component where TAdapter : Component
		{
			if (services.GetComponent<TAdapter>() == null)
			{
				services.AddComponent<TAdapter>();
			}
			var manager = services.GetComponent<TManager>();
			return manager != null ? manager : services.AddComponent<TManager>();
		}
	}
}
