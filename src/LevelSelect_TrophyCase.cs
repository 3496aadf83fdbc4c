/*
 * Shows the level-select trophy case: five medal renderers (0–2 bronze, silver and gold, 3 Visa, 4
 * Smuggler's Run) get earned or unearned materials from a level score, and a selector highlight is
 * placed over one medal. Awake keeps a single instance, builds one placeholder transform per medal
 * and caches the selector renderer and its starting scale. Start subscribes the Visa refresh to
 * the controller's SnuggleEvent and runs it once, and OnDestroy unsubscribes. Every material comes
 * from LevelSelect.Singleton, and a second instance destroys its own game object.
 */
using UnityEngine;

public class LevelSelect_TrophyCase : MonoBehaviour
{
	public Renderer[] earnedMedalRenderers;
	[HideInInspector]
	public Transform[] earnedMedalPlaceholderTransforms;
	public Renderer[] trophyShadowRenderers;
	public Renderer tutorialMedalRenderer;
	public Renderer tutorialShadowRenderer;
	/// <summary>
	/// Found in Awake as the child named "medalSelector"; the scale below is its initial local
	/// scale and is the base that each ShowMedalSelector call starts from.
	/// </summary>
	private Renderer medalSelectorRenderer;
	private Vector3 medalSelectorRendererScale;
	public Material medalSelectorCircleMat, medalSelectorRectMat;
	
	/// <summary>
	/// First instance to wake keeps this slot.
	/// </summary>
	public static LevelSelect_TrophyCase singleton;
	
	void Awake()
	{
		if (singleton == null)
		{
			singleton = this;
		}
		else if (singleton != this)
		{
			Destroy(gameObject);
		}

		// Setup medal placeholder transforms
		earnedMedalPlaceholderTransforms = new Transform[earnedMedalRenderers.Length];
		// Each placeholder shares its medal's parent and local position as of Awake; rotation and
		// scale are not copied.
		for (int i=0; i<earnedMedalRenderers.Length; i++)
		{
			earnedMedalPlaceholderTransforms[i] = new GameObject("medalPlaceholder").transform;
			earnedMedalPlaceholderTransforms[i].parent = earnedMedalRenderers[i].transform.parent;
			earnedMedalPlaceholderTransforms[i].localPosition = earnedMedalRenderers[i].transform.localPosition;
		}

		medalSelectorRenderer = transform.FindChild("medalSelector").renderer;
		medalSelectorRendererScale = medalSelectorRenderer.transform.localScale;
	}

	void Start() {
		// The direct call makes the Visa slot match the current option before any switch event
		// fires.
		PersistentGameController.Singleton.SnuggleEvent += SnuggleSwitchHandler;
		SnuggleSwitchHandler();
	}

	void OnDestroy() {
		// The null check keeps teardown from failing if the controller is already gone.
		if (PersistentGameController.singleton != null) {
			PersistentGameController.singleton.SnuggleEvent -= SnuggleSwitchHandler;
		}
	}

	public void SnuggleSwitchHandler() {
		// The key is "_level" plus the selected level name, so level "Foo" reads "_levelFoo"; an
		// empty string is passed on when nothing is stored.
		string rawLevelScore = PlayerPrefs.GetString ("_level" + LevelSelect.Singleton.SelectedLevelName, string.Empty);
		LevelScore levelScore = new LevelScore(rawLevelScore);
		// Only slot 3 has Snuggle and original variants; 1 means earned and any other value means
		// unearned.
		int visaAchieved = levelScore.visaCardAchieved;

		// This uses material, not sharedMaterial, so Unity gives this renderer its own material
		// instance.
		if (Options.SnuggleEnabled) {
			if (visaAchieved == 1) {
				earnedMedalRenderers[3].material = LevelSelect.Singleton.visaMedalSnuggle;
			}
			else {
				earnedMedalRenderers[3].material = LevelSelect.Singleton.visaMedalUnearnedSnuggle;
			}
		}
		else {
			if (visaAchieved == 1) {
				earnedMedalRenderers[3].material = LevelSelect.Singleton.visaMedalOriginal;
			}
			else {
				earnedMedalRenderers[3].material = LevelSelect.Singleton.visaMedalUnearnedOriginal;
			}	
		}
	}
	
