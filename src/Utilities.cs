using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public static class Utilities
{
	public static bool IsGameLevel
	{
		get { return Application.loadedLevelName == "GameLevel"; }
	}
	
	public static bool IsLevelEditor
	{
		get { return Application.loadedLevelName == "LevelEditorScene"; }
	}
	
	public static bool IsMainMenu
	{
		get { return Application.loadedLevelName == "MainMenu"; }
	}
	
	// An interstitial may be shown again once adShowInterval seconds have passed since the last one.
	public static bool CanShowAd
	{
		get { return Time.realtimeSinceStartup - LevelSelect.Singleton.lastAdShowTime >= LevelSelect.Singleton.adShowInterval; }
	}
	
	// Waits in real time, so it also ends while the game is paused (Time.timeScale == 0).
	public static IEnumerator WaitForRealtime(float seconds)
	{
		float end = Time.realtimeSinceStartup + seconds;
		while (Time.realtimeSinceStartup < end)
			yield return null;
	}
	
	// Waits in real time too, but a long frame counts as at most 1/30 s, so an animation paced
	// with it is not skipped by a hitch (a scene load, a slow frame).
	public static IEnumerator WaitForFakeRealtime(float seconds)
	{
		float waited = 0f;
		float last = Time.realtimeSinceStartup;
		while (waited < seconds)
		{
			yield return null;
			float now = Time.realtimeSinceStartup;
			waited += Mathf.Min(now - last, 1f / 30f);
			last = now;
		}
	}
	
	// Opens the address in the browser. On a computer the browser may open behind the game, so a
	// dialog also shows the address to copy.
	public static void OpenURLWithModalDialogOnStandalone(string url)
	{
		Application.OpenURL(url);
		if (!Platforms.IsMobile)
		{
			GUIDialogs.Singleton.EnableURLDialog(url, "The page has been opened in your web browser. If it did not open, copy this address into your browser:");
		}
	}
	
	public static float Vector3SqrDistance(Vector3 a, Vector3 b)
	{
		return (a - b).sqrMagnitude;
	}
	
	public static void SetMaterialColor(Material m, float v)
	{
		m.color = new Color(v, v, v, m.color.a);
	}
	
	public static void SetMaterialAlpha(Material m, float a)
	{
		Color c = m.color;
		c.a = a;
		m.color = c;
	}
	
	public static Bounds GetBoundsContainingRenderers(Renderer[] renderers)
	{
		if (renderers == null || renderers.Length == 0)
			return new Bounds();
		Bounds b = renderers[0].bounds;
		for (int i = 1; i < renderers.Length; i++)
			b.Encapsulate(renderers[i].bounds);
		return b;
	}
	
	// The screen rectangle, in GUI coordinates (y from the top), that covers the bounds' corners
	// (the levels run along z and up y, seen across x; the menus face the camera along z).
	public static Rect BoundsYZToScreenRect(Bounds b, Camera cam)
	{
		float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
		for (int i = 0; i < 8; i++)
		{
			Vector3 corner = b.center + new Vector3((i & 4) == 0 ? -b.extents.x : b.extents.x, (i & 1) == 0 ? -b.extents.y : b.extents.y, (i & 2) == 0 ? -b.extents.z : b.extents.z);
			Vector3 p = cam.WorldToScreenPoint(corner);
			minX = Mathf.Min(minX, p.x);
			maxX = Mathf.Max(maxX, p.x);
			minY = Mathf.Min(minY, p.y);
			maxY = Mathf.Max(maxY, p.y);
		}
		return new Rect(minX, ScreenEx.height - maxY, maxX - minX, maxY - minY);
	}
	
	// Walks up from t to the ancestor that sits directly under root; null if t is not below root.
	public static Transform FindParentThatIsChildOfOtherTransform(Transform t, Transform root)
	{
		while (t != null && t.parent != root)
			t = t.parent;
		return t;
	}
	
	// Every descendant of parent whose tag contains tagPart.
	public static List<GameObject> GetChildrenWithTagContains(Transform parent, string tagPart)
	{
		List<GameObject> found = new List<GameObject>();
		foreach (Transform child in parent)
		{
			if (child.gameObject.tag.Contains(tagPart))
				found.Add(child.gameObject);
			found.AddRange(GetChildrenWithTagContains(child, tagPart));
		}
		return found;
	}
	
	// Every descendant of parent whose tag is tag.
	public static List<GameObject> GetChildrenWithTag(Transform parent, string tag)
	{
		List<GameObject> found = new List<GameObject>();
		foreach (Transform child in parent)
		{
			if (child.gameObject.tag == tag)
				found.Add(child.gameObject);
			found.AddRange(GetChildrenWithTag(child, tag));
		}
		return found;
	}
}
