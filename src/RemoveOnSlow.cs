/*
 * Destroys its object on slow devices and on any non-iOS platform.
 */
using UnityEngine;

public class RemoveOnSlow : MonoBehaviour
{
	void Awake () {
		if(Platforms.IsMobileSlow || !Platforms.IsiOS)
			Destroy(gameObject);
	}
}
