/*
 * What an ad backend that serves banners offers: readiness, show and hide.
 */
namespace WelbeVo
{
	public interface IBannerProvider
	{
		bool IsBannerReady { get; }

		void ShowBanner();

		void HideBanner();
	}
}
