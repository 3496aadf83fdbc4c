using System.Collections;
using UnityEngine;

public class LevelSelect_Tutorial : MonoBehaviour
{
	public LevelSelect_Overlay overlay;
	public LevelSelect_TutorialStep[] tutorialSteps;
	public Transform owlbertParentT;
	public Renderer owlbertRenderer;
	public Animation owlbertAnimation;
	public Renderer arrowRenderer;
	private Transform arrowT;
	private Vector3 arrowMoveDirection = Vector3.zero, arrowStartingPosition;
	private float arrowMoveDistance = .4f;
	
	private bool tutorialInProgress = false;
	private int tutorialStepIdx = 0;
	private bool tutorialStepInProgress = false;
	private LevelSelect_TutorialStep lastPlayedStep = null;
	public bool sendBrassMonkeyNotification;
	
	private float fadeTextDuration = 0.2f;
	
	public static LevelSelect_Tutorial singleton = null;
	
	public bool TutorialInProgress
	{
		get { return tutorialInProgress; }
	}
	
	private void Awake()
	{
		singleton = this;
		arrowT = arrowRenderer.transform;
	}

	private IEnumerator Start()
	{
		if (tutorialInProgress)
		{
			Debug.LogError("Tutorial is already in progress. Someone shouldn't be calling StartTutorial!");
			yield break;
		}
		
		tutorialInProgress = true;
		
		// Let Owlbert's sleeping animation linger until we get started.
		// However, the state will end up enabling itself when we set the alpha. so let's set the alpha first.
		// Also disable any user input while the tutorial runs.
		ControllerGrid.GlobalDisable = true;
		LevelSelect.Singleton.playButtonGlowAnimation.Stop();
		GUIController.sharedInstance.LevelSelectInputEnabled = false;
		LevelList.instance.Darkness = 0.4f;
		overlay.ResetHighlightArea();
		owlbertRenderer.enabled = true;
		
		// Start with 0 alpha, and quickly ease in.
		var alpha = 0f;
		overlay.SetAlpha(alpha);
		while (true)
		{
			alpha += Time.deltaTime;
			if (alpha > LevelSelect_Overlay.defaultAlpha)
				break;
			overlay.SetAlpha(alpha);
			yield return null;
		}
		// Setting this ensures our fade leaves off exactly where it should.
		overlay.SetAlpha(LevelSelect_Overlay.defaultAlpha);
		
		StartCoroutine(DoTutorialStep());
	}
	
	private IEnumerator EndTutorial()
	{
		tutorialInProgress = false;
		// Stop disabling UI pieces that normally disable themselves.
		ControllerGrid.GlobalDisable = false;
		GUIController.sharedInstance.LevelSelectInputEnabled = true;
		LevelList.instance.Darkness = 0f;
		owlbertRenderer.enabled = false;
		
		// End with 0 alpha.
		var alpha = LevelSelect_Overlay.defaultAlpha;
		while (true)
		{
			alpha -= Time.deltaTime;
			if (alpha < 0f)
				break;
			overlay.SetAlpha(alpha);
			yield return null;
		}
		overlay.SetAlpha(0f);
		
		// Hide the overlay too.
		overlay.Hide();
		
		LevelSelect.Singleton.playButtonGlowAnimation.Play();
		
		SetPrefShown();
		
		Destroy(gameObject);
	}
	
	protected virtual void SetPrefShown()
	{
		PlayerPrefs.SetInt("levelSelectTutorialShown", 1);
	}
	
