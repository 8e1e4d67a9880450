/*
 * Implements the achievement backend on Google Play Games. Each public call first goes through
 * TryAuthenticate, which runs its callback at once with true when the user is already signed in
 * and otherwise hands the callback to the sign-in flow. Unlocks and step updates go to the Play
 * Games platform and, on success, raise the base class's unlock and update events.
 */
using System;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine;

namespace WelbeVo
{
	public class GooglePlayAchievementsAdapter : AchievementsAdapter
	{
		private bool isLoggedIn;

		private bool isInitialized;

		private string pendingAchievementIdentifier;

		public override bool HasOwnGUI
		{
			get
			{
				return true;
			}
		}

		public override bool IsInitialized
		{
			get
			{
				return isInitialized;
			}
		}

		/// <summary>
		/// isInitialized turns true whether or not the platform call runs.
		/// </summary>
		public override void Initialize()
		{
			if (PlayGamesPlatform.Instance != null)
			{
				PlayGamesPlatform.InitializeInstance(PlayGamesClientConfiguration.DefaultConfiguration);
			}
			isInitialized = true;
		}

		/// <summary>
		/// The value is filled inside the callback, so it is only set if the callback runs before
		/// the method returns, as when the user is already signed in; otherwise 0 is returned. For
		/// an incremental achievement, 3 of 10 steps gives 0.3; other achievements give 1 when
		/// unlocked and 0 otherwise.
		/// </summary>
		public override float GetAchievementProgress(string identifier)
		{
			float result = 0f;
			TryAuthenticate(delegate(bool isSuccess)
			{
				if (isSuccess)
				{
					Achievement achievement = PlayGamesPlatform.Instance.GetAchievement(identifier);
					if (achievement != null)
					{
						result = ((!achievement.IsIncremental) ? (achievement.IsUnlocked ? 1f : 0f) : (achievement.CurrentSteps / (float)achievement.TotalSteps));
					}
				}
				else
				{
					result = 0f;
				}
			});
			return result;
		}

		public override bool IsAchievementUnlocked(string identifier)
		{
			bool result = false;
			TryAuthenticate(delegate(bool isSuccess)
			{
				if (isSuccess)
				{
					Achievement achievement = PlayGamesPlatform.Instance.GetAchievement(identifier);
					if (achievement != null)
					{
						result = achievement.IsUnlocked;
					}
				}
				else
				{
					result = false;
				}
			});
			return result;
		}

		public override void ShowOwnGUI()
		{
			TryAuthenticate(delegate(bool isSuccess)
			{
				if (isSuccess)
				{
					PlayGamesPlatform.Instance.ShowAchievementsUI();
				}
			});
		}

		/// <summary>
		/// Achievements that already read as unlocked are skipped, so no unlock event repeats for
		/// them.
		/// </summary>
		public override void UnlockAchievement(string identifier)
		{
			TryAuthenticate(delegate(bool isSuccess)
			{
				if (isSuccess && !IsAchievementUnlocked(identifier))
				{
					// Each callback sets its own identifier before reporting, so overlapping unlocks
					// each announce the right one.
					PlayGamesPlatform.Instance.UnlockAchievement(identifier, delegate(bool success)
					{
						pendingAchievementIdentifier = identifier;
						AchievementUnlockCallback(success);
					});
				}
			});
		}

		/// <summary>
		/// Sends currentSteps through SetStepsAtLeast; on success, AchievementUpdateCallback raises
		/// the base OnUpdate event.
		/// </summary>
		public override void UpdateAchievementProgress(string identifier, int currentSteps, int totalSteps)
		{
			TryAuthenticate(delegate(bool isSuccess)
			{
				if (isSuccess)
				{
					PlayGamesPlatform.Instance.SetStepsAtLeast(identifier, currentSteps, AchievementUpdateCallback);
				}
			});
		}

		private void AchievementUnlockCallback(bool success)
		{
			if (success)
			{
				NotifyAchievementUnlock(pendingAchievementIdentifier);
			}
		}

		private void AchievementUpdateCallback(bool success)
		{
			if (success)
			{
				NotifyUpdate();
			}
		}

		/// <summary>
		/// A null callback is skipped when already signed in, but it is still passed to
		/// Authenticate otherwise.
		/// </summary>
		private void TryAuthenticate(Action<bool> callback)
		{
			if (!PlayGamesPlatform.Instance.IsAuthenticated())
			{
				PlayGamesPlatform.Instance.localUser.Authenticate(callback);
			}
			else if (callback != null)
			{
				callback(true);
			}
		}
	}
}
