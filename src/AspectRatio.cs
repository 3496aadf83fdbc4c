using UnityEngine;

// Screen shapes. All (the default of a settings field) matches any shape. Files name the same
// shape in different spellings; those share one value.
public enum AspectRatio
{
	All,
	FourByThree,
	ThreeByTwo,
	SixteenByTen,
	sixteen_by_ten = SixteenByTen,
	FiveByThree,
	five_by_three = FiveByThree,
	SeventeenByTen,
	seventeen_by_ten = SeventeenByTen,
	SixteenByNine,
	sixteen_by_nine = SixteenByNine
}
