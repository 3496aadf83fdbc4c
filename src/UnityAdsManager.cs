/*
 * Connects the Unity Ads interstitial callbacks to logging and to
 * LevelList.instance.UnityAdsShowing. The flag is set when an ad is shown and cleared when it is
 * hidden.
 */
using UnityEngine;
using Unity.Ads;

public class UnityAdsManager : MonoBehaviour 
{ 
	// Use this for initialization
	void Start () 
	{//init events
		// These use plain assignment, so they replace any handler assigned earlier instead of
		// adding to it.
		Unity.Ads.Interstitial.onStartSessionSuccess = OnCloudStartSession;
		Unity.Ads.Interstitial.onStartSessionError = OnCloudError;
		Unity.Ads.Interstitial.onCacheInterstitialSuccess = OnCloudCacheInterstitial;
		Unity.Ads.Interstitial.onCacheInterstitialError = OnCloudError;
		Unity.Ads.Interstitial.onShowInterstitialSuccess= OnCloudShowInterstitial;
		Unity.Ads.Interstitial.onShowInterstitialError = OnCloudError;
		Unity.Ads.Interstitial.onHideInterstitialSuccess= OnCloudHideInterstitial;
		Unity.Ads.Interstitial.onHideInterstitialError = OnCloudError;

	}
	
	private void OnCloudStartSession() 
	{
		Debug.Log("Cloud session started");
	}
	
	private void OnCloudCacheInterstitial(string id) {
		Debug.Log(string.Concat("Interstitial cached: ", id));
	}
	
	private void OnCloudShowInterstitial(string id) {
		Debug.Log(string.Concat("Interstitial shown: ", id));
		
		LevelList.instance.UnityAdsShowing = true;
	}
	
	private void OnCloudHideInterstitial(string id) {
		Debug.Log(string.Concat("Interstitial hidden: ", id));
		
		LevelList.instance.UnityAdsShowing = false;
	}
	
	/// <summary>
	/// One handler serves every failed step. It clears the flag so that a failure does not leave
	/// the ad marked as showing.
	/// </summary>
	private void OnCloudError(System.Exception error) {
		Debug.LogError(string.Concat("Cloud error: ", error));
		
		LevelList.instance.UnityAdsShowing = false;
	}
}