	public void HideAchievedMedals(LevelScore startingLevelScore, LevelScore selectedLevelScore)
	{
		// Each medal reacts only when the score crosses its threshold. Starting 1 and selected 3
		// gives silver (1 ≤ 1, 3 > 1) and gold (1 ≤ 2, 3 > 2) but not bronze, since 1 is not ≤ 0.
		if (startingLevelScore.medalsCompleted <= 0 && selectedLevelScore.medalsCompleted > 0)
		{
			earnedMedalRenderers[0].sharedMaterial = LevelSelect.Singleton.earnedMedalMaterials[0];
			
			// Were hiding as oppose to destroying because the indicators are pings to placeholder transforms.
			earnedMedalRenderers[0].enabled = false;
		}
		
		if (startingLevelScore.medalsCompleted <= 1 && selectedLevelScore.medalsCompleted > 1)
		{
			earnedMedalRenderers[1].sharedMaterial = LevelSelect.Singleton.earnedMedalMaterials[1];
			earnedMedalRenderers[1].enabled = false;
		}

		if (startingLevelScore.medalsCompleted <= 2 && selectedLevelScore.medalsCompleted > 2)
		{
			earnedMedalRenderers[2].sharedMaterial = LevelSelect.Singleton.earnedMedalMaterials[2];
			earnedMedalRenderers[2].enabled = false;
		}

		// Visa medal
		if (startingLevelScore.visaCardAchieved == 0 && selectedLevelScore.visaCardAchieved == 1)
		{
			earnedMedalRenderers[3].sharedMaterial = LevelSelect.Singleton.earnedMedalMaterials[3];
			earnedMedalRenderers[3].enabled = false;
		}

		// Smuggler's Run medal
		if (startingLevelScore.smugglersRunAchieved == 0 && selectedLevelScore.smugglersRunAchieved == 1)
		{
			earnedMedalRenderers[4].sharedMaterial = LevelSelect.Singleton.earnedMedalMaterials[4];
			earnedMedalRenderers[4].enabled = false;
		}
	}
	
	/// <summary>
	/// All medal renderers are re-enabled first, which undoes HideAchievedMedals. Then each one
	/// gets the earned or unearned material at the same index, so medalsCompleted 2 gives bronze
	/// and silver earned and gold unearned.
	/// </summary>
	public void ShowMedals(LevelScore selectedLevelScore)
	{
		foreach (Renderer earnedMedalRenderer in earnedMedalRenderers)
			earnedMedalRenderer.enabled = true;
		
		// Bronze medal
		if (selectedLevelScore.medalsCompleted > 0)
			earnedMedalRenderers[0].sharedMaterial = LevelSelect.Singleton.earnedMedalMaterials[0];
		else
			earnedMedalRenderers[0].sharedMaterial = LevelSelect.Singleton.unearnedMedalMaterials[0];
		
		// Silver medal
		if (selectedLevelScore.medalsCompleted > 1)
			earnedMedalRenderers[1].sharedMaterial = LevelSelect.Singleton.earnedMedalMaterials[1];
		else
			earnedMedalRenderers[1].sharedMaterial = LevelSelect.Singleton.unearnedMedalMaterials[1];
		
		// Gold medal
		if (selectedLevelScore.medalsCompleted > 2)
			earnedMedalRenderers[2].sharedMaterial = LevelSelect.Singleton.earnedMedalMaterials[2];
		else
			earnedMedalRenderers[2].sharedMaterial = LevelSelect.Singleton.unearnedMedalMaterials[2];
		
		// Visa medal
		if (selectedLevelScore.visaCardAchieved == 1) {
			earnedMedalRenderers[3].sharedMaterial = LevelSelect.Singleton.earnedMedalMaterials[3];
		}
		else {
			earnedMedalRenderers[3].sharedMaterial = LevelSelect.Singleton.unearnedMedalMaterials[3];
		}
		
		// Smuggler's Run medal
		if (selectedLevelScore.smugglersRunAchieved == 1)
			earnedMedalRenderers[4].sharedMaterial = LevelSelect.Singleton.earnedMedalMaterials[4];
		else
			earnedMedalRenderers[4].sharedMaterial = LevelSelect.Singleton.unearnedMedalMaterials[4];
		
		// The tutorial medal is turned off while the trophy shadows are turned on.
		tutorialMedalRenderer.enabled = false;
		
		foreach (Renderer trophyShadowRenderer in trophyShadowRenderers)
			trophyShadowRenderer.enabled = true;
	}
	
