/*
 * Creates a named game. TextChanged enables the start button only while the typed name passes
 * GameFiles.IsValidGameName. StartGame checks the name again, then creates the game in sandbox or
 * normal mode and switches scenes.
 */
using UnityEngine;

public class NewGameDialog : MonoBehaviour {
    public UnityEngine.UI.InputField nameField;
    public SpriteTextButton startButton;
    public UnityEngine.UI.Toggle sandboxModeToggle;

    // Use this for initialization
    void Start () {
        // Sets the button state for whatever text the field starts with.
        TextChanged();
    }
    
    // Update is called once per frame
    void Update () {
	
    }

    public void StartGame() {
        string name = nameField.text;
        // An invalid name does nothing here, even if the button state is out of date.
        if (!GameFiles.IsValidGameName(name))
            return;
        SceneChangeData.Clear();
        GlobalGameState.GameMode sandboxOrPlay = sandboxModeToggle.isOn ? GlobalGameState.GameMode.Sandbox : GlobalGameState.GameMode.Standard;
        GameFiles.CreateGame(name, sandboxOrPlay);
        Application.LoadLevel("ModeSelectScene");
    }

    public void TextChanged() {
        bool good = GameFiles.IsValidGameName(nameField.text);
        if (good) {
            startButton.Enable();
        }
        else {
            startButton.Disable();
        }
    }
}
