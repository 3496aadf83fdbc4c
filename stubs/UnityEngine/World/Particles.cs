// Stand-in for Unity's legacy ParticleEmitter (UnityEngine): nothing is drawn; it holds its emission settings.
namespace UnityEngine
{
	public class ParticleEmitter : Component
	{
		public bool enabled { get; set; } = true;
		public bool emit = true;
		public float minEmission = 50f, maxEmission = 50f, minSize = 0.1f, maxSize = 0.1f;
		public Vector3 worldVelocity;

		public void Emit() { }	// a burst of particles that nobody sees
	}
}
