/// <summary>
/// Moves and rescales its own transform between two inspector-set poses. SwitchSizes applies a pose
/// only when the requested size differs from the current one, and returns whether anything changed.
/// </summary>
public class BoundsResizer : UnityEngine.MonoBehaviour {

	UnityEngine.Transform t;

	public UnityEngine.Vector3 smallerLocalPos;
	public UnityEngine.Vector3 smallerLocalScale;

	public UnityEngine.Vector3 normalLocalPos;
	public UnityEngine.Vector3 normalLocalScale;

	bool smallerSize;

	// Use this for initialization
	void Awake () {
		t = transform;
	}

	public bool SwitchSizes(bool smaller)
	{
		if (smaller != smallerSize) 
		{
			smallerSize = smaller;

			t.localPosition = smallerSize ? smallerLocalPos : normalLocalPos;
			t.localScale = smallerSize ? smallerLocalScale : normalLocalScale;

			return true;
		}

		return false;
	}
}
