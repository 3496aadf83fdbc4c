/*
 * Drives a mesh progress bar of the player's medals between the last unlocked bucket and the next
 * locked one. Awake snapshots the mesh's vertices and UVs and finds the far-end vertices along the
 * chosen axis, and SetPercentage slides those vertices and their UV x to the given fraction.
 * Initialize reads the saved points from PlayerPrefs and the buckets from LevelSelect, then feeds
 * SetRatio and SetPercentage, or hides the bar when either bucket is missing.
 */
using UnityEngine;
using System;
using System.Collections;

public class BucketProgressBar : MonoBehaviour
{
	private const string ratioSuffix = " medals";

	/// <summary>
	/// Untouched copy of the mesh; each SetPercentage starts from it, so repeated calls never
	/// accumulate.
	/// </summary>
	private Vector3[] originalVertices;
	private Vector3[] workingVertices;
	
	private Vector2[] originalUvs;
	private Vector2[] workingUvs;
	
	public Axes axis;
	
	public enum Axes
	{
		x, y, z
	}
	
	private Mesh mesh;
	
	public Renderer bgRenderer;
	public Renderer barRenderer;
	public TextMesh ratioText;
	public ParticleEmitter bucketUnlockEmitter;

	private float percentage;
	
	/// <summary>
	/// Indices of the two far-end vertices, the only ones that move; secondVertexIdx is set only
	/// when a later vertex ties the current maximum.
	/// </summary>
	private int firstVertexIdx = -1;
	private int secondVertexIdx = -1;
	
	/// <summary>
	/// Seeded with opposite infinities so the first vertex checked in Awake replaces both bounds.
	/// </summary>
	private float startPos = Mathf.Infinity;
	private float endPos = Mathf.NegativeInfinity;
	private float startUv = Mathf.Infinity;
	private float endUv = Mathf.NegativeInfinity;

	public float Percentage {get { return percentage; }}

	private static BucketProgressBar singleton;
	public static BucketProgressBar Singleton
	{
		get
		{
			if (singleton != null)
			{
				return singleton;
			}
			else
			{
				// The lazy lookup covers access before this object's Awake has run.
				singleton = FindObjectOfType(typeof(BucketProgressBar)) as BucketProgressBar;
				return singleton;
			}
		}
	}

	void Awake()
	{
		singleton = this;

		mesh = GetComponent<MeshFilter>().mesh;
		originalVertices = mesh.vertices;
		workingVertices = new Vector3[originalVertices.Length];
		originalVertices.CopyTo(workingVertices,0);
		
		originalUvs = mesh.uv;
		workingUvs = new Vector2[originalUvs.Length];
		originalUvs.CopyTo(workingUvs,0);
		
		// Both arrays are indexed by i, so the mesh needs one UV per vertex. The UV x coordinate
		// is taken as the texture position along the bar.
		for(int i = 0; i < originalVertices.Length; i++)
		{
			float pos = GetAxisPos(originalVertices[i], axis);
			float uv = GetAxisPos(originalUvs[i], Axes.x);
			
			if (pos < startPos)
			{
				startPos = pos;
				startUv = uv;
			}
			
			if (pos > endPos)
			{
				endPos = pos;
				endUv = uv;
				firstVertexIdx = i;
			}
			else if (Mathf.Approximately(pos,endPos))
			{
				// A vertex level with the current maximum is taken as the bar's other far-end
				// corner.
				secondVertexIdx = i;	
			}
		}

	}

	// Use this for initialization
	void Start ()
	{
		Initialize ();
	}

