/*
 * Groups a list of levels with a name, unlock points and lock and display flags.
 */
using System.Collections.Generic;

public class Bucket {
	public string name;
	public List<LevelObject> levelObjects;
	public int pointsToUnlock;
	public bool locked = true;
	public bool drawInLevelList = true;
	
	public Bucket(){
	}
}
