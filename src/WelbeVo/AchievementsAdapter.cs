/*
 * Base class for achievement backends. Subclasses implement the platform calls and raise unlock
 * and update events through the protected Notify helpers, which do nothing when no handler is
 * attached.
 */
using System;
using UnityEngine;

namespace WelbeVo
{
	public abstract class AchievementsAdapter : MonoBehaviour, IAchievementsAdapter
	{
		public abstract bool HasOwnGUI { get; }

		public abstract bool IsInitialized { get; }

		public event Action<string> OnAchievementUnlock;

		public event Action OnUpdate;

		public abstract void Initialize();

		public abstract float GetAchievementProgress(string identifier);

		public abstract bool IsAchievementUnlocked(string identifier);

		public abstract void ShowOwnGUI();

		public abstract void UnlockAchievement(string identifier);

		public abstract void UpdateAchievementProgress(string identifier, int currentSteps, int totalSteps);

		/// <summary>
		/// Subclasses call this after a successful unlock; AchievementsManager subscribes to this
		/// event to relay it.
		/// </summary>
		protected void NotifyAchievementUnlock(string identifier)
		{
			if (this.OnAchievementUnlock != null)
			{
				this.OnAchievementUnlock(identifier);
			}
		}

		protected void NotifyUpdate()
		{
			if (this.OnUpdate != null)
			{
				this.OnUpdate();
			}
		}
	}
}
