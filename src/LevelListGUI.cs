/*
 * Draws the level list with immediate-mode GUI inside a clipped scroll view: a header button per
 * bucket, then a row per level with lock icon, separator and medal. Update turns drags inside the
 * window into scroll position plus inertia after release, OnGUI draws at that position, and the
 * scroll methods and coroutines move it from code. Row positions come from summing header and row
 * heights in bucket order, so everything depends on SetBuckets having set the bucket list, working
 * window and total height.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LevelListGUI : LevelList
{
	public GUISkin optionsSkin;
	
	public LevelListGUISettings[] settings;
	/// <summary>
	/// Entry matching the current platform; it stays null when nothing matches, and Android entries
	/// are always passed over.
	/// </summary>
	LevelListGUISettings mySettings;
	
	[System.Serializable]
	public class LevelListGUISettings
	{
		public Platform platform;
		public AspectRatio androidRatio;
		
		public GUIStyle levelStyle;
		public GUIStyle selectedLevelStyle;
		public GUIStyle bucketStyle;
		
		public Rect windowRect;
		public Rect smallerWindowRect;
		[HideInInspector]
		public Rect workingWindowRect;
		
		public Vector2 levelSize;
		public Vector2 bucketSize;
		
		public Vector2 bucketBackgroundOffset;
		public Vector2 levelSeparatorOffset;
		public Vector2 levelSeparatorSize;
		public Vector2 lockIconOffset;
		public Vector2 lockIconSize;
		public Vector2 medalOffset;
		public Vector2 medalSize;
		
		public float scrollDemonstrationVelocity;
	}
	
	public Texture2D bucketBackgroundTexture;
	public Texture2D levelSeparatorTexture;
	public Texture2D lockTexture;
	public Texture2D[] medalTextures;
	
	bool smallerSize;
	
	void Awake ()
	{
		useGUILayout = false;
		
		// Only these platforms register this list as the shared LevelList.instance.
		if (Platforms.IsiOS || Platforms.IsBB10 || Platforms.IsWP8)
		{
			LevelList.instance = this;
		}
		
		// Get the relevant settings
		for (int i=0; i<settings.Length; i++)
		{
			if (Platforms.platform == settings[i].platform)
			{
				if (Platforms.platform == Platform.Android)
				{
					continue;
				}
				else
				{
					mySettings = settings[i];
					Debug.Log("YAHOO");
					break;
				}
			}
		}
	}

	void Start ()
	{
		levelSelect = LevelSelect.Singleton;
	}
	
	void Update ()
	{
		if (!InputEnabled)
		{
			scrollPosition = currentScrollPosition;
			return;
		}
		
		// GUI coordinates run downward from the top, so mouse y is flipped before testing the
		// window rect.
		Vector2 mousePos = new Vector2(Input.mousePosition.x, ScreenEx.height - Input.mousePosition.y);
		
		// A drag starts only when the press lands inside the window; mouseButtonDownObtained keeps
		// following that drag even if the pointer leaves.
		if (Input.GetMouseButtonDown(0) && mySettings.workingWindowRect.Contains(mousePos))
		{
			scrollVelocity = 0;
			lastPosition = Input.mousePosition.y;
			mouseButtonDownObtained = true;
		}
		else if (Input.GetMouseButton(0) && mouseButtonDownObtained)
		{
			// deltaPosition is last frame's movement, so the list trails the pointer by a frame;
			// dragging upward raises scrollPosition.
			scrollPosition += deltaPosition;
		}
		else if (Input.GetMouseButtonUp(0) && mouseButtonDownObtained)
		{
			// The final frame's movement becomes the fling velocity.
			scrollVelocity = deltaPosition;
			timeTouchPhaseEnded = Time.time;
			mouseButtonDownObtained = false;
		}
		
		deltaPosition = Input.mousePosition.y - lastPosition;
		lastPosition = Input.mousePosition.y;
		
		// t grows from 0 at release to 1 after inertiaDuration, and lerping by a growing t makes
		// the decay speed up; e.g. half a second after release, a frame cuts the velocity by half.
		float t = (Time.time - timeTouchPhaseEnded) / inertiaDuration;
		scrollVelocity = Mathf.Lerp(scrollVelocity, 0, t);
		scrollPosition += scrollVelocity * scrollSpeedModifier * Time.deltaTime;
		
		if (t >= 1)
		{
			scrollVelocity = 0;
		}
	}
	
	void OnGUI ()
	{
		if (!draw)
		{
			return;
		}
		
		if (UnityAdsShowing)
		{
			return;
		}
		
		if (buckets == null)
		{
			return;
		}
		
		GUI.skin = optionsSkin;
		GUI.color = guiColor;
		
		// Set the clipping area
		GUI.BeginGroup(mySettings.workingWindowRect);
		
		Vector2 scrollRectSize = new Vector2(mySettings.workingWindowRect.width, mySettings.workingWindowRect.height);
		Rect scrollRect = new Rect(0, 0, scrollRectSize.x, scrollRectSize.y);
		
		// What's the total size of the scrolling area?
		Rect scrollSizeRect = new Rect(0, 0, mySettings.levelSize.x, totalScrollSize);
		
		float levelTotalY = 0;
		
		// With input on, the position returned by the scroll view is kept; with input off, the
		// frozen position is drawn and the return value is ignored.
		if (InputEnabled)
		{
			scrollPosition = GUI.BeginScrollView(scrollRect, new Vector2(0, scrollPosition), scrollSizeRect, false, false).y;
			currentScrollPosition = scrollPosition;
		}
		else
		{
			scrollPosition = currentScrollPosition;
			GUI.BeginScrollView(scrollRect, new Vector2(0, scrollPosition), scrollSizeRect, false, false);
		}
		
		int curLevel = 0;
		
		for (int bucketI=0; bucketI<buckets.Count; bucketI++)
		{
			Bucket bucket = buckets[bucketI];
			// A hidden bucket is skipped whole: neither its header nor its levels are drawn or
			// counted in curLevel.
			if (!bucket.drawInLevelList)
			{
				continue;
			}
			Rect bucketLabelRect = new Rect(0, levelTotalY, mySettings.bucketSize.x, mySettings.bucketSize.y);
			
			// The click area is the background texture button, with the label drawn over it. The
			// scroll position at the click lets ScrollToMoreLevels move relative to it.
			bool bucketClick = GUI.Button(new Rect(mySettings.bucketBackgroundOffset.x, levelTotalY + mySettings.bucketBackgroundOffset.y, mySettings.bucketSize.x, mySettings.bucketSize.y), bucketBackgroundTexture, GUIStyle.none);
			if (bucketClick && InputEnabled)
			{
				LevelSelect.Singleton.BucketClicked(bucket.name);
				scrollPositionAtBucketClickTime = scrollPosition;
			}
			
			GUI.Label(bucketLabelRect, bucket.name, mySettings.bucketStyle);
			levelTotalY += mySettings.bucketSize.y;
			
			if (bucket.levelObjects == null)
			{
				continue;
			}
			for (int levelI=0; levelI<bucket.levelObjects.Count; levelI++)
			{
				LevelObject l = bucket.levelObjects[levelI];
				string levelName = Options.SnuggleEnabled ? l.Name : l.Name.Replace("Fuzzy", "Baby");
				Rect levelLabelRect = new Rect(0, levelTotalY, mySettings.levelSize.x, mySettings.levelSize.y);
				
				// Only rows that overlap the visible span are drawn; e.g. with scroll 100 and
				// window height 300, rows with bottom above 100 and top below 400.
				if (levelLabelRect.yMax > scrollPosition && levelLabelRect.yMin < scrollPosition + scrollRectSize.y)
				{
					bool levelClick = false;
					// The selected row is checked first, so it shows even in a locked bucket, and
					// its click is not handled.
					if (curLevel == selectedRow)
					{
						GUI.Button(levelLabelRect, levelName, mySettings.selectedLevelStyle);
						DrawLastAchievedMedal(l, levelLabelRect);
					}
					else if (bucket.locked || (bucket == bucketToAnimate && levelI >= levelIdxInAnimatedBucket))
					{
						GUI.Button(levelLabelRect, "Locked", mySettings.levelStyle);
						GUI.DrawTexture(new Rect(mySettings.lockIconOffset.x, levelLabelRect.y + mySettings.lockIconOffset.y, mySettings.lockIconSize.x, mySettings.lockIconSize.y), lockTexture, ScaleMode.ScaleToFit, true);
					}
					else
					{
						levelClick = GUI.Button(levelLabelRect, levelName, mySettings.levelStyle);
						DrawLastAchievedMedal(l, levelLabelRect);
					}
					
					if (levelClick && InputEnabled)
					{
						selectedRow = curLevel;
						levelSelect.ChangeLevel(bucketI, levelI);
						
						AudioManager.Singleton.Play(clickSound);
					}
				}
				
				// Draw the separator texture
				if (levelI != bucket.levelObjects.Count - 1)
				{
					GUI.DrawTexture(new Rect(mySettings.levelSeparatorOffset.x, levelTotalY + mySettings.levelSeparatorOffset.y, mySettings.levelSeparatorSize.x, mySettings.levelSeparatorSize.y), levelSeparatorTexture, ScaleMode.StretchToFill, true);
				}
				
				levelTotalY += mySettings.levelSize.y;
				curLevel ++;
			}
		}
		
		GUI.EndScrollView();
		GUI.EndGroup();
		
		if (Platforms.IsWP8)
		{
			GUI.matrix = Matrix4x4.identity;
		}
	}

	void DrawLastAchievedMedal (LevelObject levelObj, Rect buttonRect)
	{
		// No medals are drawn in IsMyBuckets mode; an index of -1 means no medal, and any other
		// value indexes medalTextures.
		if (LevelSelect.Singleton.IsMyBuckets)
		{
			return;
		}
		
		if (levelObj.LastAchievedMedalIdx != -1)
		{
			GUI.DrawTexture(new Rect(mySettings.medalOffset.x, buttonRect.y + mySettings.medalOffset.y, mySettings.medalSize.x, mySettings.medalSize.y), medalTextures[levelObj.LastAchievedMedalIdx], ScaleMode.ScaleToFit, true);
		}
	}
	
	/// <summary>
	/// Walks the rows as SetBuckets sizes them, so levelTotalY ends at the target row's bottom
	/// edge. When the list is hidden, the row is centred and clamped; when it is shown, the list
	/// moves just enough to bring the row fully into view.
	/// </summary>
	public override void ScrollToLevel (int bucketIdx, int levelIdx, bool selectLevel, bool playAudio)
	{
		float levelTotalY = 0;
		int curLevel = 0;
		for (int bucketI=0; bucketI<buckets.Count; bucketI++)
		{
			Bucket bucket = buckets[bucketI];
			if (bucket.drawInLevelList)
			{
				levelTotalY += mySettings.bucketSize.y;
			}
			if (!bucket.drawInLevelList || bucket.levelObjects == null)
			{
				continue;
			}
			for (int levelI=0; levelI<bucket.levelObjects.Count; levelI++)
			{
				levelTotalY += mySettings.levelSize.y;
				if (bucketI == bucketIdx && levelI == levelIdx)
				{
					if (selectLevel)
					{
						selectedRow = curLevel;
					}
					if (!draw)
					{
						// e.g. header 50, rows 40, target the second level of the first bucket:
						// bottom 130, top 90, window 300 gives 90-150, which is clamped to 0.
						float y = Mathf.Max(levelTotalY - mySettings.levelSize.y - mySettings.workingWindowRect.height*.5f, 0);
						y = Mathf.Min(y, totalScrollSize - mySettings.workingWindowRect.height);
						scrollPosition = y;
						currentScrollPosition = scrollPosition;
					}
					else if (levelTotalY - mySettings.levelSize.y < scrollPosition)
					{
						float y = Mathf.Max(levelTotalY - mySettings.levelSize.y, 0);
						scrollPosition = Mathf.Min(scrollPosition, y);
						currentScrollPosition = scrollPosition;
					}
					else if (levelTotalY > scrollPosition + mySettings.workingWindowRect.height)
					{
						// Aligns the row's bottom with the window's bottom edge.
						float y = Mathf.Min(levelTotalY - mySettings.workingWindowRect.height, totalScrollSize);
						scrollPosition = Mathf.Max(scrollPosition, y);
						currentScrollPosition = scrollPosition;
					}
					return;
				}
				
				curLevel ++;
			}
		}
	}

	public override void ScrollToMoreLevels ()
	{
		// Moves one header height past the position recorded at the last bucket click.
		scrollPosition = scrollPositionAtBucketClickTime + mySettings.bucketSize.y;
		currentScrollPosition = scrollPosition;
	}

	/// <summary>
	/// Returns the screen-space vertical centre of a level row, measured downward. If the row lies
	/// below the window, it first scrolls that row into view and then measures again.
	/// </summary>
	float GetLevelScreenHeight (int bucketIdx, int levelIdx)
	{
		float levelTotalY = 0;
		bool found = false;
		for (int bucketI=0; bucketI<buckets.Count; bucketI++)
		{
			Bucket bucket = buckets[bucketI];
			if (bucket.drawInLevelList)
			{
				levelTotalY += mySettings.bucketSize.y;
			}
			if (!bucket.drawInLevelList || bucket.levelObjects == null)
			{
				continue;
			}
			for (int levelI=0; levelI<bucket.levelObjects.Count; levelI++)
			{
				levelTotalY += mySettings.levelSize.y;
				if (bucketI == bucketIdx && levelI == levelIdx)
				{
					// e.g. row bottom 530, scroll 100, window top 50 and row height 40 give
					// 530-100+50-20 = 460.
					levelTotalY = levelTotalY - scrollPosition + mySettings.workingWindowRect.y - mySettings.levelSize.y*.5f;
					found = true;
				}
				if (found)
				{
					break;
				}
			}
			if (found)
			{
				break;
			}
		}

		if (levelTotalY > mySettings.workingWindowRect.y + mySettings.workingWindowRect.height)
		{
			ScrollToLevel(bucketIdx, levelIdx, false, true);
			return GetLevelScreenHeight(bucketIdx, levelIdx);
		}
		return levelTotalY;
	}
	
	public override void SetBuckets (List<Bucket> _buckets, bool smaller)
	{
		buckets = _buckets;
		smallerSize = smaller;
		
		// totalScrollSize counts the headers and levels of shown buckets.
		mySettings.workingWindowRect = smallerSize ? mySettings.smallerWindowRect : mySettings.windowRect;
		
		// Find out how much scrollable space the buckets will require
		totalScrollSize = 0f;
		for (int i=0; i<buckets.Count; i++)
		{
			Bucket b = buckets[i];
			if (b.drawInLevelList)
			{
				totalScrollSize += mySettings.bucketSize.y;
			}
			if (b.drawInLevelList && b.levelObjects != null)
			{
				totalScrollSize += b.levelObjects.Count * mySettings.levelSize.y;
			}
		}
	}
	
	public override void SnuggleChangeLevelNames ()
	{
	}
	
	public override void ActivateInput ()
	{
	}
	
	public override void RefreshLastMedalAchieved (int selectedBucketIdx, int selectedLevelIdx)
	{
		
	}
	
	public override void ShowGUI ()
	{
		// Resets the tint to opaque white without touching darknessAmount or alphaAmount.
		guiColor = Color.white;
	}
	
	/// <summary>
	/// Turns drawing on and raises the tint's alpha linearly from 0 to 1 over half a second. It
	/// ends at opaque white, which also clears any darkness.
	/// </summary>
	public override IEnumerator FadeIn ()
	{
		Draw = true;
		float startAlpha = 0;
		float endAlpha = 1;
		
		float startTime = Time.time;
		float duration = .5f;
		
		guiColor = new Color(1,1,1,0);
		
		while (Time.time - startTime < duration)
		{
			guiColor.a = Mathf.Lerp(startAlpha, endAlpha, (Time.time - startTime) / duration);
			yield return null;
		}
		
		guiColor = Color.white;
	}

	/// <summary>
	/// Reveals the last unlocked bucket's levels one by one. The bucket is marked as animating so
	/// OnGUI shows its rows as locked. Every 0.25 s the reveal index rises, unlockFX spawns at that
	/// row through the HUD camera, and the pop sound plays. Input is turned back on at the end, or
	/// at once if no bucket was unlocked.
	/// </summary>
	public override IEnumerator AnimateUnlockNewLevels ()
	{
		Bucket lastUnlockedBucket = levelSelect.GetLastUnlockedBucket();
		if (lastUnlockedBucket == null)
		{
			InputEnabled = true;
			yield break;
		}

		int lastUnlockedBucketIndex = levelSelect.GetLastUnlockedBucketIndex();

		bucketToAnimate = lastUnlockedBucket;
		levelIdxInAnimatedBucket = 0;

		Camera hudCamera = GameObject.Find("/HUD/HUDCamera").GetComponent<Camera>();
		
		Quaternion rot = unlockFX.transform.rotation;
		
		for (int i=0; i<lastUnlockedBucket.levelObjects.Count; i++)
		{
			// Using i + 1 unlocks row i in the same step its effect spawns.
			levelIdxInAnimatedBucket = i + 1;

			float levelScreenHeight = GetLevelScreenHeight(lastUnlockedBucketIndex, i);
			// Turns the downward GUI y back into the bottom-up screen y that ScreenToWorldPoint
			// needs; the z of 1 is the distance in front of the HUD camera.
			float yPos = ScreenEx.height - levelScreenHeight;
			float xPos = mySettings.workingWindowRect.x + mySettings.levelSize.x*0.5f;
			
			Vector3 worldPos = hudCamera.ScreenToWorldPoint(new Vector3(xPos, yPos, 1));

			Instantiate(unlockFX, worldPos, rot);

			// The last argument rises by 0.2 per level: 1.0, 1.2, 1.4, and so on.
			AudioManager.Singleton.Play(popSound, false, 1, 1 + i * 0.2f);
			
			yield return new WaitForSeconds(0.25f);
		}
		
		bucketToAnimate = null;
		levelIdxInAnimatedBucket = 0;

		InputEnabled = true;
	}

	/// <summary>
	/// Scrolls down and then back up. In each phase the velocity decays with t growing over 3 s
	/// until its size drops below 0.01, with a one-second pause between the phases. Both positions
	/// are written so the motion is kept even while input is frozen.
	/// </summary>
	public override IEnumerator ScrollDemonstration ()
	{
		scrollVelocity = mySettings.scrollDemonstrationVelocity;
		
		float startTime = Time.time;
		while (scrollVelocity > 0.01f)
		{
			float t = (Time.time - startTime) / 3.0f;
			scrollVelocity = Mathf.Lerp(scrollVelocity, 0, t);
			scrollPosition += scrollVelocity * scrollSpeedModifier * Time.deltaTime;
			currentScrollPosition = scrollPosition;
			yield return null;
		}
		
		yield return new WaitForSeconds(1.0f);
		
		scrollVelocity = -1 * mySettings.scrollDemonstrationVelocity;
		startTime = Time.time;
		while (scrollVelocity < -0.01f)
		{
			float t = (Time.time - startTime) / 3.0f;
			scrollVelocity = Mathf.Lerp(scrollVelocity, 0, t);
			scrollPosition += scrollVelocity * scrollSpeedModifier * Time.deltaTime;
			currentScrollPosition = scrollPosition;
			yield return null;
		}
	}
}
