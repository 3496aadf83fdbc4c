/*
 * Keeps a level entry's label, medal, lock icon and click collider in step with two flags, locked
 * and visible.
 */
using UnityEngine;

public class LevelItem : MonoBehaviour  {
	private const string lockedText = "Locked";
	public TextMesh levelText;
	public Renderer levelTextRenderer;
	public Renderer medalRenderer;
	public GameObject colliderGO;
	[System.NonSerialized]
	public int index;
	[System.NonSerialized]
	public LevelObject levelObject;
	[System.NonSerialized]
	public BucketItem bucketItem;
	private bool locked;
	public Renderer lockRenderer;
	/// <summary>
	/// Starts true, so setting Locked shows the icon before Visible is ever set.
	/// </summary>
	private bool visible = true;

	public bool Locked
	{
		get { return locked; }
		set
		{
			locked = value;

			if(locked) {
				levelText.text = lockedText;
			}

			// Both setters recompute this from both flags, so either may be set first.
			lockRenderer.enabled = visible && locked;
		}
	}

	public bool Visible
	{
		get { return visible; }
		set
		{
			visible = value;
			levelTextRenderer.enabled = visible;
			lockRenderer.enabled = visible && locked;
			medalRenderer.enabled = visible;
			colliderGO.active = visible;
		}
	}
}
