/*
 * Static settings cached in memory over PlayerPrefs. Each property reads its key once, on first
 * access, and flags it as loaded; later reads return the cached value. A setter updates the cache
 * and writes 1 or 0 back. Keys that are missing default to enabled.
 */
using com.ootii.Messages;

public class Options
{
	public static bool MusicEnabled {
		get {
			if (!musicEnabledSet) {
				// Any stored value other than 1 reads as false.
				musicEnabled = UnityEngine.PlayerPrefs.GetInt(PrefKeys.musicEnabled, 1) == 1;
				musicEnabledSet = true;
			}
			
			return musicEnabled;
		}
		
		set {
			musicEnabled = value;
			musicEnabledSet = true;
			UnityEngine.PlayerPrefs.SetInt(PrefKeys.musicEnabled, musicEnabled ? 1 : 0);
		}
	}
	
	/// <summary>
	/// Returns true on every platform, whatever the platform check finds.
	/// </summary>
	public static bool SnuggleEnabled {
		get {
			if(Platforms.IsiOS)
				return true;
			return true;
		}
	}
	
	public static bool GameCenterEnabled {
		get {
			// When Game Center is unavailable this returns false, whatever the stored choice.
			if(!GameCenterAvailable) { // see if users OS suppoerts
				return false;
			}
			if (!gameCenterEnabledSet) {
				gameCenterEnabled = UnityEngine.PlayerPrefs.GetInt(PrefKeys.gameCenterEnabled, 1) == 1;
				gameCenterEnabledSet = true;
			}
			return gameCenterEnabled;
		}
		
		set {
			gameCenterEnabled = value;
			gameCenterEnabledSet = true;
			UnityEngine.PlayerPrefs.SetInt(PrefKeys.gameCenterEnabled, gameCenterEnabled ? 1 : 0);
		}
	}

	public static bool GameCenterAvailable {
		get {
			if(!gameCenterAvailableSet)
			{
				gameCenterAvailable = GameCenterBinding.isGameCenterAvailable();
				gameCenterAvailableSet = true;
			}
			return gameCenterAvailable;
		}
		
		// Setting this overrides the binding query, so isGameCenterAvailable is then never called.
		set {
			gameCenterAvailable = value;
			gameCenterAvailableSet = true;
		}
	}

	#region private fields

	private static bool musicEnabledSet = false;
	private static bool musicEnabled = true;
	private static bool gameCenterEnabledSet = false;
	private static bool gameCenterEnabled = true;
	private static bool gameCenterAvailableSet = false;
	private static bool gameCenterAvailable = true;
	
	#endregion
	
}
