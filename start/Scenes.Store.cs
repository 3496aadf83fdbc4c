// The store (DLCMenu) on the level select, and its item list as inspector data: every item that the code handles by its
// pref key (level packs with the app ids that LevelSelect knows, unlock all levels, the power-up consumable, the
// character sets with their toggles, the truck skins, the supporter packs), with mobile prices, descriptions, blank
// icons, store ids and per-store flags (on Steam the menu itself makes every item free and drops the supporter packs).
// Layout, local to the level-select screen anchor (the "Store" button is on the level select's header): the menu lies 3.5
// in front of the level select (the camera sees x -5..5, y -2.75..4.75 there), hidden until it opens: fade plane, curtains,
// pedestal, one item in view at a time (8 apart), its name and description, the price on a hang tag, and its buttons.
// The buttons' colliders stay in the world while the menu is closed, so they sit where no level-select button is behind.
using System.Collections.Generic;
using UnityEngine;
using static Builder;

public static partial class Scenes
{
	const string TruckText = "A new paint job for your truck.\nPress C in a level to switch trucks.";
	const string SupporterText = "Thank the makers and\nwear a supporter badge.";

	static DLCItem Dlc(string name, string pref, string price, string id, string description, int steamAppID = 0,
		string toggle = "", int quantity = 0, bool steam = true, bool android = true)
	{
		return new DLCItem
		{
			dlcName = name, dlcPlayerPref = pref, dlcPrice = price, productIdentifier = id, dlcDescription = description,
			steamDlcDescription = description, steamAppID = steamAppID, togglePlayerPref = toggle, dlcConsumable = quantity > 0,
			steamIsConsumable = quantity > 0, dlcConsumableQuantity = quantity, steamIsAvailable = steam, androidIsAvailable = android,
		};
	}

	static List<DLCItem> StoreItems()
	{
		var items = new List<DLCItem>
		{
			Dlc("Dune Pack", "dlcLevPack1Purchased", "$1.99", "dlc.dunepack", "Two new desert levels:\nSandbar Shuffle, Dust Devil Drive.", 200730, android: false),
			Dlc("Crater Pack", "dlcLevPack2Purchased", "$0.99", "dlc.craterpack", "A new level on the moon:\nOrbit Road.", 200731, android: false),
			Dlc("Unlock All Levels", "dlcLevelsUnlockedPurchased", "$1.99", "dlc.unlockalllevels", "Every level open,\nright now.", 200732),
			Dlc("Up Power-ups", "dlcNumUpPowerupsLeft", "$0.99", "dlc.uppowerups", "10 boosted power-ups.\nYou have {0} left.", 200733, quantity: 10),
			Dlc("Critter Pack", "dlcCharacters1Purchased", "$0.99", "dlc.characters1", "New passengers\nto carry.", 200734, "enabledDlcCharacters1"),
			Dlc("Pony Pack", "dlcCharactersBronyPurchased", "$0.99", "dlc.characterspony", "Ponies to carry, a rainbow\ntruck and its trail.", 200735, "enabledDlcCharactersBrony"),
			Dlc("Jack Lumber Pack", "dlcJackLumberPurchased", "$0.99", "dlc.characterslumber", "Lumberjacks to carry, a log\ntruck and the forest theme.", 200736, "enabledDlcJackLumber"),
			Dlc("Zoo Truck", "dlcZooTruckPurchased", "$0.99", "dlc.zootruck", TruckText, 200737),
		};
		string[] trucks = { "Zebra", "Leopard", "Stars", "Dragon", "Hippie", "Fire", "Holiday", "UK", "India", "France", "Germany" };
		foreach (string truck in trucks)
			items.Add(Dlc(truck + " Truck", "dlc" + truck + "TruckPurchased", "$0.99", "dlc." + truck.ToLower() + "truck", TruckText, 200730 + items.Count));
		items.Add(Dlc("Indie Supporter", "indieSupporter", "FREE!", "dlc.indiesupporter", SupporterText, steam: false));
		items.Add(Dlc("Solid Supporter", "solidSupporter", "$2.99", "dlc.solidsupporter", SupporterText, steam: false));
		items.Add(Dlc("Hardcore Supporter", "hardcoreSupporter", "$9.99", "dlc.hardcoresupporter", SupporterText, steam: false));
		for (int i = 0; i < items.Count; i++) items[i].dlcOrdering = i;
		return items;
	}

	static GameObject StoreButton(string name, string action, GameObject parent, float x, float y, string label)
	{
		GameObject go = Obj(name, parent, pos: new Vector3(x, y, 0f), scale: new Vector3(1.4f, 0.45f, 0.2f), box: Vector3.one, mesh: true, text: label);
		go.Add<Button>(b => b.action = action);
		return go;
	}

