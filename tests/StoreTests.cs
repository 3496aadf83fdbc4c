// The store (DLCMenu) on the level select - open and close, browse, buy and toggle on this Steam build,
// Steam ownership, the app-store path (iOS/Android) - and the rules under them (one character set at a time,
// consumable counts, level-pack buckets, unlock all levels).
using System.Linq;
using UnityEngine;
using Xunit;

public class StoreTests : GameTest
{
	/// <summary>
	/// Shorthand for the store's singleton used by the helpers and tests.
	/// </summary>
	static DLCMenu Menu { get { return DLCMenu.singleton; } }

	// The main menu, then the level select, then the store open. On another platform the store starts there, while the
	// level select is still the desktop one that the tables build (the switch comes once it is made).
	string OpenStore(Platform? platform = null)
	{
		host = Host.Boot();
		while (Application.loadedLevelName != "MainMenu") host.RunFrames(1);
		// The platform is switched only once a level select object exists.
		if (platform.HasValue && LevelSelect.Singleton != null) Platforms.platform = platform.Value;
		Do("wait 3", "click startgame", "wait 1");
		return Do("click dlcMenu", "wait 3", "look");
	}

	// Steps through the list with the gamepad until the item is shown.
	string Select(string name)
	{
		int target = Menu.dlcItemList.FindIndex(i => i.dlcName == name);
		// Each step pushes the gamepad axis for 0.05 s toward the target, choosing the direction
		// by comparing its index with the current selection; it gives up after 30 steps and the
		// assert then fails.
		for (int i = 0; i < 30 && Menu.nameText.text != name; i++) Do("axis JoystickMenuAxisX " + (target < Menu.currentItemSelected ? -1 : 1) + " 0.05");
		Assert.Equal(name, Menu.nameText.text);
		return Do("wait 1", "look");
	}

	string Buy(string name)
	{
		Select(name);
		return Do("click dlcBuy", "wait 1.5", "look");
	}

	static int Pref(string key) { return PlayerPrefs.GetInt(key); }
	/// <summary>
	/// The look output's line that starts with "buttons:"; First throws when there is none.
	/// </summary>
	static string Buttons(string look) { return look.Split('\n').First(l => l.StartsWith("buttons:")); }

	[Fact]
	public void StoreOpensOverTheLevelSelectOnceSeenAndClosesBackToIt()
	{
		Boot();
		// The NEW! badge shows until the store has been opened once.
		Assert.Contains("text: NEW!", Do("wait 3", "click startgame", "wait 1", "look"));
		string open = Do("click dlcMenu", "wait 3", "look");
		Assert.Contains("text: Dune Pack", open);
		Assert.Contains("buttons: dlcBuy, dlcRestore, backtomenu", open);
		Assert.DoesNotContain("text: NEW!", open);
		// While open, the store records that it was seen, blocks the level list's input and turns
		// the play button's collider into a trigger, so clicking play does nothing.
		Assert.Equal(1, Pref("hasSeenDLCMenu2"));
		Assert.False(LevelList.instance.InputEnabled);
		Assert.True(LevelSelect.Singleton.playlevelButtonColliderGO.collider.isTrigger);
		Do("click play", "wait 2");
		Assert.Equal("MainMenu", Application.loadedLevelName);
		// Closing reverses each of these, so play now loads GameLevel.
		string closed = Do("click backtomenu", "wait 1", "look");
		Assert.False(Menu.menuOpen);
		Assert.DoesNotContain("Dune Pack", closed);
		Assert.Contains("text: Learner's Permit", closed);
		Assert.True(LevelList.instance.InputEnabled && GUIController.sharedInstance.InputEnabled);
		Assert.False(LevelSelect.Singleton.playlevelButtonColliderGO.collider.isTrigger);
		Do("click play", "wait 3");
		Assert.Equal("GameLevel", Application.loadedLevelName);
	}

