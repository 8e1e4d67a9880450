/*
 * Full-screen ads; AdsManager shows one through the first adapter that reports ready.
 */
namespace WelbeVo
{
	public interface IInterstitialProvider
	{
		bool IsInterstitialReady { get; }

		void ShowInterstitial();
	}
}
