/*
 * Sets the mud texture on this object's shared material for desert, forest, underground or moon
 * levels, and leaves other types unchanged. Being shared, the change reaches every renderer using
 * that material, and the component then removes itself.
 */
using UnityEngine;

public class MudManager : MonoBehaviour {

	public Texture2D desertMud;
	public Texture2D forestMud;
	public Texture2D undergroundMud;
	public Texture2D moonMud;

	void Awake () {
		LevelObject.LevelTypes currentLevelType = GameController.levelObj.LevelType;
		Debug.Log("MudManager >>>>>>>>>>>>>>>>>>>>");
		if (currentLevelType == LevelObject.LevelTypes.desert) {
			renderer.sharedMaterial.mainTexture = desertMud;
		} else if (currentLevelType == LevelObject.LevelTypes.forest) {
			renderer.sharedMaterial.mainTexture = forestMud;
		} else if (currentLevelType == LevelObject.LevelTypes.underground) {
			renderer.sharedMaterial.mainTexture = undergroundMud;
		} else if (currentLevelType == LevelObject.LevelTypes.moon) {
			renderer.sharedMaterial.mainTexture = moonMud;
		}

		Destroy(this);
	}
}