	[Fact]
	public void DraggingOrTheGamepadMovesBetweenItemsAndTheInfoFollows()
	{
		OpenStore();
		// One gamepad step right shows the next item's description.
		Assert.Contains("text: A new level on the moon: / Orbit Road.", Do("axis JoystickMenuAxisX 1 0.05", "wait 1", "look"));
		// Dragging 300 px left moves several items at once.
		Assert.Contains("text: Unlock All Levels", Do("drag 512,300 -300 0", "wait 2", "look"));
		string item = Select("Up Power-ups");
		Assert.Contains("text: 10 boosted power-ups. / You have 0 left.", item);
		Assert.Contains("text: FREE!", item);
		Assert.Contains("dlcBuy", Buttons(item));
		// Three steps left return to the first item, Dune Pack.
		Assert.Contains("text: Dune Pack", Do("axis JoystickMenuAxisX -1 0.05", "axis JoystickMenuAxisX -1 0.05", "axis JoystickMenuAxisX -1 0.05", "wait 1", "look"));
	}

	[Fact]
	public void OnSteamEveryItemIsFreeAndBuyingGrantsItOnce()
	{
		OpenStore();
		// On this build every item is priced FREE! and no item uses a Supporter pref.
		Assert.All(Menu.dlcItemList, i => Assert.Equal("FREE!", i.dlcPrice));
		Assert.DoesNotContain(Menu.dlcItemList, i => i.dlcPlayerPref.Contains("Supporter"));
		string bought = Buy("Zoo Truck");
		Assert.Equal(1, Pref("dlcZooTruckPurchased"));
		// Buying Zoo Truck also selects truck material 1.
		Assert.Equal(1, Pref("carMaterialNumber"));
		Assert.Contains("text: Owned", bought);
		Assert.DoesNotContain("dlcBuy", Buttons(bought));
		// With the material reset, a second buy click must not apply the item again.
		PlayerPrefs.SetInt("carMaterialNumber", 0);
		Do("click dlcBuy", "wait 1");
		Assert.Equal(0, Pref("carMaterialNumber"));
	}

	[Fact]
	public void TogglingAnOwnedCharacterSetTurnsItsCharactersTruckAndThemeOnAndOff()
	{
		OpenStore();
		Buy("Jack Lumber Pack");
		Assert.Equal(1, Pref("enabledDlcJackLumber"));
		// Jack Lumber selects material 10, and an owned character set gets a toggle button.
		Assert.Equal(10, Pref("carMaterialNumber"));
		Assert.Contains("dlcItemToggle", Buttons(Do("look")));
		Do("click dlcItemToggle", "wait 1");
		Assert.Equal(0, Pref("enabledDlcJackLumber"));
		PlayerPrefs.SetInt("carMaterialNumber", 0);
		// Toggling back on selects material 10 again.
		Do("click dlcItemToggle", "wait 1");
		Assert.Equal(1, Pref("enabledDlcJackLumber"));
		Assert.Equal(10, Pref("carMaterialNumber"));
		// The gamepad select key acts as the toggle here.
		Do("key JoystickMenuSelect", "wait 1");
		Assert.Equal(0, Pref("enabledDlcJackLumber"));
	}

	[Fact]
	public void SteamOwnershipComesFromThePrefsOfFreeItemsAndAPaidItemGoesToTheOverlay()
	{
		// Set before boot, this pref alone makes Critter Pack show as owned.
		PlayerPrefs.SetInt("dlcCharacters1Purchased", 1);
		OpenStore();
		Assert.Contains("text: Owned", Select("Critter Pack"));
		// An item sold on Steam (not free) is granted only once Steam owns it: the stand-in owns nothing.
		Select("Crater Pack");
		DLCItem pack = Menu.dlcItemList[Menu.currentItemSelected];
		// The price is changed at runtime so the item counts as paid; buying then opens the item's
		// store page in the overlay and grants nothing.
		pack.dlcPrice = "$0.99";
		string shown = Do("click dlcBuy", "wait 2", "look");
		Assert.Contains("store page of app 200731", shown);
		Assert.False(pack.dlcPurchased);
		Assert.Equal(0, Pref("dlcLevPack2Purchased"));
	}

