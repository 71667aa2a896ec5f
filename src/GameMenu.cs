/*
 * Shows the last game played and lets it be resumed. The resume button is disabled when there is
 * no last name or that game is no longer among the saved games.
 */
using UnityEngine;

public class GameMenu : MonoBehaviour {
    public SpriteTextButton curGameButton;
    public UnityEngine.UI.Text curGameNameText;

    // Use this for initialization
    void Start () {
        string name = GameFiles.GetLastGameName();
        // A name that is recorded but no longer in AllGames (e.g. a deleted game) is treated as no
        // game.
        if (string.IsNullOrEmpty(name) || !GameFiles.AllGames().Contains(name)) {
            curGameButton.Disable();
            curGameNameText.text = "(no game in progress)";
        }
        else {
            curGameButton.Enable();
            curGameNameText.text = name;
        }
    }
    
    // Update is called once per frame
    void Update () {

    }

    /// <summary>
    /// Loads whatever name is recorded. It relies on Start having disabled the button when that
    /// name is not a valid saved game.
    /// </summary>
    public void ResumeLastGame() {
        GameFiles.LoadGame(GameFiles.GetLastGameName());
        Application.LoadLevel("ModeSelectScene");
    }
}
