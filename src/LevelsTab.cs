/*
 * Moves a tab forward or backward by setting only its local z to a fixed value, and swaps the
 * paper material between active and inactive to match.
 */
using UnityEngine;

public class LevelsTab : MonoBehaviour
{
	private const float frontZPosition = -0.1f;
	private const float backZPosition = 0.1f;
	
	public Renderer paperRenderer;
	public Renderer buttonRenderer;
	public Material paperActiveMaterial, paperInactiveMaterial;
	
	private Transform t;
	
	private void Awake()
	{
		t = transform;
	}

	public void BringToFront()
	{
		var pos = t.localPosition;
		pos.z = frontZPosition;
		t.localPosition = pos;
		paperRenderer.sharedMaterial = paperActiveMaterial;
	}
	
	public void BringToBack()
	{
		var pos = t.localPosition;
		pos.z = backZPosition;
		t.localPosition = pos;
		paperRenderer.sharedMaterial = paperInactiveMaterial;
	}
}
