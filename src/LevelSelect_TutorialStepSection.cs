/*
 * Serializable settings for one tutorial text section: its text, delay, arrow, highlight bounds
 * and scroll flag.
 */
using UnityEngine;
using System;

[Serializable]
public class LevelSelect_TutorialStepSection
{
	public TextMesh textMesh;
	public float textDelay;
	public bool showArrow, hidePreviousArrow;
	public Transform arrowT;
	public HighlightType highlightType;
	public BoxCollider colliderForBounds;
	public bool scrollLevelList;
}
