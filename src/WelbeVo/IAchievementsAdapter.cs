/*
 * Contract for an achievements backend: unlock an achievement or record its progress by string
 * identifier, query its state, show the backend's own screen, and raise events on unlock and
 * update.
 */
using System;

namespace WelbeVo
{
	public interface IAchievementsAdapter
	{
		bool HasOwnGUI { get; }

		bool IsInitialized { get; }

		event Action<string> OnAchievementUnlock;

		event Action OnUpdate;

		void Initialize();

		float GetAchievementProgress(string identifier);

		bool IsAchievementUnlocked(string identifier);

		void ShowOwnGUI();

		void UnlockAchievement(string identifier);

		void UpdateAchievementProgress(string identifier, int currentSteps, int totalSteps);
	}
}
