/*
 * Serializable data for one tutorial step: platform filter, Owlbert pop-in clip, ordered text
 * sections, and skip and level-change flags.
 */
using UnityEngine;
using System;

[Serializable]
public class LevelSelect_TutorialStep
{
	public Platform[] platforms;
	public AnimationClip owlbertPopIn;
	public LevelSelect_TutorialStepSection[] sections;
	public bool doThis = true;
	
	public bool leaderboardStep;
	public bool changeToTrophyLevel;
	
	/// <summary>
	/// Both accessors index the array directly, so an empty sections array throws.
	/// </summary>
	public LevelSelect_TutorialStepSection FirstSection { get { return sections[0]; } }
	public LevelSelect_TutorialStepSection LastSection { get { return sections[sections.Length-1]; } }
}
