/*
 * Scatters buried dirt decorations under flat ground along the current level and removes them
 * again. PlaceItems raycasts down at evenly spaced depths and spawns a randomly textured, tinted
 * and scaled item under each hit it picks. Each item is parented to the level and named with a
 * "dirtItem" prefix, which ClearItems relies on to find it.
 */
using UnityEngine;


public class DirtDecoSpawner : MonoBehaviour
{

	public GameObject dirtItem;
	public Texture2D[] dirtTexs;
	public bool TESTMODE;
	
	public Vector2 undergroundDist = new Vector2(2, 6);
	public float scalefactor = 1.2f;
	
	public float bufferSpace = 5;
	public int chance = 10;
	
	public void PlaceItems()
	{
		if(GameController.level == null) return;
		
		bool forestLevel = CheckForestLevel();
		bool moonLevel = CheckMoonLevel();
		
		Transform levelParent = GameController.level.transform;
		
		 //Smaller value = higher chance
		if(TESTMODE)
		{
			// Random.Range(0, chance) hits 1 with probability 1/chance, so 10 gives 10% and 2
			// gives 50%; a chance of 1 or less never spawns. This overwrites the field for later
			// calls.
			chance = 2;
		}
		
		float levelLength = GameController.level.LevelLength;
		
		for(int i=5;i<levelLength;i++)
		{
			if(Random.Range(0,chance) == 1)
			{
				RaycastHit hitInfo;
				// Slots lie bufferSpace apart along z, starting at 12 + 5 * bufferSpace, and the
				// ray hits only the ground layer.
				Vector3 start = new Vector3(-3,1000,12f+i*bufferSpace);
				
				if(Physics.Raycast(start,Vector3.down, out hitInfo, float.MaxValue,1<<Layers.groundLayer) )
				{
					// Only near-flat ground, under about 32 degrees of slope, gets an item.
					if(hitInfo.normal.y >0.85f)
					{
						//Dirt is buried by a random amount of distance
						Vector3 spawnPos = hitInfo.point;
						spawnPos.x = 0.2f;
						spawnPos.y-=Random.Range(undergroundDist.x,undergroundDist.y);
						
						Object item = null;
						
						item = Instantiate(dirtItem,spawnPos,Quaternion.Euler(new Vector3(270,270,0)));
						
						(item as GameObject).transform.parent = levelParent;
						(item as GameObject).name = "dirtItem"+ i;
						
						
						int selectedTexture = Random.Range(0,dirtTexs.Length); 
						
						(item as GameObject).renderer.material.mainTexture = dirtTexs[selectedTexture];
						
						if(forestLevel)
						{
							if(selectedTexture == 3)
							{
								(item as GameObject).renderer.material.color = new Color(0.26666668f,0.2627451f,1,0.6666667f);
							}else
							{
								(item as GameObject).renderer.material.color = new Color(.49411765f,.42745098f,.9843137f);
							}
						}
						if(moonLevel){
							(item as GameObject).renderer.material.color = new Color(0, 0.227450987f, 0.227450987f,0.2f);
						}
						// Texture indices 0 and 1 are the small ones; index 3 gets its own tint on
						// forest levels.
						if(selectedTexture <=1)
						{
							(item as GameObject).transform.localScale *= Random.Range(.6f,.8f)*scalefactor; //Smaller textures are smaller and thinner
						}else
						{
							(item as GameObject).transform.localScale *= Random.Range(.95f,1.4f)*scalefactor;
						}
						//Larger textures are larger and thicker
						
					}
				}
			}
		}
		
	}
	
	public void ClearItems()
	{
		if(GameController.level == null) return;
		
		Transform levelParent = GameController.level.transform;
		
		foreach(Transform t in levelParent)
		{
			if(t.name.StartsWith("dirtItem")) Destroy(t.gameObject);
		}
	}
	
	public bool CheckForestLevel()
	{
		LevelObject.LevelTypes type = GameController.levelObj.LevelType;
		if(type == LevelObject.LevelTypes.forest) return true;
		return false;
	}
	
	public bool CheckMoonLevel()
	{
		LevelObject.LevelTypes type = GameController.levelObj.LevelType;
		if(type == LevelObject.LevelTypes.moon) return true;
		return false;
	}
}
