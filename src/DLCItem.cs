/*
 * Inspector-editable description of one purchasable add-on: display text, price and icon, purchase
 * and consumable state, related pref keys, store identifiers and per-store availability.
 */
using UnityEngine;

[System.Serializable]
public class DLCItem {
    public string dlcName;
    public string dlcDescription;
    public string dlcPrice;
    public Texture2D dlcIcon;
    public bool dlcPurchased;
    public bool dlcConsumable;
    public int dlcConsumableQuantity;
    public int dlcOrdering;
    public string dlcPlayerPref;
    public string togglePlayerPref;
    public string productIdentifier;
    public int defaultPurchaseQuantity;
    public bool steamIsAvailable;
    public bool androidIsAvailable;
    public int steamAppID ;
    public bool steamIsConsumable;
    public string steamDlcDescription;
}
