/*
 * Applies per-platform adjustments to this object. An optional restriction removes the object on
 * platforms that are not listed. After that, the first matching material, local position and
 * TextMesh text entries are applied, and the renderer can be switched on. Start applies these
 * changes whenever Options.SnuggleEnabled is true, and callers can reapply them later with the
 * doPress flag. Platform.any in any list matches every platform.
 */
using UnityEngine;
using com.ootii.Messages;

public class SnuggleChanges : MonoBehaviour {
	
	[System.Serializable]
	public class SnuggleMaterial {
		public Platform platform;
		public Material mat;
	}
	
	[System.Serializable]
	public class LocalPositionSnuggle {
		public Platform platform;
		public Vector3 localPosition;
	}
	
	[System.Serializable]
	public class TextMeshTextPerPlatformSnuggle {
		public Platform platform;
		public string text;
	}
	
	public Platform[] restrictPlatform;
	
	public bool rendererSwitchOn;
	public bool dontFlipRenderer = false;
	public bool showForPress = false;
	
	public SnuggleMaterial[] snuggleMaterial;
	public LocalPositionSnuggle[] localPositionSnuggle;
	public TextMeshTextPerPlatformSnuggle[] textMeshTextPerPlatformSnuggle;
	
	private void Start() {
		ApplySnuggleChanges(Options.SnuggleEnabled);
	}
	
	public void ApplySnuggleChanges(bool snuggleEnabled) {
		ApplySnuggleChanges(snuggleEnabled, false);
	}
	
	public void ApplySnuggleChanges(bool snuggleEnabled, bool doPress) {
		// The press display is enabled before the snuggleEnabled check, so it happens even when
		// the changes are off.
		if(doPress && showForPress) {
			renderer.enabled = true;
		}
		if(!snuggleEnabled)
			return;
		
		Platform platform = Platforms.platform;
		
		//Check restrict platform
		if(restrictPlatform != null && restrictPlatform.Length > 0) {
			bool platformAllowed = false;
			for(int i = 0; i < restrictPlatform.Length; i++) {
				if(platform == restrictPlatform[i] || restrictPlatform[i] == Platform.any) {
					platformAllowed = true;
					break;
				}
			}
			if(!platformAllowed) {
				//remove this gameObject
				if(Application.isEditor)
					GameObject.DestroyImmediate(gameObject);
				else
					GameObject.Destroy(gameObject);
				return;
			}
		}
		
		//Do Material changes
		if(snuggleMaterial != null) {
			// Entries are checked in array order and the first match wins, so an "any" entry
			// placed early hides more specific entries after it. Assigning sharedMaterial replaces
			// the renderer's material reference itself, with no per-object copy.
			for(int i = 0; i < snuggleMaterial.Length; i++) {
				SnuggleMaterial material = snuggleMaterial[i];
				if(platform == material.platform || material.platform == Platform.any) {
					renderer.sharedMaterial = material.mat;
					break;
				}
			}
		}
		
		//Do LocalPosition changes
		if(localPositionSnuggle != null) {
			for(int i = 0; i < localPositionSnuggle.Length; i++) {
				LocalPositionSnuggle lps = localPositionSnuggle[i];
				if(platform == lps.platform || lps.platform == Platform.any) {
					transform.localPosition = lps.localPosition;
					break;
				}
			}
		}
		
		//Do TextMesh text changes
		if(textMeshTextPerPlatformSnuggle != null) {
			for(int i = 0; i < textMeshTextPerPlatformSnuggle.Length; i++) {
				TextMeshTextPerPlatformSnuggle tmtps = textMeshTextPerPlatformSnuggle[i];
				if(platform == tmtps.platform || tmtps.platform == Platform.any) {
					// Needs a TextMesh on the same object.
					GetComponent<TextMesh>().text = tmtps.text;
					break;
				}
			}
		}
		
		// Reached only when changes are enabled and the object was not removed.
		if(rendererSwitchOn)
			renderer.enabled = true;
	}
}
