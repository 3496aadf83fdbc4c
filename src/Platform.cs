using UnityEngine;

// The builds the game knows. Files written at different times name the same build two ways
// (BB10/BlackBerry, All/any, IPHONE4/iPhone4, ALLIPADS/iPad, ...); such names share one value.
// This desktop build is Steam, which is also the standalone (Windows) build.
public enum Platform
{
	Steam,
	standalone = Steam,
	WINDOWSSTANDALONE = Steam,
	Steam16,
	AmazonSteam,
	GamersGate,
	DemoPack,
	MAC,
	iOS,
	iOSRetina,
	iOSLowRes,
	iPhone,
	iPhone4,
	IPHONE4 = iPhone4,
	iPhone5,
	IPHONE5 = iPhone5,
	iPhone4Inch = iPhone5,
	iPhone6,
	iPad,
	ALLIPADS = iPad,
	AppleTV,
	AppleTVSimulator,
	Android,
	ALLANDROID = Android,
	AndroidTV,
	GALAXYNEXUS,
	GALAXYS3,
	Kindle,
	amazon,
	NOOK_HD,
	NOOK_HD_PLUS,
	BB10,
	BlackBerry = BB10,
	PlayBook,
	WP8,
	Phone,
	Slate,
	All,
	any = All
}
