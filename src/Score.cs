/*
 * Keeps a singleton pool of bonus-plane animations and plays a free one, with the catch sound,
 * each time ShowBabyText is called. Awake prefills initialObjectCount planes. NextFree returns the
 * first plane that is not playing, or creates one when all are busy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class Score : MonoBehaviour {
	public GameObject bonusPlanePrefab;
	public int initialObjectCount;
	
	public Material bonusPlaneMat;
	public Material bonusPlaneSnuggleMat;
	public Material bonusPlaneBronyMat;
	
	public static Score singleton;
	
	private List<Animation> babyTextAnimations;
	
	private IEnumerable<Animation> freeAnimationQuery; 
	
	private Animation NextFree
	{
		get
		{
			if (this.freeAnimationQuery == null) {
				// The LINQ query is deferred, so each read re-scans the list, including planes
				// added later.
				this.freeAnimationQuery = this.babyTextAnimations.Where(item => !item.isPlaying);
			}
			
			var free = this.freeAnimationQuery.FirstOrDefault();
			
			// no free: create one.
			if (free == null) {
				free = this.CreateBabyText();
			}
			
			return free;
		}
	}

	private void Awake() {
		singleton = this;
		
		this.babyTextAnimations = new List<Animation>(initialObjectCount);
		for (var i = 0; i < this.initialObjectCount; i++) {
			this.CreateBabyText();
		}
	}

	private Animation CreateBabyText() {
		var go = Instantiate(this.bonusPlanePrefab) as GameObject;
		// The material is fixed when the plane is created, from the settings at that moment.
		if (PlayerPrefs.GetInt("enabledDlcCharactersBrony") == 1) {
			go.renderer.material = this.bonusPlaneBronyMat;
		}
		else if (Options.SnuggleEnabled) {
			go.renderer.material = this.bonusPlaneSnuggleMat;
		}
		else {
			go.renderer.material = this.bonusPlaneMat;
		}
		
		var anim = go.animation;
		
		this.babyTextAnimations.Add(anim);
		
		return anim;
	}

	public void ShowBabyText() {
		var free = this.NextFree;
		free.Play();
		
	    AudioManager.Singleton.Play(GameController.singleton.babyCatchSound);
	}
}
