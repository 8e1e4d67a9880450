using System.Collections.Generic;
using UnityEngine;

namespace WelbeVo
{
	/// <summary>
	/// Finds ad adapters on the same GameObject, initializes them and shows ads through the first
	/// adapter that has one ready.
	/// </summary>
	public class AdsManager : MonoBehaviour
	{
		private readonly List<AdsAdapter> adsAdapters = new List<AdsAdapter>();

		public void Initialize()
		{
			GetComponents(adsAdapters);
			for (int i = 0; i < adsAdapters.Count; i++)
			{
				adsAdapters[i].Initialize();
			}
		}

		public void ShowInterstitial()
		{
			for (int i = 0; i < adsAdapters.Count; i++)
			{
				var provider = adsAdapters[i] as IInterstitialProvider;
				if (provider != null && provider.IsInterstitialReady)
				{
					provider.ShowInterstitial();
					return;
				}
			}
		}
	}
}
