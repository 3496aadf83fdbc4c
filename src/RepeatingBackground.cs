/*
 * Tiles copies of a background prefab along world z so they always span the camera's view. The
 * tiles are kept in a linked list ordered from lowest z (First) to highest (Last). Start spawns
 * two tiles. Update adds tiles while fewer than NeededBgAmount exist, and otherwise moves at most
 * one end tile per frame to the other end when the camera's edge passes the row. Neighbouring
 * tiles overlap by zPositionEpsilon.
 */
using UnityEngine;
using System.Collections.Generic;

public class RepeatingBackground : MonoBehaviour
{
	public Camera gameCamera;
	public GameObject backgroundPrefab;
	
	public GameObject[] backgroundOverlayPrefabs;
	public bool useOverlay;
	
	public Vector3 positionOffset;
	
	/// <summary>
	/// Local positions for overlay prefabs 0, 1 and 2, chosen by the random index in
	/// AddInDirection.
	/// </summary>
	private Vector3 overlayPos0 = new Vector3(1.33f, 48.5f, 34.3f);
	private Vector3 overlayPos1 = new Vector3(1.33f, 79.32f, 125.9f);
	private Vector3 overlayPos2 = new Vector3(1.33f, 34.1f, 169.2f);
	
	private float zPositionEpsilon = 0.01f;
	
	/// <summary>
	/// Widens the camera span on each side so tiles are placed before an edge shows.
	/// </summary>
	private float camEdgeMargin = 0.05f;
	
	private LinkedList<Transform> backgrounds;
	
	private Transform t;
	
	float BgLeft
	{
		get
		{
			// With no tiles, both edges read 0.
			if(backgrounds == null || backgrounds.First == null)
			{
				Debug.Log("There's no left bg. Returning zero.");
				
				return 0;
			}
			
			return backgrounds.First.Value.renderer.bounds.min.z;
		}
	}
	
	float BgRight
	{
		get
		{
			if (backgrounds == null || backgrounds.First == null)
			{
				Debug.Log("There's no right bg. Returning zero.");
				
				return 0;
			}
			
			return backgrounds.Last.Value.renderer.bounds.max.z;
		}
	}
	
	float BgWidth
	{
		get
		{
			if (backgroundPrefab == null)
			{
				Debug.Log("There's no backgroundPrefab assigned. Returning one as BgWidth.");
				
				return 1;
			}
			
			return backgroundPrefab.renderer.bounds.size.z;
		}
	}
	
	float CamWidth
	{
		get
		{
			return Mathf.Abs(CamRight - CamLeft);
		}
	}
	
	float CamWidthAdjusted
	{
		get
		{
			return CamWidth + 2 * camEdgeMargin; // *2 one for every side
		}
	}
	
	float CamLeft
	{
		get
		{
			// Screen edges are measured at the depth of this object along x, so the camera is
			// taken to look along x, with z running across the screen.
			var distance = Mathf.Abs(t.position.x - gameCamera.transform.position.x);
			var point = gameCamera.ViewportToWorldPoint(new Vector3(0, 0, distance));
			
			return point.z;
		}
	}
	
	float CamLeftAdjusted
	{
		get
		{
			return CamLeft + camEdgeMargin;
		}
	}
	
	float CamRight
	{
		get
		{
			var distance = Mathf.Abs(t.position.x - gameCamera.transform.position.x);
			var point = gameCamera.ViewportToWorldPoint(new Vector3(1, 0, distance));
			
			return point.z;
		}
	}
	
	float CamRightAdjusted
	{
		get
		{
			return CamRight - camEdgeMargin;
		}
	}
	
	int NeededBgAmount
	{
		get
		{
			// One spare tile beyond what covers the span: a view 20 wide gives 20.1, tiles 10 wide
			// give ceil(2.01) = 3, so 4 are needed.
			return 1 + Mathf.CeilToInt(CamWidthAdjusted / BgWidth);
		}
	}
	
