/*
 * Runs the title screen. Awake runs tests, moves old data into the default game, applies
 * preferences and keeps the theme music alive across scenes. The first Update starts the mod
 * manager. The key prompt appears after promptDelay seconds, and the first key or mouse press fires
 * onAnyKey.
 */
using UnityEngine;
using UnityEngine.Events;

// script used for the title screen until user presses any key, etc...
public class TitleScreen : MonoBehaviour {
    public GameObject anyKeyPrompt;
    public float promptDelay = 20;
    public UnityEvent onAnyKey;

    bool initedMods;
    bool anyKeyFired;

    void Awake() {
        // Run unit tests
        VectorExtensions.RunUnitTests();

        GameFiles.MoveOldDataIntoDefaultGame();
        OptionsScreen.LoadAndApplyPrefs();

        //keep the intro music playing into the next scene
        var theme = GameObject.Find("Theme Song");
        // Without this, loading the next scene would destroy the object and stop the music.
        DontDestroyOnLoad(theme);
    }

    void Update() {
        // Mod setup waits for the first frame and happens only once.
        if (!initedMods) {
            ModManager.Init();
            initedMods = true;
        }

        if ((Time.timeSinceLevelLoad >= promptDelay) && (anyKeyPrompt != null)) {
            anyKeyPrompt.SetActive(true);
        }
    }

    void OnGUI() {
        // Both a key press and a mouse press count as "any key". One press sends several key events
        // (key code, character, repeats), so it fires only once.
        if (!anyKeyFired && (Event.current.type == EventType.KeyDown || Event.current.type == EventType.MouseDown)) {
            anyKeyFired = true;
            onAnyKey.Invoke();
        }
    }
}