	// levelSelect: the screen anchor that the level select parents itself under.
	static DLCMenu Store(GameObject levelSelect)
	{
		// The achievement banner (over the level select, as in the game level): "unlock all levels" earns medal achievements.
		GameObject banner = Obj("achievementBanner", levelSelect, pos: new Vector3(0f, 12f, 5f));
		banner.Add<Achievement>(a => a.achievementText = Obj("achievementText", banner, text: "").GetComponent<TextMesh>());
		GameObject store = Obj("DLCMenu", levelSelect, pos: new Vector3(0f, 0f, -3.5f));
		GameObject hidden = Obj("DLCMenuItems", store);
		GameObject fade = Obj("fadePlane", hidden, pos: new Vector3(0f, 1f, 1.5f), scale: new Vector3(20f, 14f, 0.01f), mesh: true);
		GameObject left = Obj("curtainl", hidden, pos: new Vector3(-4.3f, 1f, 0f), scale: new Vector3(1.4f, 8f, 0.1f), mesh: true);
		GameObject right = Obj("curtainr", hidden, pos: new Vector3(4.3f, 1f, 0f), scale: new Vector3(1.4f, 8f, 0.1f), mesh: true);
		GameObject pedistal = Obj("pedistal", hidden, pos: new Vector3(0f, 0.4f, 0.5f), scale: new Vector3(3.5f, 0.5f, 1f), mesh: true);
		GameObject info = Obj("selectedInfo", hidden, pos: new Vector3(0f, -0.3f, 0f));
		foreach (GameObject go in new[] { left, right, pedistal, info }) go.Add<Animation>(a => a.clip = Prefabs.Art<AnimationClip>(go.name + "Anim"));
		GameObject itemList = Obj("itemList", hidden, pos: new Vector3(0f, 2f, 0f));
		Obj("hangTagConnectedRB", hidden, pos: new Vector3(3f, 1.4f, -0.2f));
		GameObject toggle = StoreButton("itemToggle", "dlcItemToggle", hidden, -2.6f, 4.2f, "On/Off");
		GameObject buy = StoreButton("buyButton", "dlcBuy", hidden, 2.6f, -1.3f, "Buy");
		StoreButton("restoreButton", "dlcRestore", hidden, -2.6f, -2.3f, "Restore");
		StoreButton("BackButton", "backtomenu", hidden, 3.8f, 4.2f, "Back");
		DLCMenu menu = store.Add<DLCMenu>(d =>
		{
			d.hiddenMenuTransform = hidden.transform;
			d.curtains = new[] { left, right };
			d.pedistal = pedistal;
			d.fadePlane = fade;
			d.selectedInfo = info;
			d.buyButton = buy;
			d.itemToggleRenderer = toggle.renderer;
			d.dlcItemList = StoreItems();
			d.itemTemplate = Prefab("DLCItemTemplate");
			d.itemCheck = Prefab("DLCItemCheck");
			d.itemCheckGold = Prefab("DLCItemCheckGold");
			d.itemListParent = itemList.transform;
			d.nameText = Obj("DLCName", info, text: "").GetComponent<TextMesh>();
			d.descText = Obj("DLCDescription", info, pos: new Vector3(0f, -0.5f, 0f), text: "").GetComponent<TextMesh>();
			d.hangTagPrefab = Prefab("DLCHangTag");
		});
		store.Add<PurchaseManager>();
		foreach (Renderer r in hidden.GetComponentsInChildren<Renderer>()) r.enabled = false;
		return menu;
	}
}

public static partial class Prefabs
{
	// One store item: its icon plane (shown when the menu opens) with the line that only the pony pack keeps.
	[Prefab("DLCItemTemplate")]
	static GameObject DLCItemTemplate()
	{
		GameObject item = Obj("item", scale: new Vector3(2.6f, 2.6f, 0.1f), mesh: true);
		item.renderer.enabled = false;
		Obj("rainbow", item).Add<LineRenderer>();
		return item;
	}

	// The mark on a bought item (gold on a consumable).
	[Prefab("DLCItemCheck"), Prefab("DLCItemCheckGold")]
	static GameObject DLCItemCheck(string name)
	{
		GameObject check = Obj(name, text: name == "DLCItemCheck" ? "Owned" : "Bought");
		check.renderer.enabled = false;
		return check;
	}

	// The price tag that hangs in the menu while it is open (DLCMenu adds its hinge).
	[Prefab("DLCHangTag")]
	static GameObject DLCHangTag()
	{
		GameObject tag = Obj("hangTag", mesh: true, scale: new Vector3(1.4f, 0.8f, 0.05f));
		tag.Add<Rigidbody>();
		Obj("itemPriceText", tag, pos: new Vector3(0f, 0f, -1f), text: "");
		Obj("glowBG", tag, pos: new Vector3(0f, 0f, 1f), scale: new Vector3(1.2f, 1.2f, 1f), mesh: true).renderer.enabled = false;
		return tag;
	}
}
