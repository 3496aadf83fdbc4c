/*
 * On Awake, sets the render queue of the shared material on this object's renderer, or on each
 * direct child's renderer when applyToChildren is set. Because the material is shared, every
 * object using it is affected.
 */
using UnityEngine;

public class SetRenderQueue : MonoBehaviour
{
	public int queue = 3000;
	public bool applyToChildren = false;
	
	void Awake()
	{
		if (!renderer || !renderer.sharedMaterial || applyToChildren)
		{
			if (applyToChildren)
			{
				// Only direct children are visited, not deeper descendants.
				foreach (Transform t in transform) {
					t.renderer.sharedMaterial.renderQueue = queue;	
				}
				return;
			}
			else
			{
				print("No renderer found on this GameObject. Check the applyToChildren box to apply settings to children " + this.gameObject.name);
				return;
			}
		}
		
		renderer.sharedMaterial.renderQueue = queue;
	}
}
