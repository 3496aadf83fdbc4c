/*
 * Drives an in-game store carousel of DLC items. At start it adapts each item to the current
 * platform, restores purchased flags from PlayerPrefs or Steam subscriptions, sorts the list by
 * dlcOrdering and spawns one icon per item along X. While the menu is open, Update turns swipes
 * and joystick input into a fractional list position, snaps it to the nearest index, and refreshes
 * the name, description, price tag and buy button whenever the selection changes. Every grant goes
 * through ItemPurchased, which writes PlayerPrefs, adds a check mark and refreshes the panel. All
 * state is keyed by index into the sorted, filtered dlcItemList, so sorting must come before
 * anything stores an index.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ManagedSteam;
using ManagedSteam.SteamTypes;
using UnityEngine;

// Class added to manage in-game DLC and buying items in non-platform-specific way.
// Also has platform-specific code for iOS and Steam, but should be easily extendable to others.
public class DLCMenu : MonoBehaviour
{
    // The text that is displayed in the menu for a free item
    const string freePriceString = "FREE!";
 
    // Related to item list menu and transform
    public Transform hiddenMenuTransform;
    /// <summary>
    /// Gates Update, the Steam ownership poll and BuyButton; OpenDLCMenu sets it after creating or
    /// destroying the hang tag.
    /// </summary>
    public bool menuOpen = false;
    public GameObject[] curtains;
    public GameObject pedistal;
    public GameObject fadePlane;
    public GameObject selectedInfo;
    public GameObject buyButton;
    public Material alphaFadePlaneMat;
    public Material solidFadePlaneMat;
   

    public Renderer itemToggleRenderer;
    public Material itemToggleOff;
    public Material itemToggleOn;

    /// <summary>
    /// Start filters this list and edits its entries in place (identifiers, prices, descriptions),
    /// and PopulateList sorts it, so every index used elsewhere refers to the sorted, filtered
    /// list.
    /// </summary>
    public List<DLCItem> dlcItemList;
    public GameObject itemTemplate;
    public GameObject itemCheck;
    public GameObject itemCheckGold;
    public Transform itemListParent;
    /// <summary>
    /// Index of the item shown in the info panel, set by swipe snapping, joystick moves and forced
    /// selection.
    /// </summary>
    public int currentItemSelected = 0;
    /// <summary>
    /// Starts at -1 so that the first open frame differs from currentItemSelected (0) and triggers
    /// RefreshInfo.
    /// </summary>
    int lastItemSelected = -1;

    /// <summary>
    /// Scroll offset in item units, negative for later items: item i is centred when listPos is -i,
    /// because items sit at i * spaceBetweenItems and HandleList moves their parent by listPos *
    /// spaceBetweenItems.
    /// </summary>
    float listPos = 0;
    /// <summary>
    /// Per-frame velocity damping; at 0.88 a flick keeps about 28% of its speed after 10 frames
    /// (0.88^10 ≈ 0.279).
    /// </summary>
    float scrollSlowDownFactor = 0.88f;
    float spaceBetweenItems = 8.0f;
    /// <summary>
    /// Cap on how far listPos may move in one frame, in item units.
    /// </summary>
    float maxSpeed = 0.1f;
    /// <summary>
    /// Keys are item indices after sorting; a null value, meaning a destroyed check, lets
    /// SpawnPurchasedCheck create a replacement.
    /// </summary>
    Dictionary<int, GameObject> purchasedCheckMarks = new Dictionary<int, GameObject>();

    // Useful members for name and description
    public TextMesh nameText;
    public TextMesh descText;
    /// <summary>
    /// Created by SetupHangTag on open and destroyed on close; price text updates and the glow
    /// plane are skipped while it is null.
    /// </summary>
    GameObject hangTag = null;
    public GameObject hangTagPrefab;
    public TextMesh priceText;
    /// <summary>
    /// These two are replaced in SetupHangTag by scene objects found by name.
    /// </summary>
    public Renderer priceTextGlowPlane;

    /// <summary>
    /// lastSwipe is the pointer X of the previous frame; deltaSwipe and vel are list units per
    /// frame after scaling by frame time and swipeSpeed.
    /// </summary>
    float lastSwipe;
    float deltaSwipe;
    float swipeSpeed = 0.25f;
    float vel;
	
	/// <summary>
	/// When set, Buy grants any item directly without going through a store.
	/// </summary>
	public bool FreePromoMode;

    /// <summary>
    /// Resting transforms captured in Awake so that RefreshInfo and NudgeTextYHeight can restore
    /// them after animations and offsets.
    /// </summary>
    Vector3 startBuyRot;
    Vector3 descTextLocalPosition;
    Vector3 nameTextLocalPosition;
    /// <summary>
    /// Scale that the price text is reset to before and after its punch animation.
    /// </summary>
    Vector3 startPriceScale = new Vector3(0.13f, 0.09f, 0.1f);
	/// <summary>
	/// Cached copy of the "hasSeenDLCMenu2" pref; the first open sets both and removes the new-item
	/// icon.
	/// </summary>
	private bool hasSeenDLCMenu = false;

    // Singleton
    public static DLCMenu singleton;

    private void Awake()
    {
        singleton = this;
		// Any stored value other than 1, including the 0 returned for a missing key, counts as not
		// seen.
		hasSeenDLCMenu = (PlayerPrefs.GetInt("hasSeenDLCMenu2") == 1)?true:false;
        descTextLocalPosition = descText.transform.localPosition;
        nameTextLocalPosition = nameText.transform.localPosition;
        startBuyRot = buyButton.transform.localEulerAngles;
    }

    // Use this for initialization
    void Start()
    {
        // if on iPad, add HD to product identifiers
        if (Platforms.platform == Platform.iPad)
        {
            // Runs before QueryListDetails and every identifier lookup, so all later comparisons
            // against productIdentifier use the suffixed form.
            foreach (DLCItem item in dlcItemList)
            {
                item.productIdentifier += "_HD";
            }
        }
        // Handle Google storefront
        else if (Platforms.IsAndroid)
        {
            foreach (DLCItem item in dlcItemList)
            {
                // ItemPurchased(string) compares identifiers with exact equality, so on Android
                // the identifier passed to it must be in the lower-cased form produced here.
                item.productIdentifier = item.productIdentifier.ToLower();
            }
        }

        if (Platforms.platform == Platform.NOOK_HD_PLUS)
        {
            // Filtering happens before sorting and spawning, so dropped items get no index, icon
            // or check mark.
            dlcItemList.RemoveAll(x => (x.androidIsAvailable == false));
        }

        // Handle Steam as Platform
        if (Platforms.platform == Platform.Steam || Platforms.platform == Platform.Steam16 || Platforms.platform == Platform.AmazonSteam)
        {
			// Availability is logged before and after the filter for debugging.
			foreach (var dlc in dlcItemList)
			{
				Debug.Log("STEAM: " + dlc.steamIsAvailable);
			}

            // Removing here, before PopulateList, keeps dlcItemList, the icons and the check-mark
            // keys aligned by index.
            dlcItemList.RemoveAll(x => (x.steamIsAvailable == false));
			
			foreach (var dlc in dlcItemList)
			{
				Debug.Log("STEAM2: " + dlc.steamIsAvailable);
			}
			
            // Every remaining Steam item now carries freePriceString. As a result, Buy grants it
            // through ItemPurchased, and QueryListDetails and the ownership poll treat it as a
            // free item read from PlayerPrefs.
            foreach (DLCItem item in dlcItemList)
            {
                item.dlcPrice = freePriceString;
                item.dlcDescription = item.steamDlcDescription;
                item.dlcConsumable = item.steamIsConsumable;
            }
        }

        // Purchased flags must be known before PopulateList, which spawns check marks for
        // purchased items.
        QueryListDetails();
        PopulateList();
		
        if (Platforms.IsiOS || Platforms.IsAndroid)
        {
            // Builds comma-separated identifiers of priced items. Free items are left out because
            // their identifiers have no store entry, and a comma follows each included item unless
            // it is last in the list.
            string query = string.Empty;
            for (int i = 0; i < dlcItemList.Count; i++)
            {
                DLCItem item = dlcItemList[i];

                // If this item is the free supporter item, don't query it
                // since it doesn't have a real pricestring and the product identifiers won't match appstore.
                if (item.dlcPrice != freePriceString)
                {
                    query += item.productIdentifier;
                    if (i != dlcItemList.Count - 1)
                    {
                        query += ',';
                    }
                }
            }
        }
        else if (Platforms.platform == Platform.Steam)
        {
            // Only plain Platform.Steam starts the ownership poll; Steam16 and AmazonSteam do not.
            StartCoroutine(CheckDLCOwnershipStatus());
        }
    }

    // Async DLC Checking coroutine.
    IEnumerator CheckDLCOwnershipStatus()
    {
        // Runs for the component's lifetime. It waits 0.1 s per loop, does nothing while the menu
        // is closed, and waits another 0.1 s after each item it actually checks, so a pass over 5
        // checked items takes about 0.6 s.
        while (true)
        {
            yield return new WaitForSeconds(0.1f);
            if (!menuOpen)
                continue;

            for (int i = 0; i < dlcItemList.Count; i++)
            {
                DLCItem item = dlcItemList[i];

                // Owned items and free-priced items are skipped without waiting, so only unowned
                // priced items reach the subscription check.
                if (item.dlcPurchased || item.dlcPrice == freePriceString)
                    continue;

                // When the Steam interface is null, the check is skipped and the item stays
                // unowned until a later pass.
                if (Steamworks.SteamInterface != null && Steamworks.SteamInterface.Apps.IsSubscribedApp(new AppID((ulong)item.steamAppID)))
                {
                    // On a newly detected subscription, the carousel jumps to that item (listPos
                    // -i centres it). ItemPurchased then writes the prefs and sets dlcPurchased,
                    // which makes later passes skip the item, and adds the check mark.
                    ForceSelectItem(i);
                    listPos = -i;
                    ItemPurchased(item, i);
                }

                yield return new WaitForSeconds(0.1f);
            }

        }
    }

    // Queries the player prefs for the length of the DLCs and updates the Booleans for purchased
    void QueryListDetails()
    {
        for (int i = 0; i < dlcItemList.Count; i++)
        {
            DLCItem item = dlcItemList[i];

            // On mobile, any positive stored value counts as owned, which covers unlock flags of 1
            // and consumable counts above 0.
            if (Platforms.IsiOS || Platforms.IsAndroid)
            {
                // Grab from player prefs
                item.dlcPurchased = PlayerPrefs.GetInt(item.dlcPlayerPref) > 0;
            }
            else if (Platforms.platform == Platform.Steam)
            {
                // If this item is a consumable, grab from player prefs.
                if (item.dlcConsumable || item.dlcPrice == freePriceString)
                {
                    item.dlcPurchased = PlayerPrefs.GetInt(item.dlcPlayerPref) > 0;
                }
                else // otherwise check to see if SteamInterface says we own it, if we do, enable it, otherwise, nah.
                {
                    // With no Steam interface, dlcPurchased keeps whatever value the item already
                    // had.
                    if (Steamworks.SteamInterface != null)
                    {
                        item.dlcPurchased = Steamworks.SteamInterface.Apps.IsSubscribedApp(new AppID((ulong)item.steamAppID));
                    }
                    if (item.dlcPurchased)
                    {
                        // Re-applies the grant side effects for owned Steam DLC on each start,
                        // keeping PlayerPrefs and level unlocks in line with the subscription.
                        HandleDLCItemPrefs(item);
                    }
                    else
                    {
                        // Not subscribed but a stored grant exists: the pref is cleared so that
                        // ownership follows the subscription. For the level pack, LevelSelect also
                        // rechecks ownership and reloads its buckets.
                        if (PlayerPrefs.GetInt(item.dlcPlayerPref, 0) != 0)
                        {
                            PlayerPrefs.SetInt(item.dlcPlayerPref, 0);

                            if (item.dlcPlayerPref == "dlcLevPack1Purchased")
                            {
                                LevelSelect.Singleton.CheckDLCOwnership();
                                LevelSelect.Singleton.ForceReloadBuckets();
                            }
                        }
                    }
                }
            }
        }
    }

    // Populates the list given
    void PopulateList()
    {
        // Sorting must precede spawning, since each icon's name and X position come from its
        // index.
        dlcItemList.Sort(DLCItemComp);

        for (int i = 0; i < dlcItemList.Count; i++)
        {
            // Example: with spaceBetweenItems at 8, item 3 is named "item3" and sits at local x =
            // 24 under itemListParent.
            GameObject itemTmp = Instantiate(itemTemplate) as GameObject;
            itemTmp.transform.parent = itemListParent;
            itemTmp.name = "item" + i;
            itemTmp.renderer.material.mainTexture = dlcItemList[i].dlcIcon;
            Vector3 itemPosition = Vector3.zero;
            itemPosition.x += i * spaceBetweenItems;
            itemTmp.transform.localPosition = itemPosition;
		
			// The template's line renderer is disabled on every icon and kept as a component only
			// on the item with the dlcCharactersBronyPurchased pref; on all others it is
			// destroyed.
			LineRenderer line = itemTmp.GetComponentInChildren<LineRenderer>();
			if (line != null)
            {
                line.enabled = false;

                if (dlcItemList[i].dlcPlayerPref != "dlcCharactersBronyPurchased")
                {
                    Destroy(line);
                }
            }

            // Items restored as purchased get their check mark immediately, before the menu is
            // ever opened.
            if (dlcItemList[i].dlcPurchased)
                SpawnPurchasedCheck(i);
        }
    }

    // Display the dlc item list menu
    public IEnumerator OpenDLCMenu(bool open)
    {
        // Serves both opening and closing. Level-select input is held off for the whole sequence
        // and turned back on at the end; the open path spreads its animation over about 1.1 s of
        // waits (0.2 + 0.5 + 0.4 s).
        print((open ? "Opening" : "Closing") + " DLC menu...");

        if (GameObject.Find("barr") != null)
        {
            // Changes the shared material, so every renderer using it turns opaque black.
            GameObject.Find("barr").renderer.sharedMaterial.color = new Color(0, 0, 0, 1);
        }

        GUIController.sharedInstance.LevelSelectInputEnabled = false;

        // Creating the tag before menuOpen is set means the price text exists before any
        // RefreshInfo in the open sequence runs.
        SetupHangTag(open);

        menuOpen = open;

        // First open only: records that the menu has been seen and removes the new-item icon, if
        // one exists.
        if (!hasSeenDLCMenu)
        {
			hasSeenDLCMenu = true;
            PlayerPrefs.SetInt("hasSeenDLCMenu2", 1);

			var icon = FindObjectOfType(typeof(LevelSelectNewIcon)) as LevelSelectNewIcon;
			if (icon != null)
				Destroy(icon.gameObject);
		}

        // While the menu is open, the level list neither draws nor takes input.
        // ToggleLevelSelectInput(false) turns level-select colliders into triggers, while the
        // store buttons become solid.
        LevelList.instance.InputEnabled = !open;
		LevelList.instance.Draw = !open;
		ToggleLevelSelectInput(!open);

        if (open)
        {
            LevelSelect.Singleton.SlideOutBanner(0.2f);
            // The curtains wait for the banner slide-out to finish.
            yield return new WaitForSeconds(0.2f);
        }
        else
        {
            LevelSelect.Singleton.SlideIn("TopBanner", 0.5f);
        }

        if (open)
        {
            fadePlane.renderer.enabled = true;
            StartCoroutine(HandleFadePlane());

            foreach (GameObject curt in curtains)
            {
                curt.renderer.enabled = true;

                // The curtain named "curtainl" plays the left clip; every other curtain plays the
                // right clip.
                if (curt.name == "curtainl")
                {
                    // iPhone, NOOK_HD, Kindle and 16:9 mobile use the "3x2" clip variants; for
                    // example, iPhone plays "curtainLeftAnim3x2". Other platforms play the base
                    // clip name.
                    curt.animation.Play("curtainLeftAnim" + ((Platforms.platform == Platform.iPhone || Platforms.platform == Platform.NOOK_HD || Platforms.platform == Platform.Kindle || Platforms.IsMobileSixteenByNine) ? "3x2" : string.Empty));
                }
                else
                {
                    curt.animation.Play("curtainRightAnim" + ((Platforms.platform == Platform.iPhone || Platforms.platform == Platform.NOOK_HD || Platforms.platform == Platform.Kindle || Platforms.IsMobileSixteenByNine) ? "3x2" : string.Empty));
                }
            }

            // The info panel fades in first, the pedestal follows after 0.5 s, and then the hidden
            // menu contents fade in.
            FadeInChildRenderers(selectedInfo.transform);

            selectedInfo.animation.Play();
            yield return new WaitForSeconds(0.5f);

            pedistal.renderer.enabled = true;
            pedistal.animation.Play();

            FadeInChildRenderers(hiddenMenuTransform);

            yield return new WaitForSeconds(0.4f);

            // The glow plane is only shown when a hang tag exists; FadeInChildRenderers leaves
            // glowBG alone.
            if (hangTag)
            {
                priceTextGlowPlane.renderer.enabled = true;
            }
        }
        else
        {
            // Closing hides the menu contents at once, without fading.
            EnableChildRenderers(hiddenMenuTransform, open);
        }

        //Analytics
        if (open)
        {
            ResearchManager.Instance.OpenStore();
        }

        // Reached at the end of both paths; on the open path this follows the last wait.
        GUIController.sharedInstance.LevelSelectInputEnabled = true;
    }

    /// <summary>
    /// On iPad the plane fades in on an alpha material at double speed and switches to a solid
    /// material once it reaches 0.85 alpha. Elsewhere the fade runs at normal speed without
    /// waiting, and the material is left unchanged.
    /// </summary>
    IEnumerator HandleFadePlane()
    {
        if (Platforms.platform == Platform.iPad)
        {
            fadePlane.renderer.material = alphaFadePlaneMat;
            yield return StartCoroutine(FadeAlpha(fadePlane.renderer, true, 0.85f, 2.0f));
            fadePlane.renderer.material = solidFadePlaneMat;
        }
        else
        {
            StartCoroutine(FadeAlpha(fadePlane.renderer, true, 0.85f, 1.0f));
        }
    }

    private void Update()
    {
        if (!menuOpen)
            return;

        // HandleSwipe sets vel from pointer motion first, and HandleList applies it to listPos in
        // the same frame.
        HandleSwipe();
        HandleList();

        // refresh item panel content.
        if (lastItemSelected != currentItemSelected)
        {
            // RefreshInfo starts once per change of selection, not every frame.
            lastItemSelected = currentItemSelected;
            StartCoroutine(RefreshInfo());
        }

        // Clears the instantMoved latch when the stick returns within ±0.5, so a held stick moves
        // only one item per push.
        if (Mathf.Abs(Input.GetAxis("JoystickMenuAxisX")) < 0.5f)
        {
            instantMoved = false;
        }

        // Controller menu support here
        if (Input.GetAxis("JoystickMenuAxisX") < -0.5f && currentItemSelected > 0)
        {
            MoveTowardItemInstant(currentItemSelected - 1);
        }

        if (Input.GetAxis("JoystickMenuAxisX") > 0.5f && currentItemSelected < dlcItemList.Count - 1)
        {
            MoveTowardItemInstant(currentItemSelected + 1);
        }

        // Flips the item's toggle pref for owned items that have one: 1 minus the stored value
        // turns 0 into 1 and 1 into 0.
        if (Input.GetButtonDown("JoystickMenuSelect") && dlcItemList[currentItemSelected].dlcPurchased && dlcItemList[currentItemSelected].togglePlayerPref != string.Empty)
        {
            int val = 1 - PlayerPrefs.GetInt(dlcItemList[currentItemSelected].togglePlayerPref);
            PlayerPrefs.SetInt(dlcItemList[currentItemSelected].togglePlayerPref, val);
            StartCoroutine(RefreshInfo());

            // Sets the material immediately instead of waiting for RefreshInfo to do the same.
            if (val == 0)
            {
                itemToggleRenderer.material = itemToggleOff;
            }
            else
            {
                itemToggleRenderer.material = itemToggleOn;
            }
        }
    }

    void HandleSwipe()
    {
        if (Input.GetMouseButtonDown(0))
        {
            // A new press only records the start X; motion is measured from the next frame.
            lastSwipe = Input.mousePosition.x;
        }
        else if (Input.GetMouseButton(0))
        {
            if (GUIController.sharedInstance.InputEnabled)
            {
                float touchPos = Input.mousePosition.x;
                // Example: moving 100 px in a 0.016 s frame gives 100 × 0.016 × 0.25 = 0.4, which
                // HandleList clamps to 0.1 items. Rightward motion gives positive vel, which moves
                // the list toward lower indices.
                deltaSwipe = (touchPos - lastSwipe) * Time.deltaTime * swipeSpeed;
                vel = deltaSwipe;
                lastSwipe = touchPos;
            }
        }

        // If player is not currently touching screen, move towards current item desired.
        else
        {
            // Once released, the list snaps toward the nearest index each frame, and
            // MoveTowardItem also updates the selection.
            MoveTowardItem(RoundTo(listPos));
        }
    }

    void HandleList()
    {
        // Cleanup
        if (Mathf.Abs(vel) > 0)
        {
            // Velocity decays geometrically each frame, whether or not the pointer is down.
            vel *= scrollSlowDownFactor;
        }

        // Apply to list position
        listPos += Mathf.Clamp(vel, -maxSpeed, maxSpeed);

        // Apply to transform position
        Vector3 newPos = itemListParent.transform.localPosition;
        // Example: listPos -2.5 puts the parent at x = -20, halfway between items 2 and 3.
        newPos.x = listPos * spaceBetweenItems;
        itemListParent.transform.localPosition = newPos;

        // Counteract velocity for hang tag
        if (hangTag != null)
        {
            // Pushes the hinged tag sideways in proportion to scroll velocity, so it swings as the
            // list moves.
            hangTag.rigidbody.AddForce(new Vector3(vel * 30, 0, 0));
        }
    }

    public void MoveTowardItem(int itemNum)
    {
        // Ignored while the pointer is held, so snapping does not fight a drag.
        if (Input.GetMouseButton(0))
            return;

        currentItemSelected = itemNum;
        // Eases 10% of the remaining distance per call; for example, listPos -1.5 heading for item
        // 2 (target -2) becomes -1.55.
        listPos = Mathf.Lerp(listPos, -itemNum, 0.1f);
    }

    /// <summary>
    /// Set on the first call and cleared only by Update when the stick is centred; it is set even
    /// if the call then returns because the mouse button is held.
    /// </summary>
    bool instantMoved = false;
    public void MoveTowardItemInstant(int itemNum)
    {
        if (instantMoved)
            return;

        instantMoved = true;
        if (Input.GetMouseButton(0))
            return;

        currentItemSelected = itemNum;
        // Lerp with t = 1 jumps straight to -itemNum.
        listPos = Mathf.Lerp(listPos, -itemNum, 1);
    }

    IEnumerator RefreshInfo()
    {
        // Applies text, toggle and button state at once, then waits 1.1 s and restores the buy
        // button rotation and price scale so that the punch animations end at rest. Several runs
        // can overlap, since each selection change or toggle starts a new one.
        DLCItem item = dlcItemList[currentItemSelected];

        // Update name / desc text.
        nameText.text = item.dlcName;

        int numConsumablesLeft = ConsumableCount(currentItemSelected);
        // A description may contain a {0} placeholder filled with the consumable count;
        // non-consumables pass -1.
        descText.text = string.Format(item.dlcDescription, numConsumablesLeft);

        if (hangTag)
        {
            priceText.text = item.dlcPrice;
        }

        NudgeTextYHeight();

        if (SupporterBadge.singleton != null)
        {
            SupporterBadge.singleton.RefreshBadge();
        }

        // The toggle is shown only when the item has a toggle pref and its purchase pref is
        // exactly 1.
        if (dlcItemList[currentItemSelected].togglePlayerPref != string.Empty && PlayerPrefs.GetInt(dlcItemList[currentItemSelected].dlcPlayerPref) == 1)
        {
            itemToggleRenderer.enabled = true;
            if (PlayerPrefs.GetInt(dlcItemList[currentItemSelected].togglePlayerPref) == 0)
            {
                itemToggleRenderer.material = itemToggleOff;
            }
            else
            {
                itemToggleRenderer.material = itemToggleOn;
            }
        }
        else
        {
            itemToggleRenderer.enabled = false;
        }

        // Animate text
        if (hangTag)
        {
            priceText.transform.localScale = startPriceScale;
        }

        iTween.PunchPosition(nameText.gameObject, new Vector3(0, 0.1f, 0), 0.8f);
        if (hangTag)
        {
            iTween.PunchScale(priceText.gameObject, new Vector3(0.1f, 0.1f, 0.1f), 0.5f);
        }

        // Inform player.
        bool purchased = item.dlcPurchased;
        bool consumable = item.dlcConsumable;
        // Owned non-consumables are greyed out and disabled; consumables stay buyable after
        // purchase.
        if (purchased && !consumable)
        {
            buyButton.renderer.material.color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
        }
        else
        {
            iTween.PunchRotation(buyButton, new Vector3(20, 20, 40), 1);
            buyButton.renderer.material.color = Color.white;
        }

        buyButton.GetComponent<Button>().buttonEnabled = !purchased || consumable;

        //if this is a character set we use the PlayerPref to set the current DLC character set being used
        if (item.dlcPlayerPref == "dlcCharactersBronyPurchased" && PlayerPrefs.GetInt("enabledDlcCharactersBrony") == 1)
        {
            // These branches run only when the viewed set is owned and already enabled. Each
            // clears the other set flags so that one set stays active, and this branch and the
            // lumber branch also write carMaterialNumber.
            PlayerPrefs.SetInt("enabledDlcCharacters1", 0);
            PlayerPrefs.SetInt("enabledDlcCharactersBrony", 1);
            PlayerPrefs.SetInt("carMaterialNumber", 9);
            PlayerPrefs.SetInt("enabledDlcJackLumber", 0);
        }
        else if (item.dlcPlayerPref == "dlcCharacters1Purchased" && PlayerPrefs.GetInt("enabledDlcCharacters1") == 1)
        {
            PlayerPrefs.SetInt("enabledDlcCharacters1", 1);
            PlayerPrefs.SetInt("enabledDlcCharactersBrony", 0);
            PlayerPrefs.SetInt("enabledDlcJackLumber", 0);
        }
        else if (item.dlcPlayerPref == "dlcJackLumberPurchased" && PlayerPrefs.GetInt("enabledDlcJackLumber") == 1)
        {
            PlayerPrefs.SetInt("enabledDlcCharacters1", 0);
            PlayerPrefs.SetInt("enabledDlcCharactersBrony", 0);
            PlayerPrefs.SetInt("enabledDlcJackLumber", 1);
            PlayerPrefs.SetInt("carMaterialNumber", 10);
        }

        // The wait outlasts the punch animations, which run for up to 1 s.
        yield return new WaitForSeconds(1.1f);
        buyButton.transform.localEulerAngles = startBuyRot;
        if (hangTag)
        {
            priceText.transform.localScale = startPriceScale;
        }
    }

    // Selects the given item and refreshes the info panel.
    void ForceSelectItem(int itemNum)
    {
        currentItemSelected = itemNum;
        StartCoroutine(RefreshInfo());
    }

    /// <summary>
    /// Closing destroys the tag. Opening creates one only if none exists, parents it at the origin
    /// of the scene object "hangTagConnectedRB" with a 5° yaw, re-finds the price text and glow
    /// plane by name, and adds a hinge around Y so that it can swing.
    /// </summary>
    void SetupHangTag(bool state)
    {
        if (!state)
        {
            Destroy(hangTag);
        }
        else
        {
            if (hangTag == null)
            {
                hangTag = Instantiate(hangTagPrefab) as GameObject;
                hangTag.transform.parent = GameObject.Find("hangTagConnectedRB").transform;
                hangTag.transform.localPosition = Vector3.zero;
                hangTag.transform.localRotation = Quaternion.Euler(new Vector3(0, 5, 0));

                // Assign text and price appropriately
                priceText = GameObject.Find("itemPriceText").GetComponent<TextMesh>();
                priceTextGlowPlane = GameObject.Find("glowBG").renderer;

                // This tag is interactive.
                HingeJoint spring = hangTag.AddComponent<HingeJoint>();
                spring.anchor = new Vector3(0, 0, 0.1f);
                spring.axis = new Vector3(0, 1, 0);

                // Shows the current item's price immediately, before the next RefreshInfo.
                if (dlcItemList != null && dlcItemList[currentItemSelected] != null)
                {
                    priceText.text = dlcItemList[currentItemSelected].dlcPrice;
                }
            }
        }
    }

	public void BuyButton()
	{
		// Presses while the menu is closed are ignored.
		if (menuOpen)
		{
			Buy(currentItemSelected);
		}
	}

    void Buy(int itemNum)
    {
        // Out-of-range indices are logged and dropped.
        if (itemNum < 0 || itemNum >= dlcItemList.Count)
        {
            Debug.LogError("Given itemNum index for DLCMenu.Buy is out of range: " + itemNum);
            return;
        }

        DLCItem item = dlcItemList[itemNum];

        // Mirrors the button being disabled in RefreshInfo for owned non-consumables.
        if (item.dlcPurchased && !item.dlcConsumable)
        {
            Debug.LogError("Item already purchased! You shouldn't have been able to hit this since the button should have been grayed out...");
            return;
        }

		//Analytics
		ResearchManager.Instance.StoreItemBuy(item);

        // Analytics are recorded for free and paid attempts alike. Free items and promo mode are
        // granted locally at once. Otherwise mobile hands the identifier to PurchaseManager, and
        // Steam and Steam16 open the overlay store with add-to-cart, granting nothing here.
        if (item.dlcPrice == freePriceString || FreePromoMode)
        {
            ItemPurchased(item, itemNum);
        }
        else
        {
            if (Platforms.IsiOS || Platforms.IsAndroid)
			{
				PurchaseManager.BuyProduct(item.productIdentifier);
			}
            else if (Platforms.platform == Platform.Steam || Platforms.platform == Platform.Steam16)
            {
                if (Steamworks.SteamInterface != null)
                {
                    Steamworks.SteamInterface.Friends.ActivateGameOverlayToStore(new AppID((ulong)item.steamAppID), OverlayToStoreFlag.AddToCartAndShow);
                }
            }
        }
    }

    // Called when restore purchases is clicked, ONLY SHOULD BE ON iOS
    public void RestorePurchases()
    {
        if (Platforms.IsiOS)
            iPhoneUtilities.Singleton.ShowAlertOfType(iAlertType.RESTORE_PURCHASES);
        else
        {
            Debug.LogError("Restore purchases should not be called on platform " + Platforms.platform);
        }
    }

    public void ItemToggle()
    {
        // Same flip as the joystick select path, but gated by the purchase pref being 1 rather
        // than by dlcPurchased.
        string togglePref = dlcItemList[currentItemSelected].togglePlayerPref;

        if (togglePref != string.Empty && PlayerPrefs.GetInt(dlcItemList[currentItemSelected].dlcPlayerPref) == 1)
        {
            int curPref = PlayerPrefs.GetInt(togglePref, 0);
            PlayerPrefs.SetInt(togglePref, curPref == 0 ? 1 : 0);
            StartCoroutine(RefreshInfo());
        }
    }

    // Called when an item is purchased. Looks up the item by its product identifier.
    public void ItemPurchased(string productIdentifier)
    {
        Debug.Log("Item purchased with product identifier: " + productIdentifier);

        // Find returns the first item whose identifier matches exactly, already suffixed or
        // lower-cased by Start; no match is logged and ignored.
        DLCItem foundItem = dlcItemList.Find(x => (x.productIdentifier == productIdentifier));

        if (foundItem == null)
        {
            Debug.LogError("Could not find DLC Item with product identifier: " + productIdentifier);
            return;
        }

        ItemPurchased(foundItem, dlcItemList.IndexOf(foundItem));
    }

    void ItemPurchased(DLCItem dlcItem, int itemNum)
    {
        // Shared grant path for free items, the string lookup and the Steam poll.
        HandleDLCItemPrefs(dlcItem);

        // Do purchase notification
        SpawnPurchasedCheck(itemNum);
        // Update DLC Menu stuff
        StartCoroutine(RefreshInfo());
    }

    /// <summary>
    /// Consumables add their quantity to the stored count (for example, 3 stored + 5 bought = 8);
    /// other items store 1. Both set dlcPurchased, and then item-specific side effects are chosen
    /// by pref name.
    /// </summary>
    void HandleDLCItemPrefs(DLCItem dlcItem)
    {
        if (dlcItem.dlcConsumable)
        {
            int curPref = PlayerPrefs.GetInt(dlcItem.dlcPlayerPref);
            PlayerPrefs.SetInt(dlcItem.dlcPlayerPref, curPref + dlcItem.dlcConsumableQuantity);
            dlcItem.dlcPurchased = true;
            print("Number of consumable : " + PlayerPrefs.GetInt(dlcItem.dlcPlayerPref));
        }
        else
        {
            PlayerPrefs.SetInt(dlcItem.dlcPlayerPref, 1);
            dlcItem.dlcPurchased = true;
        }

        // It's a dirty job, but somebody has to do it...
        if (dlcItem.dlcPlayerPref == "dlcLevelsUnlockedPurchased")
        {
            // Levels are unlocked only if there is a next locked bucket and it is not "The
            // End..?".
            Bucket bucket = LevelSelect.Singleton.GetNextLockedBucket();
            if (bucket != null && bucket.name != "The End..?")
            {
                LevelSelect.Singleton.UnlockAllLevels();
            }
        }
        // Level packs make LevelSelect recheck ownership and, when game buckets are shown, refresh
        // them.
        if (dlcItem.dlcPlayerPref == "dlcLevPack1Purchased")
        {
            LevelSelect.Singleton.CheckDLCOwnership();

            if (LevelSelect.Singleton.IsGameBuckets)
            {
                LevelSelect.Singleton.RefreshSetBuckets();
            }
        }
        if (dlcItem.dlcPlayerPref == "dlcLevPack2Purchased")
        {
            LevelSelect.Singleton.CheckDLCOwnership();
            if (LevelSelect.Singleton.IsGameBuckets)
            {
                LevelSelect.Singleton.RefreshSetBuckets();
            }
        }

        // Buying a vehicle or character set also enables it by writing its selection pref.
        if (dlcItem.dlcPlayerPref == "dlcZooTruckPurchased")
        {
            PlayerPrefs.SetInt("carMaterialNumber", 1);
        }

        if (dlcItem.dlcPlayerPref == "dlcCharacters1Purchased")
        {
            PlayerPrefs.SetInt("enabledDlcCharacters1", 1);
        }

        if (dlcItem.dlcPlayerPref == "dlcCharactersBronyPurchased")
        {
            PlayerPrefs.SetInt("enabledDlcCharactersBrony", 1);
        }
        if (dlcItem.dlcPlayerPref == "dlcJackLumberPurchased")
        {
            PlayerPrefs.SetInt("enabledDlcJackLumber", 1);
        }

        StartCoroutine(RefreshInfo());
    }

    #region Animations

    void EnableChildRenderers(Transform tr, bool state)
    {
        // Sets every renderer and line renderer under tr to the same state; closing passes false.
        Renderer[] renderers = tr.GetComponentsInChildren<Renderer>();
        foreach (Renderer renderer in renderers)
        {
            renderer.enabled = state;
        }

        LineRenderer[] lineRenderers = tr.GetComponentsInChildren<LineRenderer>();
        foreach (LineRenderer lineRenderer in lineRenderers)
        {
            lineRenderer.enabled = state;
        }
    }
    #endregion

    #region helper methods
    // Called for sorting
    int DLCItemComp(DLCItem it1, DLCItem it2)
    {
        // Ascending by dlcOrdering. Ties return 0, and List.Sort is not stable, so items with
        // equal ordering may land in either order.
        int p1 = it1.dlcOrdering;
        int p2 = it2.dlcOrdering;
        if (p1 < p2)
        {
            return -1;
        }
        else if (p1 > p2)
        {
            return 1;
        }
        else
        {
            return 0;
        }
    }

    void SpawnPurchasedCheck(int checkNum)
    {
        // Creates a check only when the index has no entry or its check was destroyed; otherwise
        // it logs and leaves the existing one.
        if (!purchasedCheckMarks.ContainsKey(checkNum) || (purchasedCheckMarks.ContainsKey(checkNum) && purchasedCheckMarks[checkNum] == null))
        {
            GameObject check;
            // Consumables get the gold check.
            if (dlcItemList[checkNum].dlcConsumable)
            {
                check = Instantiate(itemCheckGold) as GameObject;
            }
            else
            {
                check = Instantiate(itemCheck) as GameObject;
            }
            check.transform.parent = itemListParent;
            check.transform.localRotation = check.transform.rotation;
            check.name = "item" + checkNum + "purchaseCheck";

            //x position offset
            Vector3 vec = Vector3.zero;
            // Example: item 2 with spacing 8 gets its check at x = 2 × 8 + 2.5 = 18.5, y = 2.5,
            // and z = -0.1, just in front of the icon's top-right corner.
            vec.x += checkNum * spaceBetweenItems;
            vec.y += 2.5f;
            vec.x += 2.5f;
            vec.z -= 0.1f;

            check.transform.localPosition = vec;

            if (purchasedCheckMarks.ContainsKey(checkNum))
            {
                purchasedCheckMarks[checkNum] = check;
            }
            else
            {
                purchasedCheckMarks.Add(checkNum, check);
            }

            // When the menu is closed, the renderer keeps whatever state the prefab had.
            if (menuOpen)
                check.renderer.enabled = true;
        }
        else
        {
            Debug.Log("DLC Item " + dlcItemList[checkNum].dlcName + " already has a valid check on it.");
        }
    }

    private void ToggleLevelSelectInput(bool toggle)
    {
        // With toggle false (menu open), every level-select box collider becomes a trigger except
        // BackButton and the three store buttons, which become solid. With true, this reverses,
        // and BackButton is left untouched in both cases.
        BoxCollider[] cols = LevelSelect.Singleton.transform.GetComponentsInChildren<BoxCollider>();
        foreach (BoxCollider col in cols)
        {
            if (col.name != "BackButton" && col.name != "buyButton" && col.name != "restoreButton" && col.name != "itemToggle")
            {
                col.isTrigger = !toggle;
            }

            if (col.name == "restoreButton" || col.name == "buyButton" || col.name == "itemToggle")
            {
                col.isTrigger = toggle;
            }
        }
    }

    void FadeInChildRenderers(Transform tr)
    {
        // Only renderers that are currently disabled are faded, so visible ones are not reset.
        Renderer[] renderers = tr.GetComponentsInChildren<Renderer>();
        List<Renderer> arrangeRenderers = new List<Renderer>();
        foreach (Renderer renderer in renderers)
        {
            // glowBG and itemToggle are excluded because SetupHangTag, OpenDLCMenu and RefreshInfo
            // control their visibility.
            if (!renderer.enabled && renderer.name != "glowBG" && renderer.name != "itemToggle")
            {
                arrangeRenderers.Add(renderer);
            }
        }

        foreach (Renderer renderer in arrangeRenderers)
        {
            renderer.enabled = true;
            if (renderer.material.HasProperty("_Color"))
            {
                Color newColor = renderer.material.color;
                newColor.a = 0;
                renderer.material.color = newColor;
            }
        }

        foreach (Renderer renderer in arrangeRenderers)
        {
            // All chosen renderers are enabled at zero alpha before any fade starts, so none shows
            // at full opacity for a frame; each then fades to alpha 1 in about one second.
            StartCoroutine(FadeAlpha(renderer, true, 1, 1.0f));
        }

        //do some other small things
        StartCoroutine(RefreshInfo());
    }

    /// <summary>
    /// Resets alpha to 0 and raises it by speedModifier per second until it is within 0.04 of the
    /// target, then snaps to it. For example, a target of 0.85 at speed 1 snaps once alpha passes
    /// 0.81, after about 0.81 s.
    /// </summary>
    IEnumerator FadeAlpha(Renderer r, bool fadein, float destinationAlpha, float speedModifier)
    {
        // Materials without _Color have no alpha to animate.
        if (!r.material.HasProperty("_Color"))
            yield break;

        Color newColor = r.material.color;
        newColor.a = 0;
        r.material.color = newColor;
        while (true)
        {
            newColor = r.material.color;
            newColor.a += 1.0f * Time.deltaTime * speedModifier;
            r.material.color = newColor;

            if (newColor.a > destinationAlpha - 0.04f)
            {
                newColor.a = destinationAlpha;
                r.material.color = newColor;
                break;
            }
            else
            {
                yield return null;
            }
        }
    }

    //Called to round the decimal value of the list position to an actual index
    int RoundTo(float input)
    {
        // Negates the rounded position and clamps it to a valid index. Example: -2.4 rounds to -2,
        // giving item 2; 0.7 rounds to 1, giving -1, which is clamped to 0.
        return Mathf.Clamp(Mathf.RoundToInt(input) * -1, 0, dlcItemList.Count - 1);
    }

    // Fetches the item at index idx's consumable count if applicable. Otherwise, just returns -1;
    int ConsumableCount(int idx)
    {
        // Consumables return their stored count, which can be 0 after they are used up.
        if (dlcItemList[idx].dlcConsumable)
        {
            // Fetch from playerprefs
            return PlayerPrefs.GetInt(dlcItemList[idx].dlcPlayerPref);
        }

        // Give an invalid answer and return.
        return -1;
    }

    void NudgeTextYHeight()
    {
        // For these items, the name and description are raised from their Awake positions (desc
        // +0.5, name +0.45). Other items restore the Awake positions, so the offsets never
        // accumulate.
        if (dlcItemList[currentItemSelected].dlcPlayerPref == "hardcoreSupporter" ||
            dlcItemList[currentItemSelected].dlcPlayerPref == "indieSupporter" ||
            dlcItemList[currentItemSelected].dlcPlayerPref == "dlcFireTruckPurchased" ||
            dlcItemList[currentItemSelected].dlcPlayerPref == "dlcDragonTruckPurchased" ||
			dlcItemList[currentItemSelected].dlcPlayerPref == "dlcCharacters1Purchased" ||
			dlcItemList[currentItemSelected].dlcPlayerPref == "dlcCharactersBronyPurchased")
        {
            Vector3 newPos = descTextLocalPosition;
            newPos.y += 0.5f;
            descText.transform.localPosition = newPos;

            newPos = nameTextLocalPosition;
            newPos.y += 0.45f;
            nameText.transform.localPosition = newPos;
        }
        else
        {
            descText.transform.localPosition = descTextLocalPosition;
            nameText.transform.localPosition = nameTextLocalPosition;
        }
    }
    #endregion


}
