/*
 * Shows an interstitial when the scene starts. The hide callback is registered before Show, and it
 * waits interstitialDelay seconds, then loads nextScene asynchronously.
 */
using System.Security.Cryptography;
using UnityEngine;
using Unity;
using Unity.Ads;

[AppIdentification("replace_with_app_id", "replace_with_app_signature")]
public class BasicExampleScene : MonoBehaviour
{
    public string nextScene = "BasicNextScene";
    public string interstitialLocation = "Level 1";
    public float interstitialDelay = 1f;
    
    private void Start()
    {
        Interstitial.onHideInterstitialSuccess = OnCloudHideInterstitial;

        Interstitial.Show();
    }
    
    private void OnCloudHideInterstitial(string id)
    {
        StartCoroutine(LoadNextScene());
    }
    
    private System.Collections.IEnumerator LoadNextScene()
    {
        yield return new WaitForSeconds(interstitialDelay);
        
        yield return Application.LoadLevelAsync(nextScene);
    }
}
