using UnityEngine;
using ManagedSteam;

// Starts Steam when the game starts (this object sits in the first scene and lives on through every
// scene) and pumps Steam's callbacks once a frame, which is when the results of Steam calls arrive.
// SteamInterface stays null when Steam could not be started.
public class Steamworks : MonoBehaviour
{
	public static Steam SteamInterface;
	
	static Steamworks instance;
	
	void Awake()
	{
		if (instance != null)
		{
			Destroy(gameObject);
			return;
		}
		instance = this;
		DontDestroyOnLoad(gameObject);
		
		try
		{
			SteamInterface = Steam.Initialize();
		}
		catch (System.Exception e)
		{
			Debug.LogWarning("Steam could not be started: " + e.Message);
			SteamInterface = null;
		}
	}
	
	void Update()
	{
		if (instance == this && SteamInterface != null)
		{
			SteamInterface.Update();
		}
	}
	
	void OnDestroy()
	{
		if (instance == this && SteamInterface != null)
		{
			SteamInterface.Shutdown();
			SteamInterface = null;
		}
	}
}
