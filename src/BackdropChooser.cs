/*
 * Picks the backdrop material for this object's renderer from the platform, the screen aspect
 * ratio and whether the Brony character pack pref is set. On Android, BB10 and WP8 it then
 * stretches the renderer's x scale to the screen shape.
 */
using UnityEngine;

public class BackdropChooser : MonoBehaviour {
	
	public Material standaloneSnuggle;
	public Material standaloneBrony;
	public Material iPadSnuggle;
	public Material iPadBrony;
	public Material iPhoneSnuggle;
	public Material iPhoneBrony;
	
	public Material iPhone5Snuggle;
	public Material iPhone5Brony;
	
	void Start () {
		Refresh();
	}
	
	public void Refresh () {
		// Only a stored value of 1 counts as enabled; a missing pref reads as 0.
		bool dlcCharacterBronyEnabled = PlayerPrefs.GetInt("enabledDlcCharactersBrony") == 1;
		
		// The branches set a material only for the platforms they name; on any other platform the
		// renderer keeps its current material.
		if ( Platforms.platform == Platform.standalone )
		{
			// Wide standalone screens (16:10, 16:9, 17:10, 5:3) reuse the iPhone 5 materials;
			// other aspect ratios get the standalone ones.
			if (AspectRatios.GetAspectRatio() == AspectRatio.sixteen_by_ten ||
				AspectRatios.GetAspectRatio() == AspectRatio.sixteen_by_nine ||
				AspectRatios.GetAspectRatio() == AspectRatio.seventeen_by_ten ||
				AspectRatios.GetAspectRatio() == AspectRatio.five_by_three)
			{
				if (dlcCharacterBronyEnabled)
					renderer.material = iPhone5Brony;
				else
					renderer.material = iPhone5Snuggle;
			}
			else
			{
				if (dlcCharacterBronyEnabled)
					renderer.material = standaloneBrony;
				else	
					renderer.material = standaloneSnuggle;
			}
		}
		else if (Platforms.platform == Platform.iOS || Platforms.platform == Platform.amazon || Platforms.IsMobileThreeByTwo)
		{
			if (dlcCharacterBronyEnabled)
				renderer.material = iPhoneBrony;
			else
				renderer.material = iPhoneSnuggle;
		}
		else if (Platforms.platform == Platform.iOSRetina || Platforms.IsMobileSixteenByNine)
		{
			if (dlcCharacterBronyEnabled)
				renderer.material = iPhone5Brony;
			else
				renderer.material = iPhone5Snuggle;
		}
		else if (Platforms.platform == Platform.iOSLowRes || Platforms.IsMobileFourByThree)
		{
			if (dlcCharacterBronyEnabled)
				renderer.material = iPadBrony;
			else
				renderer.material = iPadSnuggle;
		}
		
		if (Platforms.IsAndroid || Platforms.IsBB10 || Platforms.IsWP8)
		{
			Vector3 localScale = transform.renderer.transform.localScale;
			// Scale x widens with the aspect ratio, from 120 for any shape not listed up to 160.5
			// for 16:9; y and z are kept.
			if (Platforms.IsMobileThreeByTwo)
				localScale.x = 135;
			else if (Platforms.IsMobileSixteenByNine)
				localScale.x = 160.5f;
			else if (Platforms.IsMobileSixteenByTen)
				localScale.x = 145;
			else if (Platforms.IsMobileFiveByThree)
				localScale.x = 160;
			else if (Platforms.IsMobileSeventeenByTen)
				localScale.x = 154;
			else
				localScale.x = 120;
			transform.renderer.transform.localScale = localScale;
		}
	}
}
