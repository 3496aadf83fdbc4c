/*
 * Keeps a registry of immigrants and a separate list of caught ones, and turns catch and death
 * reports into events, achievements and a slow-motion ending. Awake claims the singleton and picks
 * the sprite-sheet size. Start then gives each child a UV cell and audio index in child order,
 * loads the scream clips and swaps in an alternate material when a PlayerPrefs flag is set. A
 * snuggle toggle reruns the same UV and material pass. When a death leaves no registered immigrant
 * alive, the Fatality coroutine slows time and audio and then shows the death menu.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ImmigrantManager : MonoBehaviour
{
	/// <summary>
	/// Set in Awake; Singleton searches the scene only if it is read before any Awake has run.
	/// </summary>
	private static ImmigrantManager singleton;
	
	const int numPandaCharacters = 9;
	const int numSnuggleCharacters = 9;
	const int numBronyCharacters = 9;
	const int numImmigrantCharacters = 25;
	
	/// <summary>
	/// CheckAllImmigrantsDied scans this list, so an empty registry counts as everyone dead.
	/// </summary>
	List<Immigrant> immigrants = new List<Immigrant>(14);
	/// <summary>
	/// Subset reported caught and not yet dead; a death removes the entry, so its Count reflects
	/// survivors.
	/// </summary>
	List<Immigrant> caughtImmigrants = new List<Immigrant>(14);

	public bool mainMenuImmigrants = false;
	
	/// <summary>
	/// Incremented for each death within 0.2 seconds of the previous one, and reset to zero after
	/// any slower gap.
	/// </summary>
	int rapidDeathComboChain = 0; // to achieve Massacre!
	
	float lastImmigrantDeathTime;
	public float lastCollisionAudioTime;
	
	/// <summary>
	/// The character sheet's cell count: the enabled pack's with Snuggle on, the immigrants' otherwise.
	/// </summary>
	int numberOfImmigrantsInSheet;
	Sequence immigrantSheetSequence;
	int[] immigrantSheetChoices;
	public Material pandaMat;
	public Material bronyMat;
	public Material lumberMat;
	public ImmigrantSounds immigrantSounds;
	public AnimalSounds animalSounds;
	
	AudioClip[] screamClips;
	AudioClip[] babyScreamClips;
	AudioClip[] screamClipsSnuggle;
	AudioClip[] babyScreamClipsSnuggle;
	ElementSequence<AudioClip> screamSequence;
	ElementSequence<AudioClip> babyScreamSequence;
	public static ImmigrantManager Singleton 
	{
		get
		{
			if (singleton == null) singleton = FindObjectOfType(typeof(ImmigrantManager)) as ImmigrantManager;
			return singleton;
		}
	}

	void Awake()
	{
		singleton = this;
		// The sheet size must be set before UVChars runs in Start.
		SetupUVParams();
	}

	void Start () 
	{		
		UVChars();

		if (Utilities.IsGameLevel)
		{
			GameController.singleton.GameEndEvent += new GameController.GameEndHandler(EndGameHandler); // watch for game end message;
		}
		PersistentGameController.Singleton.SnuggleEvent += SnuggleSwitchHandler;
		
		if (immigrantSounds != null)
		{
			screamClips = immigrantSounds.screamClips;
			babyScreamClips = immigrantSounds.babyScreamClips;
		}
		
		if (animalSounds != null)
		{
			screamClipsSnuggle = animalSounds.screamClipsSnuggle;
			babyScreamClipsSnuggle = animalSounds.babyScreamClipsSnuggle;
		}
		
		// Only normal-mode clips get sequences; snuggle clips are indexed directly in
		// PlayRandomScreamClip.
		if (screamClips != null) screamSequence = new ElementSequence<AudioClip>(screamClips);
		if (babyScreamClips != null) babyScreamSequence = new ElementSequence<AudioClip>(babyScreamClips);
		DetermineIfUseDlcCharacters();
	}
	
	/// <summary>
	/// The flags are tested in order, so only the first one set to 1 applies; each registered
	/// immigrant's child named simplePlane gets the new material and scale.
	/// </summary>
	void DetermineIfUseDlcCharacters() // switch to dlc characters if using dlc
	{
		if (PlayerPrefs.GetInt("enabledDlcCharacters1") == 1)
		{
			foreach (Immigrant immigrant in AllImmigrants)
			{
				Transform m = immigrant.transform.FindChild("simplePlane");
				m.renderer.material = pandaMat;
			}
		}
		else if (PlayerPrefs.GetInt("enabledDlcCharactersBrony") == 1)
		{
			foreach (Immigrant immigrant in AllImmigrants)
			{
				Transform m = immigrant.transform.FindChild("simplePlane");
				m.renderer.material = bronyMat;
				Vector3 s = m.localScale;
				s.x = 7.656f;
				m.localScale = s;
			}
		}
		else if (PlayerPrefs.GetInt("enabledDlcJackLumber") == 1)
		{
			foreach (Immigrant immigrant in AllImmigrants)
			{
				Transform m = immigrant.transform.FindChild("simplePlane");
				m.renderer.material = lumberMat;
				Vector3 s = m.localScale;
				s.x = 7.656f;
				// Per-character overrides keyed by the audio index from UVChars; unlisted indexes
				// keep the default width set above.
				switch (immigrant.audioIdx)
				{
					case 0: s.x = 6f; break;
					case 2: s.x = 7.5f; s.z = 9f; break;
					case 4: s.x = 5.5f; s.z = 8f; break;
					case 5: s.x = 7f; s.z = 8f; break;
					case 7: s.x = 5f; s.z = 6.5f; break;
					case 8: s.x = 6.5f; break;
				}
				m.localScale = s;
			}
		}
	}
	
	void SetupUVParams()
	{
		if (Options.SnuggleEnabled) 
		{
			if (PlayerPrefs.GetInt("enabledDlcCharacters1") == 1)
			{
				numberOfImmigrantsInSheet = numPandaCharacters;
			}
			else if (PlayerPrefs.GetInt("enabledDlcCharactersBrony") == 1)
			{
				numberOfImmigrantsInSheet = numBronyCharacters;
			}
			else
			{
			numberOfImmigrantsInSheet = numSnuggleCharacters;
			}
		}
		else
		{
			numberOfImmigrantsInSheet = numImmigrantCharacters;
		}
	}
	
	void UVChars()
	{
		int immigrantIdx = 0;
		
		// Baby children are skipped, so the index counts only non-baby children in hierarchy
		// order: children A, Baby, B get cells 0 and 1.
		foreach (Transform child in transform)
		{
			if (child.GetComponent<Baby>() != null) continue;
			
			int uvNum = immigrantIdx;
			WorldUVMesh.SetUVRange(child.GetComponentInChildren<MeshFilter>().mesh, uvNum, numberOfImmigrantsInSheet);
			Immigrant imm = child.GetComponent<Immigrant>();
			if (imm) imm.audioIdx = immigrantIdx;
			immigrantIdx++;
			
		}
	}
	
	void ResetCharUVs()
	{
		foreach (Transform child in transform)
		{	
			// Every child, babies included, is set back to a single full-sheet cell before UVChars
			// reslices.
			WorldUVMesh.SetUVRange(child.GetComponentInChildren<MeshFilter>().mesh, 0, 1);
		}
	}
	
	void SnuggleSwitchHandler()
	{
		// The order matters: the sheet size is recomputed before UVChars reslices, and the
		// material swap comes last.
		ResetCharUVs();
		SetupUVParams();
		UVChars();
		DetermineIfUseDlcCharacters();
	}
	
	public void RegisterImmigrant(Immigrant immigrant)
	{	
		// Duplicates are ignored, so registering twice is harmless.
		if (immigrants.Contains(immigrant)) return;
		immigrants.Add(immigrant);
	}
	
	public void ImmigrantDied(Immigrant immigrant)
	{
		// Nine deaths 0.1 s apart push the chain from 0 to 8, enough for Massacre if the last one
		// leaves no one alive.
		float deathDelay = Time.time - lastImmigrantDeathTime;
		if (deathDelay < 0.2f)
		{
			rapidDeathComboChain++;
		}
		else
		{
			rapidDeathComboChain = 0;
		}
		
		// The entry is removed before listeners hear, so CaughtImmigrantCount already excludes it.
		if (caughtImmigrants.Contains(immigrant)) 
		{
			caughtImmigrants.Remove(immigrant);
			if (CaughtImmigrantDiedEvent != null) CaughtImmigrantDiedEvent(immigrant);
		}
		
		if (ImmigrantDiedEvent != null) ImmigrantDiedEvent(immigrant);
		
		// The combo is judged before lastImmigrantDeathTime is updated at the end.
		if (CheckAllImmigrantsDied())
		{
			
			if (rapidDeathComboChain >= 8)
            {
                Achievement.singleton.EarnAchievement(AchievementTypes.massacreAchievement, 1);
            }
			
			StartCoroutine(Fatality(immigrant));
		}
			
		lastImmigrantDeathTime = Time.time;
	}
	
	/// <summary>
	/// Disables input and pausing, points the truck camera at the last immigrant to die, swings the
	/// camera offset and winds time down before showing the death menu.
	/// </summary>
	IEnumerator Fatality(Immigrant immigrant)
	{
		GameGUIController.singleton.GenericInputEnabled = false;
		GameController.singleton.ToggleGameEventsAndPausing(false);
		
		TruckCamera truckCam = Camera.main.GetComponent<TruckCamera>();
		Transform initialTarget = truckCam.target;
		Vector3 initialOffset = truckCam.offset;
		truckCam.target = immigrant.transform;
		SlowAllAudio.singleton.StartCoroutine(SlowAllAudio.singleton.SlowAudio(0.4f));
		while (true)
		{
			Vector3 offset = truckCam.offset;
			offset.x = Mathf.Lerp(offset.x, 30, 0.1f);
			offset.z = 0f;
			truckCam.offset = offset;
			// Subtracts the frame's delta from the current time scale; the loop ends only once
			// Time.timeScale is below 0.1.
			TimeScaler.ChangeTimeScale(Time.timeScale - Time.deltaTime);
			if (Time.timeScale  < 0.1f) break;
			yield return null;
		}
		
		// The camera is restored only in the level editor; in game levels it stays on the
		// immigrant.
		if (Utilities.IsLevelEditor)
		{
			truckCam.target = initialTarget;
			truckCam.offset = initialOffset;
		}
		
		GameController.singleton.ShowDeathMenu();
		
		GUIController.sharedInstance.GenericInputEnabled = true;
		yield break;
	}
	
	bool CheckAllImmigrantsDied()
	{
		foreach (Immigrant imm in immigrants)
		{
			if (imm.alive) return false;
		}
		return true;
	}

	public void ImmigrantCaught(Immigrant immigrant, bool forceCaught)
	{
		// Dead immigrants are ignored unless forceCaught is set.
		if (!forceCaught && !immigrant.alive) return;
		
		bool alreadyCaught = caughtImmigrants.Contains(immigrant);

		if (!alreadyCaught)
		{
			caughtImmigrants.Add(immigrant);
			// The baby achievement and text fire only on the first catch.
			if (immigrant.GetType() == typeof(Baby))
			{
				Achievement.singleton.EarnAchievement(AchievementTypes.fuzzyCatchAchievement, 1, AchievementSaveStyles.Additive);
				Score.singleton.ShowBabyText();
			}
			
		}
		// Raised on repeat catches too, with alreadyCaught telling listeners which case it is.
		if (ImmigrantCaughtEvent != null) ImmigrantCaughtEvent(immigrant, alreadyCaught);	
	}
	
	public void RemoveImmigrant(Immigrant immigrant)
	{
		// Removes the immigrant from the registry only; a caught entry stays in the caught list.
		if (!immigrants.Contains(immigrant)) return;
		immigrants.Remove(immigrant);
	}
	
	public void PlayRandomScreamClip(Immigrant immigrant)
	{	
		AudioClip clip;
		bool randomizePitch = false;
        bool bronyEnabled = PlayerPrefs.GetInt("enabledDlcCharactersBrony") == 1;
		// In Snuggle mode, babies and all brony characters use the first baby snuggle clip, while
		// others index screamClipsSnuggle by audioIdx. Pitch is randomized between 0.9 and 1.5 for
		// indexes 0, 1 and 3, whichever clip is chosen.
		if (Options.SnuggleEnabled) 
		{
			if (immigrant.GetType() == typeof(Baby))
			{
				clip = babyScreamClipsSnuggle[0];
			}
			else if (bronyEnabled)
			{
				clip = babyScreamClipsSnuggle[0];
			}
			else
			{
				clip = screamClipsSnuggle[immigrant.audioIdx];
			}
			
			if(immigrant.audioIdx == 0 || immigrant.audioIdx == 1 || immigrant.audioIdx == 3)
			{
				randomizePitch = true;
			}
			else
			{
				randomizePitch = false;
			}
		}
		else 
		{
			// Normal mode cycles through the sequences built in Start.
			if (immigrant.GetType() == typeof(Baby))
			{
				clip = babyScreamSequence.GetNext();
			}
			else
			{
				clip = screamSequence.GetNext();
			}
		}
		
		if(randomizePitch)
		{
			float randPitch = UnityEngine.Random.Range(0.9f,1.5f);
			AudioManager.Singleton.Play(clip, 1f, randPitch);
		}
		else
		{
			AudioManager.Singleton.Play(clip);
		}
	}
	
	void EndGameHandler()
	{
        // Deaths remove entries from the caught list, so this counts caught immigrants still alive
        // at game end.
        if (CaughtImmigrantCount >= 12)
        {
            Achievement.singleton.EarnAchievement(AchievementTypes.fuzzyRun, CaughtImmigrantCount);
        }
    }

	public Immigrant[] AllImmigrants
	{
		get
		{
			// ToArray returns a fresh array, while CaughtImmigrantsList below returns the live
			// list, so changes made through it alter caught tracking.
			return immigrants.ToArray();
		}
	}
	
	public Immigrant[] CaughtImmigrants
	{
		get
		{
			return caughtImmigrants.ToArray();
		}
	}
	
	public List<Immigrant> CaughtImmigrantsList
	{
		get 
		{
			return caughtImmigrants;
		}
	}
	
	public int CaughtImmigrantCount
	{
		get
		{
			return caughtImmigrants.Count;
		}
	}
	
	public delegate void ImmigrantCaughtHandler(Immigrant immigrant, bool immigrantAlreadyCaught);
	public event ImmigrantCaughtHandler ImmigrantCaughtEvent;
	
	public delegate void ImmigrantDiedHandler(Immigrant immigrant);
	public event ImmigrantDiedHandler ImmigrantDiedEvent;	// any immigrant
	public event ImmigrantDiedHandler CaughtImmigrantDiedEvent; // only caught immigrants
	
	void OnDestroy()
	{
		// Unsubscribing is skipped when the controller is already gone.
		if (Utilities.IsGameLevel && GameController.singleton != null)
		{
			GameController.singleton.GameEndEvent -= new GameController.GameEndHandler(EndGameHandler); // watch for game end message;
		}
		if (PersistentGameController.singleton != null)
		{
			PersistentGameController.singleton.SnuggleEvent -= SnuggleSwitchHandler;
		}
	}
}
