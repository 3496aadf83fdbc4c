// Stand-in for Unity's script attributes and SendMessageOptions (UnityEngine): SerializeField and RequireComponent act
// (Serializer.cs, GameObject.AddComponent); HideInInspector only marks.
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute { }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
}
