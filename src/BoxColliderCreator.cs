using UnityEngine;
using System.Collections.Generic;
using System;

public class BoxColliderCreator : MonoBehaviour 
{
	public static BoxColliderCreator singleton;
	
	public float boxThickness = 5.0f;
	public float expandValue = 1.5f;					//how much should we expand the collider upwards to scaling to ensure no gaps
	
	private Level level;
	private Transform boxColliderContainer;
	private Transform boxColliderCeilingContainer;
	private List<Vector3> positions;
	private List<Vector3> ceilingPositions;
	private Vector3[] positionsArray;
	private Vector3[] ceilingPositionsArray;
	private List<BoxCollider> colliderList;
	private List<BoxCollider> ceilingColliderList;
	private bool doCeiling;
	
	void Awake()
	{
		singleton = this;
	}
	
	// Use this for initialization
	void Start () 
	{
		if(Utilities.IsLevelEditor)
		{
			LevelEditor.singleton.LevelEditorModeChanged += HandleLevelEditorModeChanged;
		}
		
	}
	
	void OnDestroy()
	{
		if(Utilities.IsLevelEditor && LevelEditor.singleton != null)
		{
			LevelEditor.singleton.LevelEditorModeChanged -= HandleLevelEditorModeChanged;
		}
	}
	
	void HandleLevelEditorModeChanged (bool editModeEntered)
	{
		if(!editModeEntered)
		{
			GenerateColliders();
		}
		else
		{
			DestroyExistingColliders(doCeiling);
		}
	}
	
    public void GenerateColliders()
    {
        level = GameController.level;
        
        //do we need to create a ceiling, only level types that need this are underground
        CheckForCeiling();
        
        GatherPositions(doCeiling);    //find all the tris that make up the terrain, record their actual position (including scale)
        SortPositions(doCeiling);      //sort the vertex positions by their z value in ascending order (bottom of the hill up to the top)
        BuildBoxes(doCeiling);         //create box colliders
        ExpandColliders(doCeiling);    //expand up the length of the collider so we fill in any gaps due to scaling of the terrain, 
                                 //if the next collider is at a different angle the land is at a steep angle so we destroy both colliders
    }
	
	private void CheckForCeiling()
	{
		doCeiling = false;
		
		if(GameController.levelObj != null)
		{
		LevelObject.LevelTypes levelType = GameController.levelObj.LevelType;
		
		switch(levelType)
			{
			case LevelObject.LevelTypes.underground:
				doCeiling = true;
			break;
			}
		}
	}
	
	private void DestroyExistingColliders(bool doCeiling)
	{
		if(boxColliderContainer != null)
		{
			Destroy(boxColliderContainer.gameObject);
			
			if(ceilingPositions != null)
			ceilingPositions.Clear();

            if (ceilingPositionsArray != null)
            {
                ceilingPositionsArray = null;
            }

            if (ceilingColliderList != null)
            {
                ceilingColliderList.Clear();
            }
		}
		
		if(doCeiling && boxColliderCeilingContainer != null)
		{
			Destroy(boxColliderCeilingContainer.gameObject);
			
			if(positions != null)
			positions.Clear();

            if (positionsArray != null)
            {
                positionsArray = null;
            }

            if (colliderList != null)
            {
                colliderList.Clear();
            }
		}
	}
    
    /// <summary>
    /// Gathers all the positions of the terrain tiles, taken from the world
    /// space position of the mesh collider's verts (not mesh filters, if their mesh filter
    /// or collider has been scaled these verts are actually in the wrong place and the spacing is returned as nonuniform)
    /// </summary>
    private void GatherPositions(bool doCeiling)
    {
		positions = new List<Vector3>(100);
		
		// Fill list with vertex world positions
        for(int i = 0; i < level.groundTiles.Count; i++)
        {
            GameObject tile = level.groundTiles[i];
			MeshCollider[] terrains = tile.GetComponentsInChildren<MeshCollider>();
			
			foreach(MeshCollider terrain in terrains)
			{
				Transform tileTransform = terrain.transform;
				
				//Sometimes the hypotenuse mud got into the ground so 
				//use if statement to check for mud and hypotenuse
				string name = tileTransform.name;
				
				if(name.Contains("mud")) continue;
				
				string tag = tileTransform.tag;
				if(tag.Contains("front")) continue;
				
				Mesh aMesh = terrain.sharedMesh;
				if(aMesh == null) continue;
				
				Vector3[] verts = aMesh.vertices;
	
	           	// sort verts into world positions
				for(int j = 0; j < verts.Length; j++)
				{
					positions.Add(tileTransform.TransformPoint(verts[j]));
	            }
	        }
	    }		
		
		// Underground is the only level that uses ceilings
		if(doCeiling)
		{
			ceilingPositions = new List<Vector3>(100);
		    for(int i = 0; i < level.ceilingTiles.Count; i++)
		    {
		        GameObject tile = level.ceilingTiles[i];
				MeshCollider[] terrains = tile.GetComponentsInChildren<MeshCollider>();
				
				foreach(MeshCollider terrain in terrains)
				{
					Transform tileTransform = terrain.transform;
					
					//Sometimes the hypotenuse mud got into the ground so 
					//use if statement to check for mud and hypotenuse
					string name = tileTransform.name;
					
					if(name.Contains("mud")) continue;
					if(tileTransform.tag.Contains("front")) continue;
					
					Mesh aMesh = terrain.sharedMesh;
					if(aMesh == null) continue;
					
					Vector3[] verts = aMesh.vertices;
		
		           	// sort verts into world positions
					for(int j = 0; j < verts.Length; j++)
					{
						ceilingPositions.Add(tileTransform.TransformPoint(verts[j]));
		            }
		        }
		    }
		}
    }
    
