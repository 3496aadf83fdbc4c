/*
 * Runs the loader scene: Awake logs the resolution, sets a 60 fps target and increments a launch
 * counter kept in PlayerPrefs. Start then plays a timed sequence: a sound at 0.6 s, the emitter
 * stops at 1.5 s, and the main menu loads one second later. A left click loads the menu at once.
 */
using System.Collections;
using UnityEngine;

public class LoaderSceneManager : MonoBehaviour {

    private const int limitedNumLaunches = 25;

    public ParticleEmitter emitter;

    private int numTimesLaunched;

    public event System.Action LoadingMainMenuEvent;

    private void Awake () {
        Debug.Log(string.Format("Rez set to: {0}x{1}", ScreenEx.width, ScreenEx.height));
        Application.targetFrameRate = 60;
        // The stored default is 0, so the first launch records 1.
        numTimesLaunched = PlayerPrefs.GetInt("numTimesLaunched", 0) + 1;
        PlayerPrefs.SetInt("numTimesLaunched", numTimesLaunched);
    }
	
    private IEnumerator Start() {
        StartCoroutine(LatePop());
        yield return new WaitForSeconds(1.5f);
        emitter.emit = false;
        yield return new WaitForSeconds(1f);
        LoadMainMenu();
    }
	
    private IEnumerator LatePop () {
        yield return new WaitForSeconds(0.6f);
        audio.Play();
    }

    private void Update() {
        // allow user to skip by clicking
        if (Input.GetMouseButtonDown(0)) {
            LoadMainMenu();
        }
    }

    private void LoadMainMenu() {
        if (LoadingMainMenuEvent != null) {
            LoadingMainMenuEvent();
        }
        ApplicationEx.LoadLevel("MainMenu", 0.25f);
    }
	
}
