using UnityEngine;

// The badge that thanks the player for buying a supporter pack in the store: it shows the highest
// supporter level bought (hardcore, then solid, then indie) and is hidden while none is. DLCMenu
// refreshes it after each change in the store.
public class SupporterBadge : MonoBehaviour
{
	public static SupporterBadge singleton;
	
	public Renderer badgeRenderer;
	public Material indieSupporterMaterial, solidSupporterMaterial, hardcoreSupporterMaterial;
	
	void Awake()
	{
		singleton = this;
		RefreshBadge();
	}
	
	void OnDestroy()
	{
		if (singleton == this)
		{
			singleton = null;
		}
	}
	
	public void RefreshBadge()
	{
		Material badge = null;
		if (PlayerPrefs.GetInt("hardcoreSupporter", 0) > 0)
		{
			badge = hardcoreSupporterMaterial;
		}
		else if (PlayerPrefs.GetInt("solidSupporter", 0) > 0)
		{
			badge = solidSupporterMaterial;
		}
		else if (PlayerPrefs.GetInt("indieSupporter", 0) > 0)
		{
			badge = indieSupporterMaterial;
		}
		
		badgeRenderer.enabled = badge != null;
		if (badge != null)
		{
			badgeRenderer.sharedMaterial = badge;
		}
	}
}
