/*
 * Sinks a quicksand collider while the car sits in this trigger and raises it back afterwards,
 * adding drag to the car as it goes deeper. The work runs on a fixed 0.04 s tick rather than every
 * frame.
 */
using UnityEngine;
using System.Collections;

public class Quicksand : MonoBehaviour {
	public Transform quicksandCollider;
	public float quicksandSpeed;

	private float quicksandRiseSpeed = 0.8f;
	private float lowestHeight = 3.6f;
	private Rigidbody car;
	private float startHeight, startDrag;
	
	private bool inTrigger = false;
	
	private float depth;
	
	private float lastUpdateTime;
	private float updateTime = 0.04f;
	
	private IEnumerator Start() {
		yield return null;
		
		this.car = GameObject.Find("/Car").GetComponent<Rigidbody>();
		
		this.startHeight = this.quicksandCollider.localPosition.y;
		
		// Drag is read after this wait, and it is restored from this value on exit.
		yield return new WaitForSeconds(0.11f);
		this.startDrag = this.car.drag;
	}

	private void OnTriggerEnter(Collider acollider) {
		if (acollider.gameObject.layer == Layers.carLayer) {
			this.inTrigger = true;
		}
	}

	private void OnTriggerExit(Collider acollider) {
		if (acollider.gameObject.layer == Layers.carLayer) {
			this.inTrigger = false;
		}
		
		// Restores drag when any collider leaves, not only the car.
		if (car != null) {
			this.car.drag = this.startDrag;
		}
	}
	private void Update () {
		if (car == null) {
			return;
		}
		
		var delta = Time.time - this.lastUpdateTime;
		if (delta < this.updateTime) {
			return;
		}
		
		// Keeps the overshoot so ticks don't drift: a delta of 0.05 leaves lastUpdateTime 0.01 s
		// in the past.
		this.lastUpdateTime = Time.time - (delta - updateTime);
	
		if(this.inTrigger) {
			var pos = this.quicksandCollider.localPosition;
			// Slower cars sink faster: a speed of 1 at a z velocity of 2 gives 1 × 0.5 × 0.04 =
			// 0.02 per tick, the clamp's upper limit.
			var sink_amount = this.quicksandSpeed * (1f / Mathf.Max(0.01f, Mathf.Abs(this.car.velocity.z))) * this.updateTime;
			sink_amount = Mathf.Clamp(sink_amount, 0f, 0.02f);
			
			pos.y -= sink_amount; 
			
			pos.y = Mathf.Max(pos.y, this.lowestHeight);
			
			this.quicksandCollider.localPosition = pos;
			
			this.inTrigger = true;
			
			// Deeper sand adds more drag per tick, capped at 1.
			car.drag += (depth+1f)*this.updateTime;
			
			car.drag = Mathf.Clamp(car.drag, 0f, 1f);
		}
		
		depth = startHeight - quicksandCollider.localPosition.y;
		
		if (quicksandCollider.localPosition.y < startHeight && inTrigger == false){
			var pos = this.quicksandCollider.localPosition;
			// Rises 0.8 × 0.04 = 0.032 per tick while the car is out.
			pos.y += this.quicksandRiseSpeed * this.updateTime;
			this.quicksandCollider.localPosition = pos;
		}
	}
}
