/*
 * Runs an interstitial ad through a chain of callbacks. Start registers the handlers and opens a
 * session. A started session caches the ad at interstitialLocation, and a cached ad is shown after
 * interstitialDelay seconds. Showing pauses game time, while hiding resumes it and loads nextScene
 * after the same delay. Every failure goes to one error logger, which starts no further step.
 */
using System;
using System.Security.Cryptography;
using UnityEngine;
using Unity;
using Unity.Ads;

[AppIdentification("replace_with_app_id", "replace_with_app_signature")]
public class AdvancedExampleScene : MonoBehaviour
{
    public string nextScene = "AdvancedNextScene";
    public string interstitialLocation = "Level 1";
    public float interstitialDelay = 1f;
    
    private void Start()
    {
        Debug.Log("Loading UnityCloud v" + CloudConstants.kVersion);
        // The handlers are assigned before StartSession, so its result callbacks already have
        // targets.
        Interstitial.onStartSessionSuccess = OnCloudStartSession;
        Interstitial.onStartSessionError = OnCloudError;
        Interstitial.onCacheInterstitialSuccess = OnCloudCacheInterstitial;
        Interstitial.onCacheInterstitialError = OnCloudError;
        Interstitial.onShowInterstitialSuccess = OnCloudShowInterstitial;
        Interstitial.onShowInterstitialError = OnCloudError;
        Interstitial.onHideInterstitialSuccess = OnCloudHideInterstitial;
        Interstitial.onHideInterstitialError = OnCloudError;

        Interstitial.StartSession();
    }

    private void OnCloudStartSession()
    {
        Debug.Log("Cloud session started");
        Interstitial.Cache(interstitialLocation);
    }

    private void OnCloudCacheInterstitial(string id)
    {
        Debug.Log("Interstitial cached: " + id);
        StartCoroutine(ShowInterstitial());
    }
    
    private System.Collections.IEnumerator ShowInterstitial()
    {
        yield return new WaitForSeconds(interstitialDelay);
        
        Interstitial.Show(interstitialLocation);
    }
    
    private void OnCloudShowInterstitial(string id)
    {
        Debug.Log("Interstitial shown: " + id);
        // While the scale is zero, scaled-time waits such as WaitForSeconds do not advance, so the
        // hide handler restores it before starting the delayed load.
        Time.timeScale = 0f;
    }
    
    private void OnCloudHideInterstitial(string id)
    {
        Debug.Log("Interstitial hidden: " + id);
        Time.timeScale = 1f;
        StartCoroutine(LoadNextScene());
    }
    
    private System.Collections.IEnumerator LoadNextScene()
    {
        yield return new WaitForSeconds(interstitialDelay);
        
        yield return Application.LoadLevelAsync(nextScene);
    }
    
    private void OnCloudError(Exception error)
    {
        Debug.LogError("Cloud error: " + error.ToString());
    }
}
