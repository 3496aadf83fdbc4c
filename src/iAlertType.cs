using UnityEngine;

// Native iOS alerts, numbered as iPhoneUtilities numbers them.
public enum iAlertType
{
	RESTORE_PURCHASES = 2
}
