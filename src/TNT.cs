/*
 * Blows up when the car or an immigrant hits it hard enough, spawning an explosion and slowing and
 * pushing the rigidbody that hit it. In the level editor, entering edit mode puts the block back
 * at its local origin and initial rotation and freezes it; leaving edit mode lets physics run
 * again.
 */
using UnityEngine;

public class TNT : MonoBehaviour {
    public GameObject explosionPrefab;
    public AudioClip tntSound;

    public float impactForExplosion;
    public float explosionForce;
    public float explosionRadius;

	private Vector3 initialRotation;
	private Rigidbody rb;
	
	private void Awake() {
		this.initialRotation = this.transform.localRotation.eulerAngles;
		this.rb = this.rigidbody;
	}
	
	private void Start() {
		if (Utilities.IsLevelEditor) {
			LevelEditor.singleton.LevelEditorModeChanged += HandleLevelEditorModeChanged;
		}
	}
	
	void HandleLevelEditorModeChanged (bool editModeEntered)
	{
		if (editModeEntered) {
			this.collider.isTrigger = false;
			this.renderer.enabled = true;
			this.rb.velocity = Vector3.zero;
			this.rb.angularVelocity = Vector3.zero;
			this.transform.localPosition = Vector3.zero;
			this.transform.localRotation = Quaternion.Euler(this.initialRotation);
			
			this.rb.isKinematic = true;
		}
		else {
			this.rb.isKinematic = false;
			this.rb.WakeUp();
		}
	}

	private void OnDestroy() {
		if (Utilities.IsLevelEditor && LevelEditor.singleton != null) {
			LevelEditor.singleton.LevelEditorModeChanged -= HandleLevelEditorModeChanged;
		}
	}

	private void OnCollisionEnter(Collision col) {
	    if (col.gameObject.layer == Layers.carLayer
			|| col.gameObject.layer == Layers.immigrantLayer) {

	        float relativeVel = col.relativeVelocity.magnitude;
	        bool immigrant = col.gameObject.layer == Layers.immigrantLayer;

	        // Needs a relative speed above impactForExplosion and at least one contact point to
	        // serve as the blast origin.
	        if (relativeVel > this.impactForExplosion && col.contacts != null && col.contacts.Length > 0) {
	            this.Explode(col.rigidbody, col.contacts[0].point, immigrant);
	        }
		}
	}

	private void Explode(Rigidbody otherRb, Vector3 contactPoint, bool isImmigrant) {
		var t = Instantiate(this.explosionPrefab, this.transform.position, Quaternion.identity) as GameObject;
		var expEmitter = t.GetComponent<ParticleEmitter>();
		expEmitter.Emit();

		// As a trigger the block no longer collides, so one hit explodes it only once; edit mode
		// turns collision back on.
		this.collider.isTrigger = true;
		this.renderer.enabled = false;
		
		if (!isImmigrant) {
			var v = otherRb.velocity;
			// The car keeps 30% of its z speed before the blast is added.
			v.z = v.z * .3f;
			otherRb.velocity = v;
		}
		
		var newPitch = Random.Range(0.5f, 1.5f);
		var volume = Random.Range(0.5f, 0.75f);
		
		AudioManager.Singleton.Play(this.tntSound, volume, newPitch);

		if (isImmigrant) {
			// Immigrants get 3% of the force, so 1000 becomes 30; the upward modifier of 3 lifts
			// the push.
			otherRb.AddExplosionForce(this.explosionForce * 0.03f, contactPoint, this.explosionRadius, 3.0f);
		}
		else {
			otherRb.AddExplosionForce(this.explosionForce, contactPoint, this.explosionRadius, 3.0f);
		}
	}
}
