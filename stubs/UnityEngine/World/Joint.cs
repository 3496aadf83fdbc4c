// Stand-in for Unity's Joint and HingeJoint (UnityEngine): data holders (no constraint is solved; the physics stand-in
// keeps a jointed body in place and turns it only about its hinge, Rigidbody.cs).
namespace UnityEngine
{
	[RequireComponent(typeof(Rigidbody))]
	public class Joint : Component
	{
		public Rigidbody connectedBody;
		public Vector3 anchor;
		public Vector3 axis = new Vector3(1f, 0f, 0f);
	}

	public class HingeJoint : Joint { }
}
