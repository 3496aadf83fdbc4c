/*
 * Spawns numToSpawn copies of pistonToSpawn in a line along +z from this object, spacing apart,
 * one every 0.04 scaled seconds. For example, 70 copies at spacing 1 take about 2.8 seconds.
 */
using UnityEngine;
using System.Collections;

public class PistonBuilder : MonoBehaviour {
	
	public GameObject pistonToSpawn;
	public float spacing = 1;
	public int numToSpawn = 70;

	// Use this for initialization
	IEnumerator Start () {
		Vector3 posToSpawn = this.transform.position;
		
		for(int i=0; i<numToSpawn; i++){
			GameObject.Instantiate(pistonToSpawn,new Vector3(posToSpawn.x,posToSpawn.y,posToSpawn.z+(spacing*i)),Quaternion.identity);
			yield return new WaitForSeconds(0.04f);
		}
	}
}
