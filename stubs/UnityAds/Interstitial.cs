// Stand-in for Unity Cloud's interstitial ads SDK (namespace Unity.Ads): no ad is fetched or
// shown. Each step reports success at once through the delegates the game assigns: a session
// starts, a location caches, and Show reports the ad shown and then hidden.
using System;
using UnityEngine;

namespace Unity.Ads
{
	public static class Interstitial
	{
		public static Action onStartSessionSuccess;
		public static Action<Exception> onStartSessionError;
		public static Action<string> onCacheInterstitialSuccess;
		public static Action<Exception> onCacheInterstitialError;
		public static Action<string> onShowInterstitialSuccess;
		public static Action<Exception> onShowInterstitialError;
		public static Action<string> onHideInterstitialSuccess;
		public static Action<Exception> onHideInterstitialError;

		public static void StartSession()
		{
			Debug.Log("Unity Ads: session started");
			if (onStartSessionSuccess != null) onStartSessionSuccess();
		}

		public static void Cache(string location)
		{
			Debug.Log("Unity Ads: cached interstitial for " + location);
			if (onCacheInterstitialSuccess != null) onCacheInterstitialSuccess(location);
		}

		public static void Show()
		{
			Show(string.Empty);
		}

		public static void Show(string location)
		{
			Debug.Log("Unity Ads: interstitial shown and closed (no ad in this build) " + location);
			if (onShowInterstitialSuccess != null) onShowInterstitialSuccess(location);
			if (onHideInterstitialSuccess != null) onHideInterstitialSuccess(location);
		}
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class AppIdentificationAttribute : Attribute
	{
		public AppIdentificationAttribute(string appId, string appSignature)
		{
		}
	}

	public static class CloudConstants
	{
		public const string kVersion = "1.0";
	}
}
