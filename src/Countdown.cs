/*
 * Runs the start-of-level countdown. Input is blocked, and each number prefab is animated one
 * second apart with a beep. Then input is re-enabled, the optional level timer is started and the
 * go prefab is shown. Outside game levels the component removes itself, and the Tutorial level
 * skips straight to enabling input and starting the timer.
 */
using UnityEngine;
using System.Collections;

public class Countdown : MonoBehaviour {

    public GameObject[] countdownNumberPrefabs;
    public GameObject goPrefab;

    // if this is specified, the countdown is started by the level timer
    public LevelTimer levelTimer;

    public AudioClip beep1;
    public AudioClip beep2;

    void Start()
    {
        // only do countdown in a level
        if(Utilities.IsGameLevel) {
            StartCountdown();
        } else {
            Destroy(this);
        }
    }

    public void StartCountdown() {
        // tutorial level does not need a countdown.
        if (GameController.levelObj != null &&  GameController.levelObj.Name == "Tutorial")
        {
            GameInput.singleton.inputEnabled = true;
            if (levelTimer)
            {
                levelTimer.StartTimer(true);
            }
            Destroy(this);
            return;
        }

        StartCoroutine(Begin());
    }

    IEnumerator Begin()
    {
        GameInput.singleton.inputEnabled = false;

        yield return new WaitForSeconds(0.2f);

        for (int i = 0; i < countdownNumberPrefabs.Length; i++)
        {
            AudioManager.Singleton.Play(beep1);
            StartCoroutine(ShowPlane(countdownNumberPrefabs[i]));
            // With three number prefabs, input returns about 3.2 seconds after Begin starts.
            yield return new WaitForSeconds(1);
        }

        GameInput.singleton.inputEnabled = true;
        if (levelTimer)
        {
            levelTimer.StartTimer(true);
        }

        AudioManager.Singleton.Play(beep2);
        StartCoroutine(ShowPlane(goPrefab));

        Destroy(this.gameObject, 2);
    }

    IEnumerator ShowPlane(GameObject plane)
    {
        plane.animation.Play();
        yield return new WaitForSeconds(0.8f);
        // The destroy is delayed, so each plane disappears about 2.8 seconds after its animation
        // starts.
        Destroy(plane, 2);
    }
}
