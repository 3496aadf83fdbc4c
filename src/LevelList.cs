/*
 * Abstract base for the scrolling level list: it holds the shared scroll, drag and inertia state,
 * the tint used when drawing, and the operations a concrete list must supply. Input, darkness and
 * alpha are exposed as properties whose setters keep the scroll and colour state consistent.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public abstract class LevelList : MonoBehaviour
{
	/// <summary>
	/// Seconds over which a released drag's velocity decays to zero.
	/// </summary>
	protected const float inertiaDuration = 1;
	
	protected LevelSelect levelSelect;
	/// <summary>
	/// -1 means no row is selected; otherwise a running row index over the list's levels.
	/// </summary>
	protected int selectedRow = -1;
	public float scrollSpeedModifier;
	protected float scrollPosition;
	/// <summary>
	/// Position the list is held at while input is off, so it stays put instead of drifting.
	/// </summary>
	protected float currentScrollPosition;
	protected float scrollPositionAtBucketClickTime;
	protected float deltaPosition;
	protected float lastPosition;
	protected List<Bucket> buckets;
	protected float scrollVelocity;
	protected float timeTouchPhaseEnded;
	protected Color guiColor = new Color(1,1,1,1);
	
	private bool inputEnabled;
	public bool InputEnabled
	{
		get
		{
			// When a GUIController instance is registered, its combined flag must also be true.
			if (GUIController.sharedInstance == null)
			{
				return inputEnabled;
			}
			else
			{
				return GUIController.sharedInstance.InputEnabled && inputEnabled;
			}
		}
		set
		{
			inputEnabled = value;
			if (!inputEnabled)
			{
				// Turning input off freezes the list at its current position.
				currentScrollPosition = scrollPosition;
			}
		}
	}
	
	protected bool mouseButtonDownObtained;
	public bool UnityAdsShowing = false;
	protected bool draw;
	public virtual bool Draw
	{
		get
		{
			return draw;
		}
		set
		{
			draw = value;
		}
	}
	
	protected float darknessAmount;
	public virtual float Darkness
	{
		get
		{
			return darknessAmount;
		}
		set
		{
			darknessAmount = value;
			// Darkness scales RGB down and keeps alpha, e.g. 0.25 gives grey 0.75; Alpha replaces
			// only the alpha channel, so the two combine.
			guiColor = new Color(1 - darknessAmount, 1 - darknessAmount, 1 - darknessAmount, guiColor.a);
		}
	}
	
	protected float alphaAmount;
	public virtual float Alpha
	{
		get
		{
			return alphaAmount;
		}
		set
		{
			alphaAmount = value;
			guiColor = new Color(guiColor.r, guiColor.g, guiColor.b, alphaAmount);
		}
	}
	
	protected float totalScrollSize;
	
	public AudioClip clickSound;
	public AudioClip popSound;
	public GameObject unlockFX;
	protected Bucket bucketToAnimate;
	protected int levelIdxInAnimatedBucket;
	
	public abstract void ScrollToLevel (int bucketIdx, int levelIdx, bool selectLevel, bool playAudio);
	public abstract void ScrollToMoreLevels ();
	public abstract void SetBuckets (List<Bucket> _buckets, bool smaller);
	public abstract void SnuggleChangeLevelNames ();
	public abstract void RefreshLastMedalAchieved (int selectedBucketIdx, int selectedLevelIdx);
	public abstract void ActivateInput ();
	public abstract void ShowGUI ();
	public abstract IEnumerator FadeIn ();
	public abstract IEnumerator AnimateUnlockNewLevels ();
	public abstract IEnumerator ScrollDemonstration ();
	
	public static LevelList instance;
}
