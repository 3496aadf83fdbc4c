using UnityEngine;
using System.Collections.Generic;

// The level editor's palette on the HUD: a row of tabs (ground, ceiling, decorations, obstacles,
// specials, babies) and a row of slots with the pieces of the open tab that suit the level's type.
// Pressing a slot picks up a new copy of its piece (LevelEditor.SpawnPrefab), which follows the mouse
// until it is dropped. The palette also holds the button that clears the level back to its type's
// empty source level. Initialize fills the palette for the current level type; it runs at start
// and again when the level's type changes.
public class TabManager : MonoBehaviour
{
	// One piece of the palette: the tab it sits in, its prefab (Resources, the name that levels use)
	// and the level types it is offered for (every type when none are listed).
	[System.Serializable]
	public class PaletteEntry
	{
		public string tab;
		public string prefabName;
		public LevelObject.LevelTypes[] levelTypes;
		
		public PaletteEntry(string tab, string prefabName, params LevelObject.LevelTypes[] levelTypes)
		{
			this.tab = tab;
			this.prefabName = prefabName;
			this.levelTypes = levelTypes;
		}
	}
	
	public static TabManager singleton;
	
	public PaletteEntry[] entries =
	{
		new PaletteEntry("Ground", "ground_flat"),
		new PaletteEntry("Ground", "ground_up"),
		new PaletteEntry("Ground", "ground_down"),
		new PaletteEntry("Ceiling", "cave_ceiling", LevelObject.LevelTypes.underground),
		new PaletteEntry("Decorations", "cactus", LevelObject.LevelTypes.desert),
		new PaletteEntry("Decorations", "rock", LevelObject.LevelTypes.desert),
		new PaletteEntry("Decorations", "crystal", LevelObject.LevelTypes.underground),
		new PaletteEntry("Decorations", "tree", LevelObject.LevelTypes.forest),
		new PaletteEntry("Decorations", "bush", LevelObject.LevelTypes.forest),
		new PaletteEntry("Decorations", "moon_rock", LevelObject.LevelTypes.moon),
		new PaletteEntry("Obstacles", "TNT", LevelObject.LevelTypes.desert, LevelObject.LevelTypes.underground),
		new PaletteEntry("Obstacles", "JumpPlatform", LevelObject.LevelTypes.desert, LevelObject.LevelTypes.moon),
		new PaletteEntry("Obstacles", "FenceBreak", LevelObject.LevelTypes.desert),
		new PaletteEntry("Obstacles", "Elevator", LevelObject.LevelTypes.underground),
		new PaletteEntry("Obstacles", "boulder", LevelObject.LevelTypes.forest, LevelObject.LevelTypes.moon),
		new PaletteEntry("Obstacles", "TeeterTotter", LevelObject.LevelTypes.forest),
		new PaletteEntry("Obstacles", "Quicksand", LevelObject.LevelTypes.forest),
		new PaletteEntry("Specials", "powerupRocket"),
		new PaletteEntry("Specials", "powerupFreezeTime"),
		new PaletteEntry("Specials", "powerupCargoNet"),
		new PaletteEntry("Babies", Level.babyMarkerPrefabName)
	};
	
	// The tab buttons in the order their tabs first appear in entries, and the piece slots; each has
	// a collider on the HUD layer and a TextMesh for its label.
	public Collider[] tabColliders;
	public Collider[] slotColliders;
	public Material activeTabMaterial, inactiveTabMaterial;
	public Collider clearLevelCollider;
	public Camera hudCamera;
	
	List<string> tabNames = new List<string>();
	// Per tab, the prefab names offered for the current level type.
	List<List<string>> tabPieces = new List<List<string>>();
	int currentTab = 0;
	
	void Awake()
	{
		singleton = this;
		foreach (PaletteEntry entry in entries)
		{
			if (!tabNames.Contains(entry.tab))
			{
				tabNames.Add(entry.tab);
				tabPieces.Add(new List<string>());
			}
		}
	}
	
	void Start()
	{
		Initialize();
	}
	
	public void Initialize()
	{
		LevelObject.LevelTypes levelType = GameController.levelObj.LevelType;
		foreach (List<string> pieces in tabPieces)
		{
			pieces.Clear();
		}
		foreach (PaletteEntry entry in entries)
		{
			if (entry.levelTypes.Length == 0 || System.Array.IndexOf(entry.levelTypes, levelType) >= 0)
			{
				tabPieces[tabNames.IndexOf(entry.tab)].Add(entry.prefabName);
			}
		}
		
		// Tabs with nothing for this level type are taken away.
		for (int i = 0; i < tabColliders.Length && i < tabNames.Count; i++)
		{
			tabColliders[i].gameObject.active = tabPieces[i].Count > 0;
			tabColliders[i].GetComponent<TextMesh>().text = tabNames[i];
		}
		
		if (tabPieces[currentTab].Count == 0)
		{
			currentTab = tabPieces.FindIndex(pieces => pieces.Count > 0);
		}
		ShowTab(currentTab);
	}
	
	void ShowTab(int tab)
	{
		currentTab = tab;
		for (int i = 0; i < tabColliders.Length; i++)
		{
			tabColliders[i].renderer.sharedMaterial = (i == tab) ? activeTabMaterial : inactiveTabMaterial;
		}
		
		List<string> pieces = tabPieces[tab];
		for (int i = 0; i < slotColliders.Length; i++)
		{
			slotColliders[i].gameObject.active = i < pieces.Count;
			if (i < pieces.Count)
			{
				slotColliders[i].GetComponent<TextMesh>().text = pieces[i];
			}
		}
	}
	
	void Update()
	{
		LevelEditor editor = LevelEditor.singleton;
		if (!Input.GetMouseButtonDown(0) || !editor.enabled || editor.state != LevelEditor.States.none || GUIDialogs.Singleton.AnyDialogVisible)
		{
			return;
		}
		
		RaycastHit hit;
		if (!Physics.Raycast(hudCamera.ScreenPointToRay(Input.mousePosition), out hit, float.MaxValue, 1 << Layers.hudLayer))
		{
			return;
		}
		
		int tab = System.Array.IndexOf(tabColliders, hit.collider);
		int slot = System.Array.IndexOf(slotColliders, hit.collider);
		if (tab >= 0)
		{
			ShowTab(tab);
		}
		else if (slot >= 0)
		{
			GameObject prefab = Resources.Load(tabPieces[currentTab][slot], typeof(GameObject)) as GameObject;
			if (prefab == null)
			{
				Debug.LogError("No prefab for palette piece " + tabPieces[currentTab][slot]);
				return;
			}
			editor.SpawnPrefab(prefab);
		}
		else if (hit.collider == clearLevelCollider)
		{
			GUIDialogs.Singleton.EnableModalDialog("Clear Level", "Remove every piece and start\nagain from an empty level?", true, editor.ClearLevel, null);
		}
	}
}