    /// <summary>
    /// Sorts the positions into ascending z order
    /// each with adjacent neighbour positions into 4-sets
    /// </summary>
    private void SortPositions(bool doCeiling)
    {
        //--compare function for sort out
        TransformZCompare compareZ = new TransformZCompare();

        positionsArray = positions.ToArray();
        Array.Sort(positionsArray, compareZ); //--sort output array
		
		if(doCeiling)
		{
			compareZ = new TransformZCompare();			
			ceilingPositionsArray = ceilingPositions.ToArray();
	        Array.Sort(ceilingPositionsArray, compareZ); //--sort output array
		}
    }

    private void BuildBoxes(bool doCeiling)
    {
        // Create an empty container to group our collders under
        boxColliderContainer = new GameObject("GroundBoxColliders").transform;

        //--Arrays for storing the new colliders, and communicating them between functions
        colliderList = new List<BoxCollider>(100);

        //--iterate through tris, creating BoxCollider at the center of each set of four
        for (int i = 0; i < positionsArray.Length; i++)
        {
            if (i % 2 == 0 && i < (positionsArray.Length - 3))
            {
                //create new game object with box collider
                Vector3 center = FindCenter(i, positionsArray);
                float angle = FindAngle(i, positionsArray);
                float length = FindLength(i, positionsArray);

                GameObject boxObj = new GameObject("bc");
                Transform boxTransform = boxObj.transform;
                boxTransform.parent = boxColliderContainer;
                boxTransform.position = center;
                boxTransform.eulerAngles = new Vector3(angle * -1.00f, 0.00f, 0.00f);
                BoxCollider boxCollider = boxObj.AddComponent<BoxCollider>();
                boxCollider.size = new Vector3(8.00f, boxThickness, length);
				
				colliderList.Add(boxCollider);				
				
                //set the height lower so they are underground, everything else will be relative from this
                Vector3 heightAdjust = boxTransform.TransformDirection(new Vector3(0.00f, boxThickness * 0.50f * -1.00f, 0.00f));
                boxTransform.position += heightAdjust;
            }
        }

		// Underground is the only case where ceilings are needed
		if(doCeiling)
		{
	        boxColliderCeilingContainer = new GameObject("CeilingBoxColliders").transform;
	        ceilingColliderList = new List<BoxCollider>(100);
			
	        //--iterate through tris, creating BoxCollider at the center of each set of four
	        for (int i = 0; i < ceilingPositionsArray.Length; i++)
	        {
	            if (i % 2 == 0 && i < (ceilingPositionsArray.Length - 3))
	            {
	                //create new game object with box collider
	                Vector3 center = FindCenter(i, ceilingPositionsArray);
	                float angle = FindAngle(i, ceilingPositionsArray);
	                float length = FindLength(i, ceilingPositionsArray);
	
	                GameObject boxObj = new GameObject("bc");
	                Transform boxTransform = boxObj.transform;
	                boxTransform.parent = boxColliderCeilingContainer;
	                boxTransform.position = center;
	                boxTransform.eulerAngles = new Vector3(angle * -1.00f, 0.00f, 0.00f);
	                BoxCollider boxCollider = boxObj.AddComponent<BoxCollider>();
	                boxCollider.size = new Vector3(8.00f, boxThickness, length);
					
					ceilingColliderList.Add(boxCollider);				
					
	                //set the height higher so they sit above the ceiling surface, everything else will be relative from this
	                Vector3 heightAdjust = boxTransform.TransformDirection(new Vector3(0.00f, boxThickness * 0.50f * -1.00f, 0.00f));
	                boxTransform.position -= heightAdjust;
	            }
	        }
		}
    }

    //--find center of the four vertices, where we will place our collider
    private Vector3 FindCenter(int i, Vector3[] posArray)
    {
        Vector3 center = Vector3.zero;
        for (int j = i; j < (i + 4); j++)
        {
            center += posArray[j];
        }
        center *= 0.25f;

        return center;
    }

    //--find center of the four vertices, where we will place our ceiling collider
    private Vector3 FindCeilingCenter(int i, Vector3[] posArray)
    {
        Vector3 center = Vector3.zero;
        for (int j = i; j < (i + 4); j++)
        {
            center += posArray[j];
        }
        center *= 0.25f;

        return center;
    }

    //--find angle between two opposing vertices of the quad we have been given
    private float FindAngle(int i, Vector3[] posArray)
    {
        Vector3 diff = posArray[i + 2] - posArray[i];
		
		//use Y here for the up direction in 3d space
        float angle = Mathf.Atan2( diff.y, diff.z) * Mathf.Rad2Deg;
        return angle;
    }

