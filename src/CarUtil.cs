/*
 * Controls the player's car appearance, horn and on-screen area. Start caches the main camera and
 * the renderer of /Car/carPlane, then reapplies the material index saved under carMaterialNumber.
 * SetNextCarMat steps through carMats, skipping entries whose purchase flag is not set, and
 * SetCarMat applies and saves the choice. Each frame, Update turns the car renderer's bounds into
 * a padded screen rectangle and hands it to GameInput.singleton.carRect. The static singleton is
 * assigned in Awake, so it stays null until this component has awoken.
 */
using UnityEngine;

public class CarUtil : MonoBehaviour {

    public AudioClip carHornSound;
	
	private Camera cam;
	
	private Rect newCarRect;
	
	private Renderer carRenderer;
	
	// rainbow trail
	public TrailRenderer rainbowTrail;
	
	// car materials
	public Material[] carMats;
	
	public static CarUtil singleton;

    private float nextHornAllowedTime;
    /// <summary>
    /// Minimum gap in seconds between horns; since nextHornAllowedTime starts at zero, the first
    /// call plays as soon as Time.time is above zero.
    /// </summary>
    private float hornDelay = 0.3f;
	
	void Awake() {
		singleton = this;
	}
	
	// Use this for initialization
	void Start () {
		
		cam = Camera.main;
	
		GameObject visualCar = GameObject.Find("/Car/carPlane");
		
		if(visualCar != null) {
			// Stays null if the object is not found, and SetCarMat then does nothing.
			carRenderer = visualCar.renderer;
		}
		
		rainbowTrail.enabled = false;
		
		// PlayerPrefs.GetInt returns 0 when the key is absent, so a first run gets the base
		// material.
		SetCarMat(PlayerPrefs.GetInt("carMaterialNumber"));
	}
	
	// Update is called once per frame
	void Update () {

		UpdateCarRect();
	
	}
	
	public void PlayHorn() {
        // The comparison is strict, so calls within 0.3 seconds of the last played horn are
        // dropped rather than queued.
        if (Time.time > nextHornAllowedTime) {

            nextHornAllowedTime = Time.time + hornDelay;

            AudioManager.Singleton.Play(carHornSound);
        }
	}
	
	public int CurrentCarMat() {
		return PlayerPrefs.GetInt("carMaterialNumber", 0);	
	}
	
	public void SetNextCarMat() {
		
        int carMatNumber = PlayerPrefs.GetInt("carMaterialNumber", 0);

        int nextCarMat = GetNextUnlockedCarMat(carMatNumber);

		SetCarMat(nextCarMat);
		
	}
	
