/*
 * Hinges the top board to the bottom one at runtime so it can tip. In edit mode it removes the
 * hinge and resets the board's stored pose.
 */
using UnityEngine;

public class TeeterTotter : MonoBehaviour {
	private GameObject top, bot;
	private Vector3 topPos;
	
	private void Awake() {
		this.top = this.transform.FindChild("cubeTOP").gameObject;
		this.bot = this.transform.FindChild("cubeBOT").gameObject;
		
		this.topPos = this.top.transform.localPosition;
		
		// Outside the editor no mode event arrives, so the play-mode setup runs here.
		if (!Utilities.IsLevelEditor) {
			this.HandleLevelEditorModeChanged(false);
		}
	}
	
	private void Start() {
		if (Utilities.IsLevelEditor) {
			LevelEditor.singleton.LevelEditorModeChanged += HandleLevelEditorModeChanged;
		}
	}
	
	void HandleLevelEditorModeChanged (bool editModeEntered)
	{
		if (editModeEntered) {
			this.DestroyHingeJoint();
			this.top.rigidbody.isKinematic = true;
			this.top.transform.localPosition = this.topPos;
			// Returns the board to a fixed 353° tilt about x.
			this.top.transform.localRotation = Quaternion.Euler(353f, 0f, 0f);
		} else {
			this.top.rigidbody.isKinematic = false;
			this.CreateHingeJoint();
		}
	}
	
	private void OnDestroy() {
		if (Utilities.IsLevelEditor && LevelEditor.singleton != null) {
			LevelEditor.singleton.LevelEditorModeChanged -= HandleLevelEditorModeChanged;
		}
	}
	
	private void CreateHingeJoint() {
		var hJoint = top.AddComponent<HingeJoint>();
		hJoint.connectedBody = bot.rigidbody;
		hJoint.anchor = new Vector3(0f, 0f, 0.07f); ;
		hJoint.axis = new Vector3(1, 0, 0);
	}
	
	private void DestroyHingeJoint() {
		var hJoint = top.GetComponent<HingeJoint>();
		if (hJoint != null) {
			// Destroy takes effect at the end of the frame.
			Destroy(hJoint);
		}
	}
}
