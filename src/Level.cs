/*
 * The scene side of a LevelObject: a root GameObject "Level" holding one instance of each piece the
 * level names (ground and ceiling tiles, decorations, obstacles, specials and a baby marker per
 * baby), made from the Resources prefab of that name at the stored local pose. The level editor
 * adds and removes pieces through the Add and Remove methods and writes moved, rotated or scaled
 * pieces back through the RefreshLevelObject methods, so the LevelObject's lists always describe
 * the scene. Remove does not destroy the piece; the editor does that.
 */
using UnityEngine;
using System.Collections.Generic;

public class Level
{
	public const string babyMarkerPrefabName = "babyMarker";
	
	public GameObject gameObject;
	public Transform transform;
	
	public List<GameObject> groundTiles = new List<GameObject>();
	public List<GameObject> ceilingTiles = new List<GameObject>();
	public List<GameObject> decorations = new List<GameObject>();
	public List<GameObject> obstacles = new List<GameObject>();
	public List<GameObject> specials = new List<GameObject>();
	// Baby markers, sorted by z: the baby launcher fires one as the truck passes each.
	public List<Transform> babies = new List<Transform>();
	
	public Level(LevelObject levelObj)
	{
		gameObject = new GameObject("Level");
		transform = gameObject.transform;
		
		foreach (TileInfo tile in levelObj.GroundTiles)
		{
			groundTiles.Add(SpawnTile(tile, "ground"));
		}
		if (levelObj.CeilingTiles != null)
		{
			foreach (TileInfo tile in levelObj.CeilingTiles)
			{
				ceilingTiles.Add(SpawnTile(tile, "ceiling"));
			}
		}
		foreach (ObstacleDecoInfo deco in levelObj.Decorations)
		{
			decorations.Add(Spawn(deco.type, "decoration", deco.pos, Quaternion.Euler(deco.rot), deco.scale));
		}
		foreach (ObstacleDecoInfo obs in levelObj.Obstacles)
		{
			obstacles.Add(Spawn(obs.type, "obstacle", obs.pos, Quaternion.Euler(obs.rot), obs.scale));
		}
		foreach (SpecialInfo spec in levelObj.Specials)
		{
			specials.Add(Spawn(spec.type, "special", spec.pos, null, null));
		}
		if (levelObj.Babies != null)
		{
			foreach (Vector3 pos in levelObj.Babies)
			{
				babies.Add(Spawn(babyMarkerPrefabName, "babyMarker", pos, null, null).transform);
			}
		}
		SortBabies();
	}
	
	// Where the ground ends along z.
	public float LevelLength
	{
		get
		{
			float length = 0;
			foreach (GameObject tile in groundTiles)
			{
				GroundTile gt = tile.GetComponent<GroundTile>();
				float end = tile.transform.localPosition.z + (gt != null ? gt.ScaledLength : 0);
				if (end > length)
					length = end;
			}
			return length;
		}
	}
	
	GameObject SpawnTile(TileInfo tile, string tag)
	{
		GameObject go = Spawn(tile.type, tag, tile.pos, null, null);
		Vector3 scale = go.transform.localScale;
		scale.z = tile.zScale;
		go.transform.localScale = scale;
		return go;
	}
	
	// An instance of the named prefab under the level root at the given local pose (the prefab's
	// own rotation and scale where none is given). Without a prefab it is a blank piece with the
	// name, the tag and a collider, so it can still be found, selected and saved.
	GameObject Spawn(string type, string tag, Vector3 pos, Quaternion? rot, Vector3? scale)
	{
		GameObject prefab = Resources.Load(type, typeof(GameObject)) as GameObject;
		GameObject go;
		if (prefab != null)
		{
			go = Object.Instantiate(prefab) as GameObject;
		}
		else
		{
			Debug.LogWarning("Level piece " + type + " has no prefab, using a blank one.");
			go = new GameObject(type);
			go.tag = tag;
			go.AddComponent<BoxCollider>();
			if (tag == "ground" || tag == "ceiling")
				go.AddComponent<GroundTile>();
		}
		Quaternion localRotation = rot.HasValue ? rot.Value : go.transform.localRotation;
		Vector3 localScale = scale.HasValue ? scale.Value : go.transform.localScale;
		go.transform.parent = transform;
		go.transform.localPosition = pos;
		go.transform.localRotation = localRotation;
		go.transform.localScale = localScale;
		return go;
	}
	
	public void SortBabies()
	{
		babies.Sort(delegate(Transform a, Transform b) { return a.position.z.CompareTo(b.position.z); });
	}
	
