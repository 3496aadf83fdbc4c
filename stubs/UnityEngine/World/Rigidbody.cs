// Stand-in for Unity's Rigidbody and ForceMode (UnityEngine): no simulation; forces change the velocities (force*dt/mass
// and the other ForceModes, torque likewise without an inertia tensor), and each physics step (Physics.cs) moves a
// non-kinematic body by its velocity, with Unity's drag; no gravity pull, no collision response. A jointed body stays in
// place and only turns about its hinge (the joint's axis through its anchor), and not further down into the ground.
using System;

namespace UnityEngine
{
	public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

	public class Rigidbody : Component
	{
		public Vector3 velocity, angularVelocity, centerOfMass;
		public float drag, angularDrag = 0.05f, mass = 1f, maxAngularVelocity = 7f;
		public bool isKinematic;

		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
		public Vector3 worldCenterOfMass { get { return transform.position + transform.TransformDirection(centerOfMass); } }

		public void WakeUp() { }
		public void MovePosition(Vector3 position) { transform.position = position; }

		Vector3 Change(Vector3 f, ForceMode mode)
		{
			switch (mode)
			{
				case ForceMode.Force: return f * (Time.fixedDeltaTime / mass);
				case ForceMode.Acceleration: return f * Time.fixedDeltaTime;
				case ForceMode.Impulse: return f * (1f / mass);
				default: return f;
			}
		}

		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) { if (!isKinematic) velocity += Change(force, mode); }
		public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) { if (!isKinematic) angularVelocity += Change(torque, mode); }
		public void AddTorque(float x, float y, float z, ForceMode mode = ForceMode.Force) { AddTorque(new Vector3(x, y, z), mode); }

		public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
		{
			AddForce(force, mode);
			AddTorque(Vector3.Cross(position - worldCenterOfMass, force), mode);
		}

		// Pushes away from the explosion (its centre lowered by upwardsModifier for the direction), falling off linearly to
		// nothing at the radius.
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
		{
			Vector3 c = worldCenterOfMass;
			float dist = (c - explosionPosition).magnitude;
			if (explosionRadius > 0f && dist > explosionRadius) return;
			Vector3 dir = c - (explosionPosition - new Vector3(0f, upwardsModifier, 0f));
			float m = dir.magnitude;
			if (m < 1e-6f) return;
			float scale = explosionRadius > 0f ? 1f - dist / explosionRadius : 1f;
			AddForce(dir * (explosionForce * scale / m), mode);
		}

		internal void Step(float dt, Joint joint)
		{
			velocity = velocity * Math.Clamp(1f - dt * drag, 0f, 1f);
			angularVelocity = angularVelocity * Math.Clamp(1f - dt * angularDrag, 0f, 1f);
			float w = angularVelocity.magnitude;
			if (w > maxAngularVelocity) { angularVelocity = angularVelocity * (maxAngularVelocity / w); w = maxAngularVelocity; }
			if (joint != null)
			{
				velocity = Vector3.zero;
				if (w > 0f) Turn(joint, dt);
				return;
			}
			transform.position = transform.position + velocity * dt;
			if (w > 0f) transform.rotation = Quaternion.Euler(angularVelocity * (dt * 57.29578f)) * transform.rotation;
		}

		// Turns about the hinge; a turn that would take the collider's box lower into a collider without a body is undone.
		void Turn(Joint joint, float dt)
		{
			Vector3 axis = transform.TransformDirection(joint.axis).normalized, pivot = transform.TransformPoint(joint.anchor), from = transform.position;
			float speed = Vector3.Dot(angularVelocity, axis);
			angularVelocity = axis * speed;
			Quaternion was = transform.rotation, turn = Quaternion.AngleAxis(speed * dt * 57.29578f, axis);
			float low = collider.bounds.min.y;
			transform.rotation = turn * was;
			transform.position = pivot + turn * (from - pivot);
			if (collider.bounds.min.y < low && Physics.OnGround(collider)) { transform.rotation = was; transform.position = from; angularVelocity = Vector3.zero; }
		}
	}
}
