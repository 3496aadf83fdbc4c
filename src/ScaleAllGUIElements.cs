using System.Collections;
using UnityEngine;

public class ScaleAllGUIElements : MonoBehaviour
{
	// Default resolution. Enter your GUI design resolution here.
	// If the current device has a different resolution, every GUITexture will be scaled to match it.
	public Vector2 defaultResolution;
	
	public bool waitBeforeScale;
	public float waitTime;
	public GameObject[] itemsToActivate;
	
	void Awake()
	{
		if(waitBeforeScale)
			StartCoroutine(WaitAndScale());
		else
			ScaleGUIElements();
	}
	
	private IEnumerator WaitAndScale(){
		yield return new WaitForSeconds(waitTime);
		
		EnableCertainDeactivatedObjects(true);
		ScaleGUIElements();
		EnableCertainDeactivatedObjects(false);
	}
	
	private void EnableCertainDeactivatedObjects(bool enable){
		foreach(GameObject go in itemsToActivate)
			go.SetActiveRecursively(enable);
	}
	
	private void ScaleGUIElements(){
		// Current resolution of the device
		Vector2 gui = new Vector2(ScreenEx.width, ScreenEx.height);

		if (Mathf.Approximately(gui.x, defaultResolution.x) && Mathf.Approximately(gui.y, defaultResolution.y)) {
			// No need to scale, design resolution matches the current device
			Debug.Log("Current resolution matches default resolution. No need to scale GUITextures.");
			return;
		}
		
		Debug.Log("Default res: " + defaultResolution.ToString() + " Current res: " + gui.ToString() + " - Scaling GUITextures.");
		
		// Ratios between the current and the default resolution.
		Vector2 ratios = new Vector2(gui.x / defaultResolution.x, gui.y / defaultResolution.y);
		
		GUITexture[] textureArray = FindObjectsOfType(typeof(GUITexture)) as GUITexture[]; 		
		
		foreach (GUITexture texture in textureArray) {
			Rect inset = texture.pixelInset;
			inset.width *= ratios.x;
			inset.height *= ratios.y;
			inset.x *= ratios.x;
			inset.y *= ratios.y;
			texture.pixelInset = inset;
		}
	}
}
