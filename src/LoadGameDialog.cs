/*
 * Lists every saved game as a row, using the ListSelectionDialog base class. StartGame reads the
 * chosen row's name from its Text, loads that game and switches to the mode-select scene. With
 * nothing selected it does nothing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LoadGameDialog : ListSelectionDialog {
    public void StartGame() {
        GameObject selected = SelectedRowObject();
        if (selected == null)
            return;     // nothing selected
        // The name is read back from the Text that LoadRowIntoUI filled.
        string name = selected.GetComponentInChildren<UnityEngine.UI.Text>().text;
        SceneChangeData.Clear();
        GameFiles.LoadGame(name);
        Application.LoadLevel("ModeSelectScene");
    }

    protected override System.Collections.IEnumerable LoadRowData() {
        return GameFiles.AllGames();
    }

    protected override void LoadRowIntoUI(System.Collections.IEnumerable rowData, int index, GameObject rowUI) {
        // rowData is what LoadRowData returned; it is expected to be the List<string> of game
        // names, indexed by row.
        List<string> gamesList = rowData as List<string>;
        rowUI.name += ": " + gamesList[index];     // suffix game name for support/debugging
        var textCtrl = rowUI.GetComponentInChildren<UnityEngine.UI.Text>();
        textCtrl.text = gamesList[index];
    }
}
