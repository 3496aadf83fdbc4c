using UnityEngine;

// Shows the native iOS alerts and acts on the player's answer. Off the device there is no native
// alert: the alert is written to the log and answered with the button the callers act on.
public class iPhoneUtilities : MonoBehaviour
{
	// Alert numbers: 0 reset game, 1 rate the game, 2 restore purchases (iAlertType).
	public enum AlertType
	{
		ResetGame = 0,
		RateGame = 1
	}
	
	private static iPhoneUtilities singleton;
	public static iPhoneUtilities Singleton
	{
		get
		{
			if (singleton == null)
			{
				GameObject go = new GameObject("iPhoneUtilities");
				DontDestroyOnLoad(go);
				singleton = go.AddComponent<iPhoneUtilities>();
			}
			return singleton;
		}
	}
	
	public void ShowAlertOfType(AlertType type)
	{
		ShowAlertOfType((int)type);
	}
	
	public void ShowAlertOfType(iAlertType type)
	{
		ShowAlertOfType((int)type);
	}
	
	public void ShowAlertOfType(int type)
	{
		switch (type)
		{
			case (int)AlertType.ResetGame:
				Debug.Log("iOS alert: Reset game? All progress will be lost. [Reset] [Cancel] -> Reset");
				AlertAnswered(type, 0);
				break;
			case (int)AlertType.RateGame:
				Debug.Log("iOS alert: Enjoying the game? Please rate it! [Rate] [Not now] -> Not now");
				AlertAnswered(type, 1);
				break;
			case (int)iAlertType.RESTORE_PURCHASES:
				Debug.Log("iOS alert: Restore purchases? [Restore] [Cancel] -> Restore");
				AlertAnswered(type, 0);
				break;
			default:
				Debug.LogWarning("iOS alert: unknown alert type " + type);
				break;
		}
	}
	
	// button: 0 = the first (confirming) button, 1 = the second.
	private void AlertAnswered(int type, int button)
	{
		if (button != 0)
			return;
		
		if (type == (int)AlertType.ResetGame)
		{
			MainMenu.singleton.ResetGame();
		}
		else if (type == (int)iAlertType.RESTORE_PURCHASES)
		{
			PurchaseManager.RestorePurchases();
		}
	}
}