	private IEnumerator DoTutorialStep()
	{
		if (!tutorialInProgress)
			yield break;
		
		tutorialStepInProgress = true;
		
		var currentStep = tutorialStepIdx >= tutorialSteps.Length ? null : tutorialSteps[tutorialStepIdx];
		
		// Skip this step if we're not doing it.
		if (currentStep != null && currentStep.doThis == false)
		{
			tutorialStepInProgress = false;
			tutorialStepIdx++;
			StartCoroutine(DoTutorialStep());
			yield break;
		}
		
		// Skip this step if the current platform isn't among its supported platforms.
		if (currentStep != null && currentStep.platforms != null && currentStep.platforms.Length > 0)
		{
			var platformFound = false;
			for (var i=0; i<currentStep.platforms.Length; i++)
			{
				if (currentStep.platforms[i] == Platforms.platform || currentStep.platforms[i] == Platform.All)
				{
					platformFound = true;
					break;
				}
			}
			
			if (!platformFound)
			{
				tutorialStepInProgress = false;
				tutorialStepIdx += 1;
				if (currentStep.doThis)
					StartCoroutine(DoTutorialStep());
				yield break;
			}
		}
		
		if (currentStep != null && currentStep.leaderboardStep)
		{
			// We need Game Center to show this step.
			if ((Platforms.IsiOS && Options.GameCenterAvailable) || (Platforms.platform == Platform.AppleTV || Platforms.platform == Platform.AppleTVSimulator))
			{
				// Change to the In The Groove level.
				LevelSelect.Singleton.FindAndChangeToLevel("In The Groove");
			}
			else
			{
				tutorialStepInProgress = false;
				tutorialStepIdx += 1;
				if (currentStep.doThis)
					StartCoroutine(DoTutorialStep());
				yield break;
			}
		}
		
		// Hide the text mesh of the previous step and play out the inverse animation.
		if (lastPlayedStep != null)
		{
			if (arrowRenderer.enabled)
				StartCoroutine( FadeRenderer(arrowRenderer, 1f, 0f, fadeTextDuration, true, false) );
			
			for (var i=0; i<lastPlayedStep.sections.Length; i++)
				StartCoroutine( FadeRenderer(lastPlayedStep.sections[i].textMesh.renderer, 1f, 0f, fadeTextDuration, false, true) );
			
			if (lastPlayedStep.LastSection.colliderForBounds != null)
				overlay.ResetHighlightArea();
			
			// Wait for text to fade out
			yield return new WaitForSeconds(fadeTextDuration);
			
			// If next step doesn't use owlbert, reverse animation.
			if (lastPlayedStep.owlbertPopIn != null && (currentStep == null || lastPlayedStep.owlbertPopIn != currentStep.owlbertPopIn))
			{
				AnimationState lastPopState = owlbertAnimation[lastPlayedStep.owlbertPopIn.name];
				lastPopState.speed = -1f;
				lastPopState.normalizedTime = 1f;
				owlbertAnimation.Play(lastPlayedStep.owlbertPopIn.name);
				yield return new WaitForSeconds(lastPlayedStep.owlbertPopIn.length);
			}
		}
		
		// Wait until the end of the last step to destroy ourselves.
		if (currentStep == null)
		{
			tutorialStepInProgress = false;
			StartCoroutine(EndTutorial());
			yield break;
		}
		
		if (currentStep.changeToTrophyLevel)
			LevelSelect.Singleton.FindAndChangeToLevel(Platforms.platform == Platform.iOS ? "Land Of Twilight" : "See Me Rollin'");
		
		// If last step was empty because this is the first step, or because the last step didn't handle Owlbert,
		// play owlbert's popin animation and wait for it to end before reading other things.
		if (currentStep.owlbertPopIn != null && (lastPlayedStep == null || lastPlayedStep.owlbertPopIn != currentStep.owlbertPopIn))
		{
			AnimationState popState = owlbertAnimation[currentStep.owlbertPopIn.name];
			popState.speed = 1f;
			popState.normalizedTime = 0f;
			owlbertAnimation.Play(currentStep.owlbertPopIn.name);
			yield return new WaitForSeconds(currentStep.owlbertPopIn.length);
		}
		
		// Play each section.
		for (var i=0; i<currentStep.sections.Length; i++)
		{
			var section = currentStep.sections[i];
			
			if (section.hidePreviousArrow && arrowRenderer.enabled)
			{
				yield return StartCoroutine( FadeRenderer(arrowRenderer, 1f, 0f, fadeTextDuration, true, false) );
			}
			
			if (section.colliderForBounds == null)
			{
				overlay.ResetHighlightArea();
			}
			else
			{
				overlay.SetHighlightArea(section.highlightType, section.colliderForBounds.bounds, currentStep.leaderboardStep);
			}
			
			// Arrow settings
			if (section.showArrow)
			{
				if (!arrowRenderer.enabled)
				{
					arrowRenderer.enabled = true;
					StartCoroutine( FadeRenderer(arrowRenderer, 0f, 1f, fadeTextDuration, false, false) );
				}
				
				arrowStartingPosition = section.arrowT.localPosition;
				
				// setting the local position of the arrow somehow works for everything but the timers...
				if (Platforms.platform == Platform.AndroidTV)
				{
					arrowStartingPosition.x -= 3.5f;
				}
				
				arrowMoveDirection = arrowT.parent.InverseTransformDirection(section.arrowT.forward);
				arrowT.localPosition = arrowStartingPosition;
				arrowT.localEulerAngles = section.arrowT.localRotation.eulerAngles;
			}
			
			// Show section text
			yield return StartCoroutine( FadeRenderer(section.textMesh.renderer, 0f, 1f, fadeTextDuration, false, false) );
			
			// Special case: Scroll level list
			if (section.scrollLevelList)
				yield return LevelList.instance.StartCoroutine(LevelList.instance.ScrollDemonstration());
			
			// Wait the designated text delay before we move on, OR until the user stops the tutorial by clicking.
			yield return StartCoroutine( WaitForSecondsInterruptable(section.textDelay) );
		}
		
		// Mark the current step as the last one played, so we can play it's inverse animation.
		lastPlayedStep = tutorialSteps[tutorialStepIdx];
		tutorialStepIdx++;
		tutorialStepInProgress = false;
	}
	
	private IEnumerator WaitForSecondsInterruptable(float delay)
	{
		var endTime = Time.time + delay;
		while (Time.time < endTime)
		{
			// interrupt if mouse button down.
			if (Input.GetMouseButtonDown(0))
				break;
			
			yield return null;
		}
	}
	
	private IEnumerator FadeRenderer(Renderer rend, float startAlpha, float targetAlpha, float duration, bool hideOnComplete, bool destroyOnComplete)
	{
		rend.enabled = true;
		var mat = rend.material;
		var c = mat.color;
		float alpha = startAlpha;
		mat.color = c;
		float startTime = Time.time;
		while (true)
		{
			var percentage = (Time.time-startTime)/duration;
			alpha = Mathf.Lerp(alpha, targetAlpha, percentage);
			c.a = alpha;
			mat.color = c;
			
			if (percentage > 1f)
				break;
			
			yield return null;
		}
		
		if (hideOnComplete)
			rend.enabled = false;
		if (destroyOnComplete)
			Destroy(rend.gameObject);
	}
	
	private void Update()
	{
		if (!tutorialInProgress)
			return;
		
		if (arrowRenderer.enabled)
		{
			var offset = Mathf.SmoothStep(-1f, 1f, Mathf.PingPong(Time.time*2f, 1f)) * arrowMoveDistance;
			arrowT.localPosition = arrowStartingPosition + offset * arrowMoveDirection;
		}
		
		// Don't check any more input if we've either already clicked once, or we're currently doing the
		// first step.
		if (tutorialStepInProgress)
			return;
		
		if (Input.GetMouseButtonDown(0) && tutorialStepIdx != 0)
		{
			StartCoroutine( DoTutorialStep() );
			return;
		}
	}
}
