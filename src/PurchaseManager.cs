using UnityEngine;

// Glue between the store menu and the app stores (iOS, Android): asks the store to buy an item or to
// restore what was bought, grants what the store says is paid and logs what failed.
public class PurchaseManager : MonoBehaviour
{
	public static void BuyProduct(string productIdentifier)
	{
		AppStore.Purchase(productIdentifier, PurchaseSucceeded, PurchaseFailed);
	}
	
	public static void RestorePurchases()
	{
		AppStore.RestorePurchases(PurchaseSucceeded);
	}
	
	static void PurchaseSucceeded(string productIdentifier)
	{
		DLCMenu.singleton.ItemPurchased(productIdentifier);
	}
	
	static void PurchaseFailed(string productIdentifier, string error)
	{
		Debug.Log("Purchase of " + productIdentifier + " failed: " + error);
		ResearchManager.Instance.PurchaseFailed();
	}
}