    //--find length of diagonal between two opposing vertices of the quad we have been given
    private float FindLength(int i, Vector3[] posArray)
    {
        Vector3 diff = posArray[i + 0] - posArray[i + 2];
        float fDist = (diff.z * diff.z) + (diff.y * diff.y);
        return Mathf.Sqrt(fDist);
    }

    //--expand each box collider in our list up to the next so its length is equal to the full height from one point to the next and check its not too small
    private void ExpandColliders(bool doCeiling)
    {
        //--check all created BoxColliders are larger than 3cm, destroy them and remove from the list if they are not
        //--(as of 10.08.2012 I do not actually know why these short cols are created, it has something to do with the way the .blend 
        //--model files are stored and the unity import process, I may be able to optimize the file format but for now this will do)
        for (int i = colliderList.Count - 1; i >= 0; i--)
        {
            BoxCollider boxCol = colliderList[i];
            if (boxCol.size.z < 0.03f)
            {
                colliderList.Remove(boxCol);
                Destroy(boxCol.gameObject);
            }
        }
		
		// Expand each box collider in our list up to the next so its length is equal 
		//to the full height from one point to the next and check its not too small
		float expandValueHalf = expandValue * 0.5f;
        for (int i = 0; i < colliderList.Count - 1; i++)
        {
            BoxCollider boxColA = colliderList[i];
			Transform trans = boxColA.transform;
            float angleA = trans.rotation.eulerAngles.x;

            BoxCollider boxColB = colliderList[i+1];
            float angleB = boxColB.transform.rotation.eulerAngles.x;

            //Find the difference between the angles of two neighbouring colliders
            float difAngle = Mathf.DeltaAngle(angleA, angleB);

            //if the z angle of the next collider is less than zero and greater than -90 collider extend that collider by input value (so there are no gaps) 
            if (difAngle <= 0.0f && difAngle > -90.0f)
            {
                //expand z size and position slightly to make up for scaling gaps in terrain meshes
				Vector3 boxSize = boxColA.size;
                boxSize.z += expandValue;
				boxColA.size = boxSize;				
				// Shift forward by half the expansion so the box only grows towards the next one
				Vector3 moveUp = trans.TransformDirection(new Vector3(0.00f, 0.00f, expandValueHalf));
                trans.position += moveUp;
            }
            else if (difAngle >= 90.0f)
            {//if the angle of the two colliders is too great, destroy both because it means the slope is steeper than 90 degrees
                colliderList.Remove(boxColA);
                colliderList.Remove(boxColB);
                Destroy(boxColA.gameObject);
                Destroy(boxColB.gameObject);
                i--;
            }
        }

		// Do the same for ceiling colliders
		if(doCeiling)
		{
		    //--check all created BoxColliders are larger than 3cm, destroy them and remove from the list if they are not
	        //--(as of 10.08.2012 I do not actually know why these short cols are created, it has something to do with the way the .blend 
	        //--model files are stored and the unity import process, I may be able to optimize the file format but for now this will do)
	        for (int i = ceilingColliderList.Count - 1; i >= 0; i--)
	        {
	            BoxCollider boxCol = ceilingColliderList[i];
	            if (boxCol.size.z < 0.03f)
	            {
	                ceilingColliderList.Remove(boxCol);
	                Destroy(boxCol.gameObject);
	            }
	        }
			
			// Expand each box collider in our list up to the next so its length is equal 
			//to the full height from one point to the next and check its not too small
	        for (int i = 0; i < ceilingColliderList.Count - 1; i++)
	        {
	            BoxCollider boxColA = ceilingColliderList[i];
				Transform trans = boxColA.transform;
	            float angleA = trans.rotation.eulerAngles.x;				
	
	            BoxCollider boxColB = ceilingColliderList[i+1];
	            float angleB = boxColB.transform.rotation.eulerAngles.x;
				
	            //Find the difference between the angles of two neighbouring colliders
	            float difAngle = Mathf.DeltaAngle(angleA, angleB);
	
	            //if the z angle of the next collider is at least zero and less than 70 collider extend that collider by input value (so there are no gaps) 
	            if (difAngle >= 0.00f && difAngle < 70.00f)
	            {
	                //expand z size and position slightly to make up for scaling gaps in terrain meshes
					Vector3 boxSize = boxColA.size;
	                boxSize.z += expandValue;
					boxColA.size = boxSize;				
					// Shift forward by half the expansion so the box only grows towards the next one
					Vector3 moveUp = trans.TransformDirection(new Vector3(0.00f, 0.00f, expandValueHalf));
	                trans.position += moveUp;
	            }
	            // If the angle of the two colliders is too great, destroy both because it means the slope is steeper than 70 degrees
	            else if ((difAngle >= 70.00f) || (difAngle <= -70.00f))
	            {
	                ceilingColliderList.Remove(boxColA);
	                ceilingColliderList.Remove(boxColB);
	                Destroy(boxColA.gameObject);
	                Destroy(boxColB.gameObject);
	                i--;
	            }
	        }
		}
    }
}