	public void ShowMedalSelector(LevelSelect_NextMedalRegion.ShownMedal shownMedal)
	{
		medalSelectorRenderer.enabled = true;
		
		// Figure out which material and transform.
		Material medalMat = null;
		Transform medalTransform = null;
		// Slots 0–2 use the circle material and slots 3–4 use the rectangle material.
		if (shownMedal == LevelSelect_NextMedalRegion.ShownMedal.Bronze)
		{
			medalMat = medalSelectorCircleMat;
			medalTransform = earnedMedalRenderers[0].transform;
		}
		else if (shownMedal == LevelSelect_NextMedalRegion.ShownMedal.Silver)
		{
			medalMat = medalSelectorCircleMat;
			medalTransform = earnedMedalRenderers[1].transform;
		}
		else if (shownMedal == LevelSelect_NextMedalRegion.ShownMedal.Gold)
		{
			medalMat = medalSelectorCircleMat;
			medalTransform = earnedMedalRenderers[2].transform;
		}
		else if (shownMedal == LevelSelect_NextMedalRegion.ShownMedal.Visa)
		{
			medalMat = medalSelectorRectMat;
			medalTransform = earnedMedalRenderers[3].transform;
		}
		else if (shownMedal == LevelSelect_NextMedalRegion.ShownMedal.SmugglersRun)
		{
			medalMat = medalSelectorRectMat;
			medalTransform = earnedMedalRenderers[4].transform;
		}
		// Assign them.
		medalSelectorRenderer.sharedMaterial = medalMat;
		// Only two axes are copied from the medal and the third keeps the selector's own value: x
		// and y on the main menu, z and y in a game level, and nothing in any other scene.
		Vector3 pos = medalSelectorRenderer.transform.position;
		
		// Make sure we're centered over the medal socket we chose.
		if (Utilities.IsMainMenu)
		{
			pos.x = medalTransform.position.x;
			pos.y = medalTransform.position.y;
		}
		else if (Utilities.IsGameLevel)
		{
			pos.z = medalTransform.position.z;
			pos.y = medalTransform.position.y;
		}
		
		medalSelectorRenderer.transform.position = pos;
		
		// Scale it to get it out the way of any nearby fade overlay pixels.
		if (AspectRatios.GetAspectRatio() == AspectRatio.SixteenByNine)
		{
			// On 16:9 the stored scale is used with x forced to 12.
			Vector3 medalSelectorScale = medalSelectorRendererScale;
			medalSelectorScale.x = 12f;
			medalSelectorRenderer.transform.localScale = medalSelectorScale;
		}
		else
		{
			Vector3 medalSelectorScale = medalSelectorRendererScale;
			Vector3 levelSelectWorldScale = LevelSelect.Singleton.transform.localScale;
			// Otherwise the stored scale is divided, per axis, by LevelSelect's local scale. For
			// example, (2,2,1) divided by (0.5,1,1) gives (4,2,1).
			medalSelectorScale.x /= levelSelectWorldScale.x;
			medalSelectorScale.y /= levelSelectWorldScale.y;
			medalSelectorScale.z /= levelSelectWorldScale.z;
			medalSelectorRenderer.transform.localScale = medalSelectorScale;
		}
	}
	
	public void HideMedalSelector()
	{
		medalSelectorRenderer.enabled = false;
	}
 
	/// <summary>
	/// Turns off the shadows, medals and selector; the tutorial medal and tutorial shadow renderers
	/// are left as they are.
	/// </summary>
	public void Hide()
	{
		foreach (Renderer trophyShadowRenderer in trophyShadowRenderers)
			trophyShadowRenderer.enabled = false;
		
		foreach (Renderer earnedMedalRenderer in earnedMedalRenderers)
			earnedMedalRenderer.enabled = false;
		
		HideMedalSelector();
	}
}
