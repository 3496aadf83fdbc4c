using UnityEngine;
using System.Collections;

public class ApplicationEx : MonoBehaviour {
	static private bool levelIsLoading = false;
	private static float delayBeforeEnableEsc = 1.0f;
	
	// Use this for initialization
	void Start () {
		DontDestroyOnLoad(this.gameObject);
	}
	
	void OnLevelWasLoaded (int level) {
		
		// Level finished loading
		levelIsLoading = false;
		Debug.Log("Loaded Level Index: " + level);
		
		StartCoroutine(enableInput());
	}
	
	IEnumerator enableInput() 
	{
		// We want to delay for 1-2 seconds because the player could hit esc before the level is fully loaded.
		yield return new WaitForSeconds(delayBeforeEnableEsc);
		
		// Level has fully loaded, Enable the input!!
		Debug.Log("Re-Enabled Esc Key.");
		InputEx.Enabled = true;
	}
	
	public static void LoadLevel(string level, float delayBeforeEnableEsc)
	{
		if(levelIsLoading)
			return;
		
		levelIsLoading = true;
		
		ApplicationEx.delayBeforeEnableEsc = delayBeforeEnableEsc;
		Debug.Log("Loading Level: " + level);
		InputEx.Enabled = false;
		Application.LoadLevel(level);
	}
	
	public static void LoadLevel(int level, float delayBeforeEnableEsc)
	{
		if(levelIsLoading)
			return;
		
		levelIsLoading = true;
		
		ApplicationEx.delayBeforeEnableEsc = delayBeforeEnableEsc;
		Debug.Log("Loading Level Index: " + level);
		InputEx.Enabled = false;
		Application.LoadLevel(level);
	}
}