	public void AddGroundTile(GameObject tile, LevelObject levelObj)
	{
		groundTiles.Add(tile);
		RefreshLevelObjectGroundTiles(levelObj);
	}
	
	public void AddCeilingTile(GameObject tile, LevelObject levelObj)
	{
		ceilingTiles.Add(tile);
		RefreshLevelObjectCeilingTiles(levelObj);
	}
	
	public void AddDecoration(GameObject deco, LevelObject levelObj)
	{
		decorations.Add(deco);
		RefreshLevelObjectDecorations(levelObj);
	}
	
	public void AddObstacle(GameObject obstacle, LevelObject levelObj)
	{
		obstacles.Add(obstacle);
		RefreshLevelObjectObstacles(levelObj);
	}
	
	public void AddSpecial(GameObject special, LevelObject levelObj)
	{
		specials.Add(special);
		RefreshLevelObjectSpecials(levelObj);
	}
	
	public void AddBaby(Transform baby, LevelObject levelObj)
	{
		babies.Add(baby);
		SortBabies();
		RefreshLevelObjectBabies(levelObj);
	}
	
	public void RemoveGroundTile(GameObject tile, LevelObject levelObj)
	{
		groundTiles.Remove(tile);
		RefreshLevelObjectGroundTiles(levelObj);
	}
	
	public void RemoveCeilingTile(GameObject tile, LevelObject levelObj)
	{
		ceilingTiles.Remove(tile);
		RefreshLevelObjectCeilingTiles(levelObj);
	}
	
	public void RemoveDecoration(GameObject deco, LevelObject levelObj)
	{
		decorations.Remove(deco);
		RefreshLevelObjectDecorations(levelObj);
	}
	
	public void RemoveObstacle(GameObject obstacle, LevelObject levelObj)
	{
		obstacles.Remove(obstacle);
		RefreshLevelObjectObstacles(levelObj);
	}
	
	public void RemoveSpecial(GameObject special, LevelObject levelObj)
	{
		specials.Remove(special);
		RefreshLevelObjectSpecials(levelObj);
	}
	
	public void RemoveBaby(Transform baby, LevelObject levelObj)
	{
		babies.Remove(baby);
		RefreshLevelObjectBabies(levelObj);
	}
	
	// The RefreshLevelObject methods rewrite one list of the LevelObject from the scene pieces
	// (type = prefab name without "(Clone)", local pose).
	public void RefreshLevelObjectGroundTiles(LevelObject levelObj)
	{
		levelObj.GroundTiles = TileInfos(groundTiles);
	}
	
	public void RefreshLevelObjectCeilingTiles(LevelObject levelObj)
	{
		levelObj.CeilingTiles = TileInfos(ceilingTiles);
	}
	
	public void RefreshLevelObjectDecorations(LevelObject levelObj)
	{
		levelObj.Decorations = ObstacleDecoInfos(decorations);
	}
	
	public void RefreshLevelObjectObstacles(LevelObject levelObj)
	{
		levelObj.Obstacles = ObstacleDecoInfos(obstacles);
	}
	
	public void RefreshLevelObjectSpecials(LevelObject levelObj)
	{
		List<SpecialInfo> list = new List<SpecialInfo>(specials.Count);
		foreach (GameObject go in specials)
		{
			list.Add(new SpecialInfo(LevelSerializer.CleanName(go.name), go.transform.localPosition));
		}
		levelObj.Specials = list;
	}
	
	public void RefreshLevelObjectBabies(LevelObject levelObj)
	{
		List<Vector3> list = new List<Vector3>(babies.Count);
		foreach (Transform baby in babies)
		{
			list.Add(baby.localPosition);
		}
		levelObj.Babies = list;
	}
	
	static List<TileInfo> TileInfos(List<GameObject> tiles)
	{
		List<TileInfo> list = new List<TileInfo>(tiles.Count);
		foreach (GameObject go in tiles)
		{
			Transform t = go.transform;
			list.Add(new TileInfo(LevelSerializer.CleanName(go.name), t.localPosition, t.localScale.z));
		}
		return list;
	}
	
	static List<ObstacleDecoInfo> ObstacleDecoInfos(List<GameObject> pieces)
	{
		List<ObstacleDecoInfo> list = new List<ObstacleDecoInfo>(pieces.Count);
		foreach (GameObject go in pieces)
		{
			Transform t = go.transform;
			list.Add(new ObstacleDecoInfo(LevelSerializer.CleanName(go.name), t.localPosition, t.localEulerAngles, t.localScale));
		}
		return list;
	}
}
