using System.Collections.Generic;
using UnityEngine;

// This is the trigger that is inside the car. It detects how much
// stuff you're carrying.
public class CargoTrigger : MonoBehaviour
{
    // list of immigrants that are in the car cargo at a given time
    private List<Immigrant> inCargoImmigrants;
	
	public int InCargoImmigrantCount { get { return inCargoImmigrants.Count; } }
	
	void Awake() {
		inCargoImmigrants = new List<Immigrant>(12);
	}
	
	void Start() {
		
		if(Utilities.IsLevelEditor) {
			LevelEditor.singleton.LevelEditorModeChanged += HandleLevelEditorModeChanged;
			
		}
		
	}
	
	void HandleLevelEditorModeChanged(bool editModeEntered) {
		
		if(editModeEntered) {
			ForceEnterCargo();
		}
		
	}
	
	void OnDestroy() {
		if(Utilities.IsLevelEditor && LevelEditor.singleton != null) {
			
			LevelEditor.singleton.LevelEditorModeChanged -= HandleLevelEditorModeChanged;
		}
	}

	// handler for exiting the car cargo area
	void OnTriggerExit(Collider col)
    {
		if(!GameController.singleton.gameEventsEnabled) {
			return;
		}
		
        if (col.gameObject.layer == Layers.immigrantLayer)
        {
            Immigrant immigrant = col.GetComponent<Immigrant>();
			
			if(!immigrant.alive) {
				return;
			}
			
            immigrant.ToggleInCargoPhysics(false);

            inCargoImmigrants.Remove(immigrant); // remove immigrant from list
        }
    }
	
	// handler for entering the car cargo area
    void OnTriggerEnter(Collider col)
    {
		if(!GameController.singleton.gameEventsEnabled) {
			return;
		}
		
        if (col.gameObject.layer == Layers.immigrantLayer) // Enter immigrants
        {
            Immigrant immigrant = col.GetComponent<Immigrant>();
			
			immigrant.alive = true;
			
            // use immigrant manager to catch the immigrant
            ImmigrantManager.Singleton.ImmigrantCaught(immigrant, false);
			
            immigrant.ToggleInCargoPhysics(true);
           
            if (!inCargoImmigrants.Contains(immigrant))
            {
                inCargoImmigrants.Add(immigrant);
            }
        }

    }

    void ForceEnterCargo()
    {
        // remove immigrant from the road
        foreach (Immigrant immigrant in ImmigrantManager.Singleton.AllImmigrants)
        {
			if(immigrant.GetType() == typeof(Baby)) {
				continue; // skip babies
			}
				
            ImmigrantManager.Singleton.ImmigrantCaught(immigrant, true); // force catch

            immigrant.timeLeftCargo = float.MaxValue; // immigrant will never exit cargo, on purpose
            immigrant.ToggleInCargoPhysics(true);

            if (!inCargoImmigrants.Contains(immigrant))
            {
                inCargoImmigrants.Add(immigrant);
            }
        }
    }
}
