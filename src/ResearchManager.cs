/*
 * A persistent singleton that sends named analytics events, some with string key-value data.
 * Instance makes the object on first use, and Awake removes any duplicate placed in a scene. The
 * analytics session starts in Start and only outside the editor. Store, level editor and recording
 * screens call the public methods to report actions.
 */
using UnityEngine;
using System.Collections.Generic;

public class ResearchManager : MonoBehaviour {
	const string FLURRY_API_KEY = "YOUR_FLURRY_API_KEY";
	const string FLURRY_API_KEY_HD = "YOUR_FLURRY_API_KEY_HD";
	const string FLURRY_API_KEY_ANDROID = "YOUR_FLURRY_API_KEY_ANDROID";
	const string CHARTBOOST_ID = "YOUR_CHARTBOOST_ID";
	const string CHARTBOOST_SIGNATURE = "YOUR_CHARTBOOST_SIGNATURE";
	const string CHARTBOOST_ID_HD = "YOUR_CHARTBOOST_ID_HD";
	const string CHARTBOOST_SIGNATURE_HD = "YOUR_CHARTBOOST_SIGNATURE_HD";
	
	
	bool flurryInit = false;
	bool chartBoostInit = false;
	Dictionary<string, string> dataDict = null;
	string eventName = "INITIAL_VAL";
	
	private static ResearchManager instance = null;
	
	/// <summary>
	/// Lazily creates a hidden object that survives scene loads. Its Awake registers it as the
	/// instance.
	/// </summary>
	public static ResearchManager Instance{
		get{
			
			//create new object if it doesnt exist
			if(instance == null){
				GameObject go = new GameObject("ResearchManager");
				instance = go.AddComponent<ResearchManager>();
				
				//this will never be destroyed now
				DontDestroyOnLoad(go);
			}
			
			//either way, return the instance
			return instance;
		}
	}
	
	void Awake(){
		// A second copy destroys itself, so only the first instance survives scene loads.
		if(instance != null && instance != this){
			Destroy(gameObject);
		} else {
			instance = this;
			DontDestroyOnLoad(gameObject);
		}
	}

	// Use this for initialization
	void Start () {
		InitializeFlurry();
	}
	
	void InitializeChartboost(){
		if(!chartBoostInit)
		if(!Application.isEditor)
		{
		}
	}
	
	void InitializeFlurry(){
		// Runs once and is skipped in the editor.
		if(!flurryInit)
		if(!Application.isEditor)
		{
			// iPads use the HD key. Android starts no session here, but the report flags and
			// flurryInit are still set.
			if(Platforms.platform == Platform.ALLIPADS){
				Debug.Log("initializing flurry HD");
				FlurryBinding.startSession(FLURRY_API_KEY_HD);
			} else if(Platforms.platform != Platform.ALLANDROID){
				Debug.Log("initializing flurry iphone");
				FlurryBinding.startSession(FLURRY_API_KEY);
			}
			
			FlurryBinding.setSessionReportsOnCloseEnabled(true);
			FlurryBinding.setSessionReportsOnPauseEnabled(true);

			flurryInit = true;
		}
	}
	
	void EndSession(){
	}
	
	void SendData(){
		EndSession();
		InitializeFlurry();
	}

	public void PlayLevel(string levelName){
		eventName = "Level: Play ";
		// dataDict is a shared field, and each call replaces it with a fresh dictionary.
		dataDict = new Dictionary<string, string>();
		dataDict.Add("Level name: ", levelName);
		LogEventWithData(eventName, dataDict);
	}
	
	public void OpenStore(){
		eventName = "Store: Open";
		LogEvent(eventName);
	}
	
	public void OpenLevelEditorTab(){
		eventName = "LevelEditor: Tab Open";
		LogEvent(eventName);
	}
	
	public void OpenCommunityLevelsTab(){
		eventName = "CommunityLevels: Tab Open";
		LogEvent(eventName);
	}
	
	/// <summary>
	/// Always sends a plain and a detailed event with name and price. It then adds category events
	/// by case-insensitive substring matches on the product id, and one id can trigger several.
	/// </summary>
	public void StoreItemBuy(DLCItem item){
		LogEvent("Store: Item Buy");
		
		dataDict = new Dictionary<string, string>();
		dataDict.Add("Item name", item.dlcName);
		dataDict.Add("Item price", item.dlcPrice);
		LogEventWithData("Store: Item Buy Detailed", dataDict);
		
		if(item.dlcConsumable){
			LogEvent("Store: Purchase Consumable Item");
		}
		
 		if(item.productIdentifier.ToLower().Contains("truck")){
			LogEvent("Store: Purchase Truck");
		}		
		
		if(item.productIdentifier.ToLower().Contains("character")){
			LogEvent("Store: Purchase Character");
		}
		
		if(item.productIdentifier.ToLower().Contains("supporter")){
			LogEvent("Store: Purchase Supporter");
		}
	}
	
	public void PurchaseFailed(){
		LogEvent("Store: Purchase Failed");
	}
	
	public void LevelCreated(){
		LogEvent("Level Editor: Level Created");
	}

	public void LevelSubmitted(){
		LogEvent ("Level Editor: Level Submitted");
	}
	
	public void EveryplayDisabled(){
		//tell me about diff devices
		dataDict = new Dictionary<string, string>();
		dataDict.Add("OS version", SystemInfo.operatingSystem);
		dataDict.Add("Device", SystemInfo.deviceModel);
		
		LogEventWithData("Everyplay: recording disabled!", dataDict);
	}
	
	public void EveryplayEnabled(){
		//tell me about diff devices
		dataDict = new Dictionary<string, string>();
		dataDict.Add("OS version", SystemInfo.operatingSystem);
		dataDict.Add("Device", SystemInfo.deviceModel);
		
		LogEventWithData("Everyplay: recording enabled!", dataDict);
	}
	
	public void ReplayReviewed(){
		LogEvent("Everyplay: replay reviewed");
	}

	void LogEvent(string evn){
		FlurryBinding.logEvent(evn);
	}
	
	void LogEventWithData(string evn, Dictionary<string, string> dict){
		FlurryBinding.logEventWithParameters(evn, dict);
	}
}