	[Theory]
	[InlineData(Platform.iOS)]
	[InlineData(Platform.Android)]
	public void OtherStoresAnswerUnpaidSoNothingIsGrantedAndTheFailureIsLogged(Platform platform)
	{
		// On these platforms prices come from the platform store instead of FREE!.
		Assert.Contains("text: $1.99", OpenStore(platform));
		string shown = Buy("Zoo Truck");
		// The purchase answer is unpaid: Zoo Truck keeps its price, is not owned, and the failure
		// is logged as an analytics event.
		Assert.Contains("text: $0.99", shown);
		Assert.DoesNotContain("text: Owned", shown);
		Assert.Equal(0, Pref("dlcZooTruckPurchased"));
		Assert.Contains("logEvent Store: Purchase Failed", FlurryBinding.calls);
		// Restore grants nothing either.
		Do("click dlcRestore", "wait 1");
		Assert.DoesNotContain(Menu.dlcItemList, i => i.dlcPurchased);
	}

	[Fact]
	public void APaidAppStorePurchaseIsGrantedAndRestored()
	{
		OpenStore(Platform.iOS);
		// Makes the app store answer purchases as paid.
		AppStore.paid = true;
		Assert.Contains("text: Owned", Buy("Critter Pack"));
		Assert.Equal(1, Pref("dlcCharacters1Purchased"));
		// Clearing the pref and restoring grants the pack again from the store's record.
		PlayerPrefs.SetInt("dlcCharacters1Purchased", 0);
		Do("click dlcRestore", "wait 1");
		Assert.Equal(1, Pref("dlcCharacters1Purchased"));
	}

	[Fact]
	public void OnlyOneCharacterSetIsEnabledAtATime()
	{
		OpenStore();
		string[] sets = { "enabledDlcCharacters1", "enabledDlcCharactersBrony", "enabledDlcJackLumber" };
		Buy("Critter Pack");
		Buy("Pony Pack");
		// Buying Pony Pack after Critter Pack leaves only Pony enabled and selects material 9.
		Assert.Equal(new[] { 0, 1, 0 }, sets.Select(Pref));
		Assert.Equal(9, Pref("carMaterialNumber"));
		Buy("Jack Lumber Pack");
		Assert.Equal(new[] { 0, 0, 1 }, sets.Select(Pref));
		// Two steps left from Jack Lumber reach Critter Pack; toggling it on turns the other two
		// sets off.
		Do("axis JoystickMenuAxisX -1 0.05", "axis JoystickMenuAxisX -1 0.05", "click dlcItemToggle", "wait 1");
		Assert.Equal(new[] { 1, 0, 0 }, sets.Select(Pref));
	}

	[Fact]
	public void EachConsumablePurchaseAddsItsCharges()
	{
		OpenStore();
		Buy("Up Power-ups");
		string again = Do("click dlcBuy", "wait 1.5", "look");
		// Each purchase adds 10 charges, so two buys give 20; a consumable shows Bought and keeps
		// its buy button.
		Assert.Equal(20, Pref("dlcNumUpPowerupsLeft"));
		Assert.Contains("You have 20 left.", again);
		Assert.Contains("text: Bought", again);
		Assert.Contains("dlcBuy", Buttons(again));
	}

	[Fact]
	public void LevelPacksAddTheirLevelsToTheDlcBucket()
	{
		OpenStore();
		Bucket dlc = LevelSelect.gameBuckets.Find(b => b.name == "DLC levels");
		// The DLC bucket stays out of the level list until a pack is bought; Dune adds two levels,
		// and Crater one more, making 3.
		Assert.False(dlc.drawInLevelList);
		Buy("Dune Pack");
		dlc = LevelSelect.gameBuckets.Find(b => b.name == "DLC levels");
		Assert.True(dlc.drawInLevelList);
		Assert.Equal(new[] { "Sandbar Shuffle", "Dust Devil Drive" }, dlc.levelObjects.Select(l => l.Name));
		Buy("Crater Pack");
		Assert.Equal(3, LevelSelect.gameBuckets.Find(b => b.name == "DLC levels").levelObjects.Count);
	}

	[Fact]
	public void UnlockAllLevelsAddsThePointsAndUnlocksEveryBucket()
	{
		OpenStore();
		// Unlock All Levels sets the player's points to 99 and leaves no locked bucket.
		Assert.NotNull(LevelSelect.Singleton.GetNextLockedBucket());
		Buy("Unlock All Levels");
		Assert.Equal(99, Pref("playerPoints"));
		Assert.Null(LevelSelect.Singleton.GetNextLockedBucket());
	}
}
