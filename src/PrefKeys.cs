/// <summary>
/// This class contains a set of PlayerPref keys used to modify settings in the game.
/// </summary>
public class PrefKeys
{
	//Preferences
	public const string playerPoints = "playerPoints";
	/// <summary>
	/// All entries are const, so their text is compiled into each caller. Changing a value changes
	/// the PlayerPrefs key itself, and anything saved under the old text is no longer read. This
	/// entry and the next start with an underscore, unlike the others.
	/// </summary>
	public const string levelPrefPrefix = "_level";
	public const string custLevelPrefix = "_custom";
	/// <summary>
	/// The stored key is capitalised "LastEditedLevel". PlayerPrefs matches keys exactly, so tools
	/// that inspect saved data must use this text, not the constant's name.
	/// </summary>
	public const string lastEditedLevelID = "LastEditedLevel";
	public const string lastPlayedGameLevel = "LastPlayedGameLevel";
	/// <summary>
	/// Options.MusicEnabled reads this key with a default of 1 and writes 1 or 0. A missing key
	/// means music is on.
	/// </summary>
	public const string musicEnabled = "music";
	public const string snuggleEnabled = "snuggle";
	/// <summary>
	/// Options.GameCenterEnabled reads and writes this key the same way, but only consults it when
	/// Game Center is available.
	/// </summary>
	public const string gameCenterEnabled = "gameCenter";
	
	//Not Preferences per se, but a way of keeping track of things
	public const string tutorialCompleted = "tutorialCompleted";
	public const string numTimesEnteredLevelEditorScene = "numTimesEnteredLevelEditorScene";
	public const string numTimesEnteredLevelEditorMenuLS = "numTimesEnteredLevelEditorMenuLS";
	public const string customLevelID = "customLevelID";
	public const string jumpToLevelSelect = "jumpToLevelSelect";
	public const string safariWarning = "safariWarning";
	public const string numTimesUntilShowRating = "numTimesUntilShowRating";
	public const string firstLoadHappened = "firstLoadHappened";
	/// <summary>
	/// A separate key from firstLoadHappened. Each is its own PlayerPrefs entry, so setting one
	/// does not set the other.
	/// </summary>
	public const string v15firstLoadHappened = "v15firstLoadHappened";
	public const string numTimesLaunched = "numTimesLaunched";
	public const string levelSelectTutorialShown = "levelSelectTutorialShown";
	public const string levelPortalTutorialShown = "levelPortalTutorialShown";
	public const string gcAchievementDelayID = "gcAchievementDelayID";
	public const string gcAchievementDelayVal = "gcAchievementDelayVal";
	public const string previousPrefsCleared = "previousPrefsCleared";
	public const string levelLobbyUsername = "levelLobbyUsername";
	public const string levelLobbyUserID = "levelLobbyUserID";
	/// <summary>
	/// Stored as "gcUsernameSuffix", without the levelLobby part of the constant's name. Search for
	/// that text when tracing saved data.
	/// </summary>
	public const string levelLobbyGCUsernameSuffix = "gcUsernameSuffix";
	public const string playerRatingPrefix = "playerRating";
	public const string editorPlatformOverride = "editorPlatformOverride";
	public const string hasSeenRatingArea = "hasSeenRatingArea";
	public const string everyplayActive = "everyplayActive";
	
	public const string dlcZooTruckPurchased = "dlcZooTruckPurchased";
	public const string dlcLevelsUnlockedPurchased = "dlcLevelsUnlockedPurchased";
	public const string dlcLevPack1Purchased = "dlcLevPack1Purchased";
	public const string dlcLevPack2Purchased = "dlcLevPack2Purchased";
	
	public const string dlcFreezeTime = "dlcFreezeTime";
	public const string dlcNumUpPowerupsLeft = "dlcNumUpPowerupsLeft";
	
	public const string carMaterialNumber = "carMaterialNumber";
	
	public const string indieSupporter = "indieSupporter";
	public const string solidSupporter = "solidSupporter";
	public const string hardcoreSupporter = "hardcoreSupporter";
	public const string dlcZebraTruckPurchased = "dlcZebraTruckPurchased";
	public const string dlcLeopardTruckPurchased = "dlcLeopardTruckPurchased";
	public const string dlcHippieTruckPurchased = "dlcHippieTruckPurchased";
	public const string dlcDragonTruckPurchased = "dlcDragonTruckPurchased";
	public const string dlcStarsTruckPurchased = "dlcStarsTruckPurchased";
	public const string dlcFireTruckPurchased = "dlcFireTruckPurchased";
	public const string dlcHolidayTruckPurchased = "dlcHolidayTruckPurchased";
	public const string dlcCharacters1Purchased = "dlcCharacters1Purchased";
	
	public const string dlcUKTruckPurchased = "dlcUKTruckPurchased";
	public const string dlcIndiaTruckPurchased = "dlcIndiaTruckPurchased";
	public const string dlcFranceTruckPurchased = "dlcFranceTruckPurchased";
	public const string dlcGermanyTruckPurchased = "dlcGermanyTruckPurchased";
	
	public const string enabledDlcCharacters1 = "enabledDlcCharacters1";
	
	public const string dlcCharactersBronyPurchased = "dlcCharactersBronyPurchased";
	public const string enabledDlcCharactersBrony = "enabledDlcCharactersBrony";
	
	public const string dlcJackLumberPurchased = "dlcJackLumberPurchased";
	public const string enabledDlcJackLumber = "enabledDlcJackLumber";
	
	public const string hasSeenDLCMenu2 = "hasSeenDLCMenu2";
	
	public const string hasSeenEveryplay = "hasSeenEveryplay";
	
	public const string priorOwner = "priorOwner";
	
	public const string ownershipCheckOccurred = "ownershipCheckOccurred";
	public const string ownershipCheckOccurredAndroid = "ownershipCheckOccurredAndroid";
	
	public const string lastNewsSeen = "lastNewsSeen";
	
	/// <summary>
	/// A char rather than a string, so it can be passed straight to string.Split(char) or used in
	/// char comparisons.
	/// </summary>
	public const char prefDelimiter = '%';
}
