/*
 * Rewarded video ads, shown for a reward identifier and reporting rewards by string.
 */
using System;

namespace WelbeVo
{
	public interface IRewardedVideoProvider
	{
		bool IsRewardedVideoReady { get; }

		event Action<string> OnRewardObtain;

		void ShowRewardedVideo(string rewardIdentifier);
	}
}
