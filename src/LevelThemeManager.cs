/*
 * Picks a LevelTheme by level type and applies it. It spawns the background and clouds, sets
 * textures on the ground, crust and sky materials, and colours the camera background. A saved
 * preference swaps every level type for a Jack Lumber theme, using the underground variant for
 * underground levels. DestroyExistingThemeElements reverses the spawning and clears the material
 * textures, and it runs when this object is destroyed.
 */
using UnityEngine;

public class LevelThemeManager : MonoBehaviour {

	public static LevelThemeManager singleton;

	public LevelTheme[] levelThemes;
	GameObject background;
	GameObject clouds;
	public Transform cloudsParentT;
	public Material groundMaterial;
	public Material crustMaterial;
	public Material skyMaterial;
	public GameObject sky;

	void Awake () {
		singleton = this;
	}

	/// <summary>
	/// Applies the theme of the associated with the current level
	/// </summary>
	public void ApplyLevelTheme() {
		// A stored value of 1 selects the Jack Lumber themes; any other value, including an unset
		// key, uses the level's own type.
		if (PlayerPrefs.GetInt("enabledDlcJackLumber") == 1) {
			if (GameController.levelObj.LevelType == LevelObject.LevelTypes.underground) {
				Debug.Log("Applying level theme Jack Lumber Underground!");
				ApplyLevelTheme(LevelObject.LevelTypes.jackLumberUnderground);
			} else {
				Debug.Log("Applying theme Jack Lumber");
				ApplyLevelTheme(LevelObject.LevelTypes.jackLumber);
			}
		} else {
			ApplyLevelTheme(GameController.levelObj.LevelType);
		}
	}
	
	/// <summary>
	/// Applies the specified theme of the level
	/// </summary>
	/// <param name="levelType">Level type.</param>
	public void ApplyLevelTheme(LevelObject.LevelTypes levelType) {
		LevelTheme theme = null;
		// The loop does not stop at the first match, so with duplicate entries the last theme of
		// that type wins.
		for (int i=0; i<levelThemes.Length; i++) {
			if (levelThemes[i].levelType == levelType) {
				theme = levelThemes[i];
			}
		}
		if (theme == null) {
            Debug.LogError("No level theme could be found for level type " + levelType.ToString());
            return;
		}
		
		if (theme.backgroundPrefab != null) {
			background = Instantiate(theme.backgroundPrefab) as GameObject;
		}
		
		if (theme.cloudsPrefab != null) {
			clouds = Instantiate(theme.cloudsPrefab) as GameObject;
			Vector3 pos = clouds.transform.position;
			// The prefab's position is read before parenting and reapplied as a local position, so
			// its authored offset becomes relative to cloudsParentT.
			clouds.transform.parent = cloudsParentT;
			clouds.transform.localPosition = pos;
		}
		
		groundMaterial.mainTexture = theme.groundTexture;
		groundMaterial.mainTextureScale = theme.groundTextureScale;
		crustMaterial.mainTexture = theme.crustTexture;
		crustMaterial.mainTextureScale = theme.crustTextureScale;
		
		if (theme.skyTexture != null) {
			skyMaterial.mainTexture = theme.skyTexture;
			skyMaterial.mainTextureOffset = theme.skyTextureOffset;
			skyMaterial.mainTextureScale = theme.skyTextureScale;
			sky.renderer.material = skyMaterial;
			Camera.main.backgroundColor = theme.skyColor;

			// Tinted skies switch to a coloured unlit shader with a fixed tint; others use the
			// plain unlit shader.
			if (theme.doSkyTint) {
				skyMaterial.shader = Shader.Find("Unlit/UnlitColored");
				skyMaterial.color = new Color(1f, 0.67058825f, 0.83137256f, 1);
			} else {
				skyMaterial.shader = Shader.Find("Unlit/Unlit");
			}

		} else if (!Utilities.IsLevelEditor) {
			Destroy(sky);
		}
	}

	public void DestroyExistingThemeElements() {
		if (background != null) {
			Destroy(background);
		}

		if (clouds != null) {
			Destroy(clouds);
		}

		groundMaterial.mainTexture = null;
		crustMaterial.mainTexture = null;
		skyMaterial.mainTexture = null;
		skyMaterial.mainTextureOffset = Vector2.zero;
		skyMaterial.mainTextureScale = Vector2.one;
	}

	void OnDestroy() {
		DestroyExistingThemeElements();
	}
}
