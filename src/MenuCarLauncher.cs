/*
 * Launches the menu car and its passenger rigidbodies when Throw runs as a coroutine, then plays
 * passenger and truck sounds, raises the flag and slows time until it pauses. Passenger clips come
 * from the animal or immigrant set according to Options.SnuggleEnabled, and are refreshed whenever
 * the persistent controller raises SnuggleEvent. Awake publishes the instance through the static
 * singleton, which OnDestroy clears only if it still points here. After RemoveObjects has
 * destroyed the car, passengers and flag, Throw returns immediately.
 */
using System.Collections;
using UnityEngine;

public class MenuCarLauncher : MonoBehaviour {

    public Rigidbody car;
    public float carForce;
    public Rigidbody[] immigrants;
    public float immigrantForce;
    public GameObject flag;
    private AudioClip[] passengerClips;
    public AudioClip truckJumpSound;
    private Vector3 flagEndPos;
    public Camera cam;
    public ParticleEmitter exhaustEmitter;
    public AudioClips immigrantAudioClips;
    public AudioClips animalAudioClips;
    private bool objectsRemoved = false;

    public static MenuCarLauncher singleton;

    private void Awake() {
        singleton = this;
    }

    private void Start() {
        flagEndPos = flag.transform.position;
        // The flag target is 14 units above its starting point; Throw moves the flag there with
        // iTween.
        flagEndPos.y += 14;
        passengerClips = Options.SnuggleEnabled ? animalAudioClips.clips : immigrantAudioClips.clips;

        PersistentGameController.Singleton.SnuggleEvent += SnuggleEventHandler;
    }

    private void OnDestroy() {
        if (singleton == this) {
            singleton = null;
        } 
        if (PersistentGameController.singleton != null) {
            PersistentGameController.singleton.SnuggleEvent -= SnuggleEventHandler;
        }
    }

    private void SnuggleEventHandler() {
        passengerClips = Options.SnuggleEnabled ? animalAudioClips.clips : immigrantAudioClips.clips;
    }

    public IEnumerator Throw() {

        // HACK
        if (objectsRemoved) {
            yield break;
        }

        cam.enabled = true;

        exhaustEmitter.enabled = true;

        // HUGE HACK
        Vector3 forceDir;
        Vector3 forcePos;
        // Outside GameLevel the push goes along +x and upward. In GameLevel it goes upward and
        // along -z, applied 20 units above and 50 units ahead in z of the car.
        if (Application.loadedLevelName != "GameLevel") {
            forceDir = new Vector3(carForce, carForce*1.2f, 0);
            forcePos = new Vector3(50, 0, -10) + new Vector3(Random.Range(-2f, 1f), 0, 0);
        } else {
            forceDir = new Vector3(0, carForce*1.2f, -carForce);
            forcePos = car.transform.position + new Vector3(0, 20, 50);
        }
        car.AddForceAtPosition(forceDir, forcePos);
        foreach (Rigidbody immigrant in immigrants) {
            if (Application.loadedLevelName != "GameLevel") {
                immigrant.AddForceAtPosition(new Vector3(immigrantForce, immigrantForce*1.2f, 0), immigrant.position + new Vector3(Random.Range(-1f, 1f), 0, 0));
            } else {
                immigrant.AddForceAtPosition(new Vector3(0, immigrantForce*1.2f, -immigrantForce), immigrant.position + new Vector3(Random.Range(-1f, 1f), 0, 0));
            }
        }

        // Draws two clip indices from a sequence sized to the clip count: one plays at launch, the
        // other after the 0.7 s wait.
        Sequence soundSequence = new Sequence(passengerClips.Length);

        int sound1 = soundSequence.GetNext();
        int sound2 = soundSequence.GetNext();
        AudioManager.Singleton.Play(passengerClips[sound1]);
        AudioManager.Singleton.Play(truckJumpSound);
        yield return new WaitForSeconds(0.7f);

        iTween.MoveTo(flag, flagEndPos, 0.6f);

        AudioManager.Singleton.Play(passengerClips[sound2]);

        yield return StartCoroutine(SlowTime());

    }

    private IEnumerator SlowTime() {
        while (Time.timeScale > 0.02f) {
            // The physics step scales with timeScale: at 0.5 it is 0.025 * 0.5 = 0.0125, and a
            // zero timeScale gives zero.
            Time.fixedDeltaTime = Mathf.Approximately(0, Time.timeScale) ? 0 : 0.025f/(1f/Time.timeScale);
            // deltaTime is itself scaled, so the decrease slows as time slows; the loop ends at
            // 0.02 or below.
            Time.timeScale -= 4*Time.deltaTime;
            yield return null;
        }
        TimeScaler.Pause();
    }

    public void RemoveObjects() {
        if (objectsRemoved) return;
        Destroy(car.gameObject);
        foreach (Rigidbody r in immigrants) {
            Destroy(r.gameObject);
        }
        Destroy(flag);
        objectsRemoved = true;
    }

}