	void Start()
	{
		t = transform;
		
		if (gameCamera == null)
		{
			gameCamera = Camera.main;
		}
		
		AddInDirection(-1);
		AddInDirection(1);
	}
	
	void Update()
	{
		if (NeededBgAmount > backgrounds.Count)
		{
			// Fills gaps on both sides until each edge is covered, growing the row toward the
			// needed count.
			while(CamLeftAdjusted < BgLeft)
			{
				AddInDirection(-1);
			}
			
			while(CamRightAdjusted > BgRight)
			{
				AddInDirection(1);
			}
		}
		
		// At most one tile moves per frame.
		if (CamRightAdjusted > BgRight)
		{
			MoveFirstToLast();
		}
		else if (CamLeftAdjusted < BgLeft)
		{
			MoveLastToFirst();
		}
	}
	
	void MoveFirstToLast()
	{
		// Moving a lone tile would leave the list unchanged, so nothing is done.
		if (backgrounds.First == backgrounds.Last)
		{
			// this will occur only when we have only one background.
			Debug.Log("First and Last backgrounds are the same: No-op");
			return; // no-op: there's only one
		}
		
		var first = backgrounds.First;
		// Places the leftmost tile one width minus the epsilon past the rightmost, so the two
		// overlap slightly.
		first.Value.position = backgrounds.Last.Value.position + (BgWidth - zPositionEpsilon) * Vector3.forward;
		
		backgrounds.RemoveFirst();
		backgrounds.AddLast(first);
	}
	
	void MoveLastToFirst()
	{
		if (backgrounds.First == backgrounds.Last)
		{
			Debug.Log("First and Last backgrounds are the same: No-op");
			return;
		}
		
		var last = backgrounds.Last;
		last.Value.position = backgrounds.First.Value.position + (-BgWidth + zPositionEpsilon) * Vector3.forward;
		
		backgrounds.RemoveLast();
		backgrounds.AddFirst(last);
	}
	
	void AddInDirection(int dir)
	{
		if (dir != -1 && dir !=1)
		{
			Debug.Log("Direction variable should either be -1 or 1. Not spawning a background.");
			return;
		}
		
		if (backgrounds == null)
		{
			backgrounds = new LinkedList<Transform>();
		}
		
		// The first tile goes at this object's position plus the offset; later ones sit one width
		// from the current end tile.
		var pos = t.position + this.positionOffset;
		
		if (dir == -1 && backgrounds.First != null) {
			pos = backgrounds.First.Value.position + (-BgWidth + zPositionEpsilon) * Vector3.forward;
		}
		else if (dir == 1 && backgrounds.Last != null) {
			pos = backgrounds.Last.Value.position + (BgWidth - zPositionEpsilon) * Vector3.forward;
		}
		
		var background = Instantiate(backgroundPrefab, pos, Quaternion.identity) as GameObject;
		
		var tr = background.transform;
		// Reapplying the prefab's scale after parenting makes it relative to this object.
		var localScale = tr.localScale;
		tr.parent = t;
		tr.localScale = localScale;
		tr.localRotation = Quaternion.identity;
		
		if (dir == -1)
		{
			backgrounds.AddFirst(tr);
		}
		else if (dir == 1)
		{
			backgrounds.AddLast(tr);
		}
		
		if (useOverlay) {
			// The int overload of Range excludes its upper bound, so every overlay index can be
			// chosen.
			int overlayIndex = Random.Range(0, backgroundOverlayPrefabs.Length);
			GameObject backgroundOverlay = Instantiate(backgroundOverlayPrefabs[overlayIndex], Vector3.zero, Quaternion.Euler(0f, 180f, 0f)) as GameObject;
			backgroundOverlay.transform.parent = tr;
			
			switch(overlayIndex){
				case 0:
					backgroundOverlay.transform.localPosition = overlayPos0;
					break;
				case 1:
					backgroundOverlay.transform.localPosition = overlayPos1;
					break;
				case 2:
					backgroundOverlay.transform.localPosition = overlayPos2;
					break;
			}
		}
	}
}
