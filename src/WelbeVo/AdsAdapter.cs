/*
 * Base class for ad backends, exposing initialization and its completion state.
 */
using UnityEngine;

namespace WelbeVo
{
	public abstract class AdsAdapter : MonoBehaviour, IAdsAdapter
	{
		public abstract bool IsInitialized { get; }

		public abstract void Initialize();
	}
}
