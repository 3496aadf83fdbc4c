/*
 * Handles the menu scene's GUI. Awake registers it as both the singleton and the shared instance.
 * Start subscribes to SnuggleEvent before Init, and OnDestroy unsubscribes. Each screen change
 * turns the level-select glow animation and the level list's input and drawing on for
 * "levelselect" only, and off for every other screen.
 */
using UnityEngine;

public class MenuGUIController : GUIController {

    public static MenuGUIController singleton;

    private void Awake() {
        singleton = this;
        sharedInstance = this;

    }

    private void Start() {
        PersistentGameController.Singleton.SnuggleEvent += SnuggleSwitchHandler;
        Init();
    }

    private void OnDestroy() {
        if (PersistentGameController.singleton != null) {
            PersistentGameController.singleton.SnuggleEvent -= SnuggleSwitchHandler;
        }
    }

    private void SnuggleSwitchHandler() {
        // When Snuggle is enabled, the legalimmigration screen is replaced by start.
        if (Options.SnuggleEnabled && currentScreen.name == "legalimmigration") {
            GoToScreen("start");
        }
    }

    public override void GoToScreen(string screenName) {
        base.GoToScreen(screenName);
        if (screenName == "levelselect") {
            LevelSelect.Singleton.playButtonGlowAnimation.Play();
            LevelSelect.Singleton.SnuggleSwitchHandler();
            LevelList.instance.InputEnabled = true;
            LevelList.instance.Draw = true;
        } else {
            LevelSelect.Singleton.playButtonGlowAnimation.Stop();
            LevelList.instance.InputEnabled = false;
            LevelList.instance.Draw = false;
        }
    }

}
