/*
 * Holds one group entry's display parts and data, and shows or hides its text, background and
 * touch object together through one property.
 */
using UnityEngine;
using System.Collections.Generic;

public class BucketItem : MonoBehaviour {
	
	public TextMesh bucketText;
	public Renderer bucketTextRenderer;
	public Renderer bucketBgRenderer;
	public GameObject colliderGO;
	
	[System.NonSerialized] public int index;
	[System.NonSerialized] public Bucket bucket;
	[System.NonSerialized] public List<LevelItem> levelItems = new List<LevelItem>();
	
	/// <summary>
	/// Starts true without touching the renderers, so only assigning Visible brings them into step.
	/// </summary>
	private bool visible = true;
	public bool Visible {
		get { return visible; }
		set {
			visible = value;
			bucketTextRenderer.enabled = visible;
			bucketBgRenderer.enabled = visible;
			colliderGO.active = visible;
		}
	}
	
}
