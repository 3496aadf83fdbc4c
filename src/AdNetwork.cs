using UnityEngine;

// Names the ad network this build shows interstitials from (set on the scene's object).
public class AdNetwork : MonoBehaviour
{
	public enum AdNetworkType
	{
		PlayHaven,
		UnityCloud
	}
	
	public AdNetworkType adNetworkType = AdNetworkType.UnityCloud;
	
	private static AdNetwork instance;
	public static AdNetwork singleton
	{
		get
		{
			if (instance == null)
				instance = FindObjectOfType(typeof(AdNetwork)) as AdNetwork;
			return instance;
		}
	}
	
	void Awake()
	{
		instance = this;
	}
}
