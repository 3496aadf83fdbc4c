/*
 * Keeps one PersistentGameController alive across scene loads. The Singleton property finds an
 * existing instance or creates one on a new object, and Awake keeps the first instance through
 * loads and destroys the object of any later duplicate.
 */
using UnityEngine;

public class PersistentGameController : MonoBehaviour {

	public static PersistentGameController singleton;

	public static PersistentGameController Singleton {
		get {
			if (singleton == null) {
				singleton = FindObjectOfType(typeof(PersistentGameController)) as PersistentGameController;
				if (singleton == null){
					singleton = new GameObject("PersistentGameController").AddComponent<PersistentGameController>();
				}

				return singleton;
			}
			return singleton;
		}
	}

	public delegate void SnuggleEventHandler ();
	public event SnuggleEventHandler SnuggleEvent;

	void Awake () {
		if (singleton == null) {
			singleton = this;
			DontDestroyOnLoad(gameObject);
		} else if (singleton != this) {
			Destroy(gameObject);
			return;
		}
	}

	public void SwapSnuggle () {
	}

	public void RefreshSnuggleMode() {
	}
}
