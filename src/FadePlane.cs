/*
 * Keeps one black full-screen GUITexture alive across scene loads and eases its alpha each frame
 * toward a target, so callers fade by setting TargetAlpha and Update does the rest. Awake keeps
 * the first instance and destroys later copies, and every scene load re-sizes the plane and resets
 * it to fully transparent.
 */
using UnityEngine;

[RequireComponent(typeof(GUITexture))]
public class FadePlane : MonoBehaviour
{
	public const float defaultAlphaLerpTime = .2f;
	
	GUITexture gui;
	float alpha;
	float targetAlpha;
	float alphaLerpTime;
	
	public float Alpha
	{
		get
		{
			return alpha;
		}
		set
		{
			// Both setters halve their input, so setting 1 gives an alpha of 0.5, and the getters
			// return the halved value rather than what was set.
			alpha = value * .5f;
			gui.color = new Color(0,0,0,alpha);
		}
	}
	
	public float TargetAlpha
	{
		get
		{
			return targetAlpha;
		}
		set
		{
			targetAlpha = value * .5f;
		}
	}
	
	public float AlphaLerpTime
	{
		get
		{
			return alphaLerpTime;
		}
		set
		{
			alphaLerpTime = value;
		}
	}
	
	static FadePlane singleton;
	public static FadePlane Singleton
	{
		get
		{
			if (singleton == null)
			{
				singleton = FindObjectOfType(typeof(FadePlane)) as FadePlane;
			}
			
			return singleton;
		}
	}
	
	void Awake ()
	{
		if (singleton == null)
		{
			singleton = this;
			DontDestroyOnLoad(gameObject);
		}
		else if (singleton != this)
		{
			Destroy(gameObject);
			return;
		}
		
		gui = guiTexture;
		
		Resize();
		Alpha = 0;
		TargetAlpha = 0;
		alphaLerpTime = defaultAlphaLerpTime;
	}
	
	void OnLevelWasLoaded (int levelNum)
	{
		// Added this just in case the FadePlane object was destroyed
		if (gui == null)
		{
			gui = guiTexture;
		}
		
		Resize();
		Alpha = 0;
		TargetAlpha = 0;
		alphaLerpTime = defaultAlphaLerpTime;
	}
	
	void Resize ()
	{
		Rect r = new Rect();
		// Overshoots each edge by two pixels and centres the inset on the texture's position; e.g.
		// an 800x480 screen gives x -402, y -242, size 804x484.
		r.width = ScreenEx.width+4;
		r.height = ScreenEx.height+4;
		r.x = -ScreenEx.width/2-2;
		r.y = -ScreenEx.height/2-2;
		gui.pixelInset = r;
	}
	
	void Update ()
	{
		// A fixed factor of 0.2 closes that share of the remaining gap every frame, so the fade
		// speed follows frame rate and the target is only approached.
		alpha = Mathf.Lerp(alpha, targetAlpha, alphaLerpTime);
		gui.color = new Color(0,0,0,alpha);
	}
	
	void OnDestroy ()
	{
		if (singleton == this)
		{
			singleton = null;
		}
	}
}
