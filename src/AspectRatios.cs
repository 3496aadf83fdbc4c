using UnityEngine;

// The shape of the screen, as the nearest of the known aspect ratios.
public static class AspectRatios
{
	public const global::AspectRatio R16_9 = global::AspectRatio.SixteenByNine;
	
	// The short names some files use: AspectRatios.AspectRatio._16_9.
	public static class AspectRatio
	{
		public const global::AspectRatio _16_9 = global::AspectRatio.SixteenByNine;
		public const global::AspectRatio _16_10 = global::AspectRatio.SixteenByTen;
	}
	
	private static readonly global::AspectRatio[] ratios = {
		global::AspectRatio.FourByThree, global::AspectRatio.ThreeByTwo, global::AspectRatio.SixteenByTen,
		global::AspectRatio.FiveByThree, global::AspectRatio.SeventeenByTen, global::AspectRatio.SixteenByNine };
	private static readonly float[] values = { 4f / 3f, 3f / 2f, 16f / 10f, 5f / 3f, 17f / 10f, 16f / 9f };
	
	public static global::AspectRatio GetAspectRatio()
	{
		// Long side over short side, so a portrait screen has the shape of its landscape twin.
		float w = Mathf.Max(Screen.width, Screen.height);
		float h = Mathf.Max(1, Mathf.Min(Screen.width, Screen.height));
		float ratio = w / h;
		
		int best = 0;
		for (int i = 1; i < values.Length; i++)
		{
			if (Mathf.Abs(values[i] - ratio) < Mathf.Abs(values[best] - ratio))
				best = i;
		}
		return ratios[best];
	}
}
