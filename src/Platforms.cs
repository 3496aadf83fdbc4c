/*
 * Maps the single static platform value onto device families, using switches and equality checks,
 * and pairs the mobile check with the current screen shape from AspectRatios. Each getter reads
 * platform on every call, so setting it takes effect at once.
 */
using UnityEngine;

// The platform this build runs on, and the device families and screen shapes derived from it.
// platform is a plain static so a test can pretend to be another device.
public static class Platforms
{
	public static Platform platform = Platform.Steam;
	
	public static bool IsiOS
	{
		get
		{
			// Aliases share values, so IPHONE4, iPhone4Inch and ALLIPADS also land in these cases;
			// AppleTV and AppleTVSimulator return false.
			switch (platform)
			{
				case Platform.iOS:
				case Platform.iOSRetina:
				case Platform.iOSLowRes:
				case Platform.iPhone:
				case Platform.iPhone4:
				case Platform.iPhone5:
				case Platform.iPhone6:
				case Platform.iPad:
					return true;
			}
			return false;
		}
	}
	
	public static bool IsAndroid
	{
		get
		{
			switch (platform)
			{
				case Platform.Android:
				case Platform.AndroidTV:
				case Platform.GALAXYNEXUS:
				case Platform.GALAXYS3:
				case Platform.Kindle:
				case Platform.amazon:
				case Platform.NOOK_HD:
				case Platform.NOOK_HD_PLUS:
					return true;
			}
			return false;
		}
	}
	
	public static bool IsBB10
	{
		// BlackBerry is an alias of BB10, so it also gives true.
		get { return platform == Platform.BB10 || platform == Platform.PlayBook; }
	}
	
	public static bool IsWP8
	{
		get { return platform == Platform.WP8 || platform == Platform.Phone || platform == Platform.Slate; }
	}
	
	public static bool IsMobile
	{
		// Steam, MAC, AppleTV and All give false here, so every IsMobile... shape property is
		// false for them whatever the screen shape.
		get { return IsiOS || IsAndroid || IsBB10 || IsWP8; }
	}
	
	// Older devices, where the video recorder slows the game down.
	public static bool IsMobileSlow
	{
		get { return platform == Platform.iPhone4 || platform == Platform.iOSLowRes; }
	}
	
	public static bool IsMobileThreeByTwo
	{
		get { return IsMobileWithRatio(AspectRatio.ThreeByTwo); }
	}
	
	public static bool IsMobileFourByThree
	{
		get { return IsMobileWithRatio(AspectRatio.FourByThree); }
	}
	
	public static bool IsMobileSixteenByNine
	{
		get { return IsMobileWithRatio(AspectRatio.SixteenByNine); }
	}
	
	public static bool IsMobileSixteenByTen
	{
		get { return IsMobileWithRatio(AspectRatio.SixteenByTen); }
	}
	
	public static bool IsMobileFiveByThree
	{
		get { return IsMobileWithRatio(AspectRatio.FiveByThree); }
	}
	
	public static bool IsMobileSeventeenByTen
	{
		get { return IsMobileWithRatio(AspectRatio.SeventeenByTen); }
	}
	
	private static bool IsMobileWithRatio(AspectRatio ratio)
	{
		// When IsMobile is false, && short-circuits and GetAspectRatio is not called.
		return IsMobile && AspectRatios.GetAspectRatio() == ratio;
	}
}
