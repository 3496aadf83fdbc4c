/*
 * Keeps a single ad object alive and routes ad calls through it. Awake destroys any duplicate,
 * stores the survivor in both static fields, then fetches the content requesters from the same
 * GameObject. The more-games call relies on that lookup having run first. Interstitials are shown
 * only when the network singleton selects the cloud type.
 */
using UnityEngine;

public class AdManager : MonoBehaviour
{
    //Using PlayHaven Ads
	PlayHaven.PlayHavenManager playhavenManager;
	PlayHaven.PlayHavenContentRequester adRequester;
	PlayHaven.PlayHavenContentRequester announcementRequester;
	PlayHaven.PlayHavenContentRequester announcementRequesterNoAds;
	PlayHaven.PlayHavenContentRequester moreGamesRequester;
	
	private static AdManager instance;
	public static AdManager Instance;

	private static bool Loaded = false;
    
	// Use this for initialization
	void Awake () {

		// A later copy removes its whole GameObject, so only the first instance keeps handling ad
		// calls.
		if(instance != null && instance != this) {
			Destroy(gameObject);
			return;
		}
        Instance = instance = this;

        Load();
	}
	
	// Update is called once per frame
	void Update () {
        
	}

    void Load()
    {
		if(playhavenManager == null) {
			playhavenManager = GetComponent<PlayHaven.PlayHavenManager>();	
		}
		if(moreGamesRequester == null) {
			moreGamesRequester = GetComponent<PlayHaven.PlayHavenContentRequester>();
		}
    }
    
    //===MORE GAMES===
    public void ShowMoreGames()
    {
		moreGamesRequester.Request();
    }
    
	//===INTERSTITIAL===
    public void ShowAd()
    {
        if (AdNetwork.singleton.adNetworkType == AdNetwork.AdNetworkType.UnityCloud)
        {
            Debug.Log("Showing UnityClound Ad");
            
			Unity.Ads.Interstitial.Show();
        }
        else
        {
            // Any other network type shows nothing.
            return;
        }
    }
	
    //===ANNOUNCEMENT===
    public void ShowAnnoucement()
    {
        
    }
    
    public void ShowAnnoucementEvenIfNoAds()
    {
        
    }
}
