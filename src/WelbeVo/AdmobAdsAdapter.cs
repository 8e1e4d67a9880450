/*
 * Wraps the Google Mobile Ads banner, interstitial and rewarded-video APIs behind the project's ad
 * interfaces. Initialize starts the SDK and requests one ad of each kind, the banner only when it
 * has an ad unit identifier. Each ad type reloads itself: closing an ad or failing to load one
 * calls its Create method again, so a new request follows. A reward is reported through
 * OnRewardObtain with the identifier given to the last ShowRewardedVideo call.
 */
using System;
using GoogleMobileAds.Api;
using UnityEngine;

namespace WelbeVo
{
	public class AdmobAdsAdapter : AdsAdapter, IBannerProvider, IInterstitialProvider, IRewardedVideoProvider
	{
		[SerializeField]
		private string appIdentifier = "YOUR_ADMOB_APP_ID";

		[SerializeField]
		private string bannerIdentifier;

		[SerializeField]
		private string interstitialIdentifier;

		[SerializeField]
		private string rewardedVideoIdentifier;

		/// <summary>
		/// True requests AdSize.SmartBanner; false requests the fixed AdSize.Banner.
		/// </summary>
		[SerializeField]
		private bool useSmartBanner = true;

		[SerializeField]
		private AdPosition bannerPosition;

		private bool isInitialized;

		/// <summary>
		/// Set by ShowRewardedVideo and read when the reward event arrives; a later call replaces
		/// it.
		/// </summary>
		private string rewardIdentifier;

		private BannerView bannerView;

		private InterstitialAd interstitialAd;

		private RewardBasedVideoAd rewardBasedVideoAd;

		public override bool IsInitialized
		{
			get
			{
				return isInitialized;
			}
		}

		public bool IsBannerReady
		{
			get
			{
				return isInitialized && bannerView != null;
			}
		}

		/// <summary>
		/// The isInitialized check short-circuits, so this returns false before Initialize without
		/// touching the still-null ad object.
		/// </summary>
		public bool IsInterstitialReady
		{
			get
			{
				return isInitialized && interstitialAd.IsLoaded();
			}
		}

		public bool IsRewardedVideoReady
		{
			get
			{
				return isInitialized && rewardBasedVideoAd.IsLoaded();
			}
		}

		public event Action<string> OnRewardObtain;

		public override void Initialize()
		{
			MobileAds.Initialize(appIdentifier);
			if (!string.IsNullOrEmpty(bannerIdentifier))
			{
				CreateBanner();
			}
			CreateInterstitial();
			CreateRewardedVideo();
			isInitialized = true;
		}

		public void ShowBanner()
		{
			if (bannerView != null)
			{
				bannerView.Show();
			}
		}

		public void HideBanner()
		{
			if (bannerView != null)
			{
				bannerView.Hide();
			}
		}

		/// <summary>
		/// Requires Initialize first; until then interstitialAd is null.
		/// </summary>
		public void ShowInterstitial()
		{
			if (interstitialAd.IsLoaded())
			{
				interstitialAd.Show();
			}
		}

		/// <summary>
		/// The identifier is recorded even when no video is loaded and nothing is shown.
		/// </summary>
		public void ShowRewardedVideo(string rewardIdentifier)
		{
			this.rewardIdentifier = rewardIdentifier;
			if (rewardBasedVideoAd.IsLoaded())
			{
				rewardBasedVideoAd.Show();
			}
		}

		/// <summary>
		/// The old banner's handlers are removed before it is destroyed, so only the new banner can
		/// trigger the next reload.
		/// </summary>
		private void CreateBanner()
		{
			if (bannerView != null)
			{
				bannerView.OnAdClosed -= OnBannerAdClosed;
				bannerView.OnAdFailedToLoad -= OnBannerAdFailedToLoad;
				bannerView.Destroy();
			}
			bannerView = new BannerView(bannerIdentifier, (!useSmartBanner) ? AdSize.Banner : AdSize.SmartBanner, bannerPosition);
			bannerView.OnAdClosed += OnBannerAdClosed;
			bannerView.OnAdFailedToLoad += OnBannerAdFailedToLoad;
			AdRequest request = new AdRequest.Builder().Build();
			bannerView.LoadAd(request);
		}

		private void CreateInterstitial()
		{
			if (interstitialAd != null)
			{
				interstitialAd.OnAdClosed -= OnInterstitialAdClosed;
				interstitialAd.OnAdFailedToLoad -= OnInterstitialAdFailedToLoad;
				interstitialAd.Destroy();
			}
			interstitialAd = new InterstitialAd(interstitialIdentifier);
			interstitialAd.OnAdFailedToLoad += OnInterstitialAdFailedToLoad;
			interstitialAd.OnAdClosed += OnInterstitialAdClosed;
			AdRequest request = new AdRequest.Builder().Build();
			interstitialAd.LoadAd(request);
		}

		/// <summary>
		/// RewardBasedVideoAd.Instance is one shared object, so handlers are attached only on the
		/// first call; later calls only request a new ad.
		/// </summary>
		private void CreateRewardedVideo()
		{
			if (rewardBasedVideoAd == null)
			{
				rewardBasedVideoAd = RewardBasedVideoAd.Instance;
				rewardBasedVideoAd.OnAdClosed += OnRewardBasedVideoAdClosed;
				rewardBasedVideoAd.OnAdFailedToLoad += OnRewardBasedVideoAdFailedToLoad;
				rewardBasedVideoAd.OnAdRewarded += OnRewardBasedVideoAdRewarded;
			}
			AdRequest request = new AdRequest.Builder().Build();
			rewardBasedVideoAd.LoadAd(request, rewardedVideoIdentifier);
		}

		private void OnBannerAdClosed(object sender, EventArgs e)
		{
			CreateBanner();
		}

		/// <summary>
		/// A failed load immediately starts a new request.
		/// </summary>
		private void OnBannerAdFailedToLoad(object sender, AdFailedToLoadEventArgs e)
		{
			CreateBanner();
		}

		private void OnInterstitialAdClosed(object sender, EventArgs e)
		{
			CreateInterstitial();
		}

		private void OnInterstitialAdFailedToLoad(object sender, AdFailedToLoadEventArgs e)
		{
			CreateInterstitial();
		}

		private void OnRewardBasedVideoAdClosed(object sender, EventArgs e)
		{
			CreateRewardedVideo();
		}

		private void OnRewardBasedVideoAdFailedToLoad(object sender, AdFailedToLoadEventArgs e)
		{
			CreateRewardedVideo();
		}

		private void OnRewardBasedVideoAdRewarded(object sender, Reward e)
		{
			OnRewardObtain(rewardIdentifier);
		}
	}
}