	/// <summary>
	/// Returns the next index after matNum that may be shown. It increments matNum, wraps to 0 at
	/// carMats.Length, and recurses past every index from 1 to 14 whose purchase flag is not 1.
	/// Index 0 and any index above 14 return 0, which ends the recursion. Example: from 0 with only
	/// flag 3 set, indices 1 and 2 recurse and 3 is returned; from 3, indices 4 onward recurse
	/// until the wrap or an index above 14 yields 0.
	/// </summary>
	int GetNextUnlockedCarMat(int matNum) {
	
		matNum++;
		
		// at end of mats, go back to main
		if(matNum >= carMats.Length) {
			matNum = 0;	
		}
		
		if(matNum == 0) {
			return 0;
			
		} else if(matNum == 1) { // zoo truck
		
			if(PlayerPrefs.GetInt("dlcZooTruckPurchased") == 1) {
				return matNum;
			} else {
				return GetNextUnlockedCarMat(matNum);
			}
			
		} else if(matNum == 2) { // zebra truck
			
			if(PlayerPrefs.GetInt("dlcZebraTruckPurchased") == 1) {
				return matNum;
			} else {
				return GetNextUnlockedCarMat(matNum);
			}
			
		} else if(matNum == 3) { // leopard truck
			
			if(PlayerPrefs.GetInt("dlcLeopardTruckPurchased") == 1) {
				return matNum;
			} else {
				return GetNextUnlockedCarMat(matNum);
			}
			
		} else if(matNum == 4) { // stars truck
			
			if(PlayerPrefs.GetInt("dlcStarsTruckPurchased") == 1) {
				return matNum;
			} else {
				return GetNextUnlockedCarMat(matNum);
			}
			
		} else if(matNum == 5) { // dragon truck
			
			if(PlayerPrefs.GetInt("dlcDragonTruckPurchased") == 1) {
				return matNum;
			} else {
				return GetNextUnlockedCarMat(matNum);
			}
			
		} else if(matNum == 6) { // hippie truck
			
			if(PlayerPrefs.GetInt("dlcHippieTruckPurchased") == 1) {
				return matNum;
			} else {
				return GetNextUnlockedCarMat(matNum);
			}
			
		} else if(matNum == 7) { // fire team truck
			
			if(PlayerPrefs.GetInt("dlcFireTruckPurchased") == 1) {
				return matNum;
			} else {
				return GetNextUnlockedCarMat(matNum);
			}
			
		} else if(matNum == 8) { // holiday truck
			
			if(PlayerPrefs.GetInt("dlcHolidayTruckPurchased") == 1) {
				return matNum;
			} else {
				return GetNextUnlockedCarMat(matNum);
			}
			
		} else if(matNum == 9) { // brony truck
			
			if(PlayerPrefs.GetInt("dlcCharactersBronyPurchased") == 1) {
				return matNum;
			} else {
				return GetNextUnlockedCarMat(matNum);
			}
			
		} else if(matNum == 10) { // jack lumber truck
			
			if(PlayerPrefs.GetInt("dlcJackLumberPurchased") == 1) {
				return matNum;
			} else {
				return GetNextUnlockedCarMat(matNum);
			}
			
		} else if(matNum == 11) { // uk truck
			
			if(PlayerPrefs.GetInt("dlcUKTruckPurchased") == 1) {
				return matNum;
			} else {
				return GetNextUnlockedCarMat(matNum);
			}
			
		} else if(matNum == 12) { // India truck
			
			if(PlayerPrefs.GetInt("dlcIndiaTruckPurchased") == 1) {
				return matNum;
			} else {
				return GetNextUnlockedCarMat(matNum);
			}
			
		} else if(matNum == 13) { // France truck
			
			if(PlayerPrefs.GetInt("dlcFranceTruckPurchased") == 1) {
				return matNum;
			} else {
				return GetNextUnlockedCarMat(matNum);
			}
			
		} else if(matNum == 14) { // Germany truck
			
			if(PlayerPrefs.GetInt("dlcGermanyTruckPurchased") == 1) {
				return matNum;
			} else {
				return GetNextUnlockedCarMat(matNum);
			}
			
		} else {
			return 0;	
		}
	}
	
	public void SetCarMat(int matNum) {
		if(carRenderer != null) {
		
			// matNum is used as an array index unchecked, so it must be below carMats.Length; the
			// index is saved only when the renderer exists.
			carRenderer.material = carMats[matNum];
			PlayerPrefs.SetInt("carMaterialNumber", matNum);
			
			// turn on rainbow trail if brony car
			if(matNum == 9 && PlayerPrefs.GetInt("dlcCharactersBronyPurchased") == 1) {
				rainbowTrail.enabled = true;
			} else {
				rainbowTrail.enabled = false;
			}
		}
	}
	
	void UpdateCarRect() {
		
		newCarRect = BoundsXYToScreenRectWithPadding(carRenderer.bounds, cam);
		
		GameInput.singleton.carRect = newCarRect;
		
	}
	
	Rect BoundsXYToScreenRectWithPadding(Bounds bounds, Camera cam) {
        var min = cam.WorldToScreenPoint(bounds.min);
        var max = cam.WorldToScreenPoint(bounds.max);
        // Screen y grows upward, so subtracting from ScreenEx.height flips to a top-left origin.
        // The max corner gives the top edge, and 50 pixels are added above and below only.
        // Example: height 480, screen min.y 100 and max.y 200 give y from 230 to 430.
        return Rect.MinMaxRect(min.x, ScreenEx.height - max.y - 50, max.x, ScreenEx.height - min.y + 50);
	}
}