	public void Initialize ()
	{
		Bucket lastUnlockedBucket = LevelSelect.Singleton.GetLastUnlockedBucket();
		Bucket nextLockedBucket = LevelSelect.Singleton.GetNextLockedBucket();

		if (lastUnlockedBucket != null && nextLockedBucket != null) 
		{
			//Figure out ratio, set text, calculate percentage
			int playerPoints = PlayerPrefs.GetInt("playerPoints", 0);
			
			//player points and points required should be the difference between buckets.. 
			//don't want player to have trouble earning the 600 points in one bucket just because he had 60 to open it
			int ratioPlayerPoints = playerPoints - lastUnlockedBucket.pointsToUnlock;
			// Example: buckets at 60 and 600 points with 150 saved give 90 of 540, shown as
			// "90/540 medals", and a percentage of about 0.167.
			int maxRatioPlayerPoints = nextLockedBucket.pointsToUnlock - lastUnlockedBucket.pointsToUnlock;
			
			//Set ratio text
			SetRatio(ratioPlayerPoints, maxRatioPlayerPoints);	
			
			float percentage = (float)ratioPlayerPoints / (float)maxRatioPlayerPoints;
			SetPercentage(percentage);
		}
		else
		{
			SetVisible(false);
		}
	}

	public void SetRatio(int playerPoints, int pointsToGet)
	{
		if (ratioText != null)
		{
			ratioText.renderer.enabled = true;
			ratioText.text = playerPoints.ToString() + '/' + pointsToGet.ToString() + ratioSuffix;
		}
	}

	public void SetPercentage (float percentage)
	{
		this.percentage = percentage;
		
		bgRenderer.enabled = true;
		barRenderer.enabled = true;

		if (workingVertices == null) return;
		
		// Mathf.Lerp clamps percentage to 0..1; with startPos -0.5 and endPos 0.5, a value of 0.25
		// puts the far edge at -0.25.
		float vertexPos = Mathf.Lerp(startPos, endPos, percentage);

		workingVertices[firstVertexIdx] = SetAxisPos(originalVertices[firstVertexIdx], vertexPos, axis);
		workingVertices[secondVertexIdx] = SetAxisPos(originalVertices[secondVertexIdx], vertexPos, axis);

		// Moves the UV edge by the same fraction, so the texture is cropped rather than squashed.
		float uvPos = startUv + (endUv - startUv) * percentage;
		workingUvs[firstVertexIdx].x = workingUvs[secondVertexIdx].x = uvPos;
		
		// Reassigning the arrays is what pushes the edits to the mesh.
		mesh.uv = workingUvs;
		mesh.vertices = workingVertices;

		// Hides this object's own renderer at zero, leaving only the background.
		renderer.enabled = !Mathf.Approximately(percentage, 0.0f);
	}

	public void SetVisible (bool visible)
	{
		bgRenderer.enabled = visible;
		barRenderer.enabled = visible;
		ratioText.renderer.enabled = visible;
	}

	private float GetAxisPos (Vector3 vert, Axes _axis)
	{	
		if(_axis == Axes.x)
		{
			return vert.x;	
		} else if (_axis == Axes.y)
		{
			return vert.y;
		} else
		{
			return vert.z;	
		}
	}
	
	private float GetAxisPos (Vector2 vert, Axes _axis)
	{	
		if(_axis == Axes.x)
		{
			return vert.x;	
		} else if (_axis == Axes.y)
		{
			return vert.y;
		} else
		{
			Debug.Log("Can't get z component of a Vector2. Returning zero.");
			return 0.0f;	
		}
	}
	
	private Vector3 SetAxisPos (Vector3 vert, float axisPos, Axes _axis)
	{	
		if(_axis == Axes.x)
		{
			return new Vector3(axisPos, vert.y, vert.z);	
		} else if (_axis == Axes.y)
		{
			return new Vector3(vert.x, axisPos, vert.z);
		} else
		{
			return new Vector3(vert.x, vert.y, axisPos);	
		}
	}
	
	private Vector2 SetAxisPos(Vector2 vert, float axisPos, Axes _axis)
	{
		if(_axis == Axes.x)
		{
			return new Vector2(axisPos, vert.y);	
		} else if (_axis == Axes.y)
		{
			return new Vector2(vert.x, axisPos);
		} else
		{
			Debug.Log("Can't set z component of a Vector2. Returning original Vector2.");
			return vert;	
		}	
	}
	
	public IEnumerator BucketUnlockedFX ()
	{
		bucketUnlockEmitter.emit = true;
		ratioText.animation.Play();
		
		// Particles emit for one second while the text animation plays.
		yield return new WaitForSeconds(1.0f);
		
		bucketUnlockEmitter.emit = false;
		
		yield break;
	}

}
