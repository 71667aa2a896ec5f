/*
 * Drives the start screens through TestGame and UIDriver, stepping engine frames by hand so that
 * scene loads and UI changes take effect before each assertion. Each test begins with
 * TestGame.Start, which resets the engine and points HOME at a new temporary folder, so games
 * saved by one test are not seen by another. Tests that need saved games create them through
 * GameFiles before loading the menu, so the menu finds them on disk.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The start: title screen, new game, load game, resume and quit, through the host's scenes.
[Collection("Engine")]
public class StartTests {
	/// <summary>
	/// Finds the button by object name, so the named button must exist in the current scene.
	/// </summary>
	static bool Interactable(string name) { return GameObject.Find(name).GetComponent<Button>().interactable; }

	[Fact]
	public void TitlePromptAppearsAfterItsDelayAndAnyKeyOpensTheMenu() {
		TestGame.Start("TitleScene");
		var prompt = Object.FindObjectOfType<TitleScreen>().anyKeyPrompt;
		Assert.False(prompt.activeSelf);
		TestGame.Frames(30 * 21);
		Assert.True(prompt.activeSelf);
		// Space is held for one frame and released; the scene name is checked two frames after the
		// release.
		Input.SetKey(KeyCode.Space, true);
		TestGame.Frames(1);
		Input.SetKey(KeyCode.Space, false);
		TestGame.Frames(2);
		Assert.Equal("MenuScene", Application.loadedLevelName);
	}

	[Fact]
	public void NewGameNeedsAValidUnusedNameAndCreatesTheGame() {
		TestGame.Start("MenuScene");
		UIDriver.Press("NewGameButton");
		TestGame.Frames(1);
		// An empty name, a name with a slash and a name starting with a dot must each leave Start
		// disabled.
		foreach (string bad in new[] { "", "a/b", ".hidden" }) {
			UIDriver.Enter("NameField", bad);
			Assert.False(Interactable("StartButton"));
		}
		UIDriver.Enter("NameField", "Alpha");
		Assert.True(Interactable("StartButton"));
		UIDriver.Press("SandboxToggle");
		UIDriver.Press("StartButton");
		TestGame.Frames(2);
		Assert.Equal("ModeSelectScene", Application.loadedLevelName);
		Assert.True(File.Exists(Path.Combine(FileUtils.GameDataFolder("Alpha"), "gamedata.grfon")));
		Assert.True(GlobalGameState.IsSandbox());

		// Alpha's folder is still on disk when the menu is loaded again, so the same name now
		// counts as used and Start must stay disabled.
		TestGame.Load("MenuScene");
		UIDriver.Press("NewGameButton");
		TestGame.Frames(1);
		UIDriver.Enter("NameField", "Alpha");
		Assert.False(Interactable("StartButton"));
	}

	[Fact]
	public void LoadGameListsSavedGamesAndLoadsTheChosenOne() {
		TestGame.Start();
		GameFiles.CreateGame("One", GlobalGameState.GameMode.Standard);
		GameFiles.CreateGame("Two", GlobalGameState.GameMode.Standard);
		TestGame.Load("MenuScene");
		UIDriver.Press("LoadGameButton");
		TestGame.Frames(1);
		// No Load button is found until a row has been selected.
		Assert.False(GameObject.Find("LoadButton") != null);
		Assert.NotNull(GameObject.Find("row 0: One"));
		Assert.Equal(2 * 30f, GameObject.Find("LoadGameDialog/Content").GetComponent<RectTransform>().sizeDelta.y);	// two whole rows
		UIDriver.Press("row 0: One");
		TestGame.Frames(1);
		UIDriver.Press("LoadButton");
		TestGame.Frames(2);
		Assert.Equal("ModeSelectScene", Application.loadedLevelName);
		Assert.Equal("One", GameFiles.current);
	}

	[Fact]
	public void ResumeOffersTheLastGameUnlessItWasDeleted() {
		TestGame.Start();
		GameFiles.CreateGame("Last", GlobalGameState.GameMode.Standard);
		TestGame.Load("MenuScene");
		Assert.Equal("Last", GameObject.Find("CurGameName").GetComponent<Text>().text);
		UIDriver.Press("ResumeButton");
		TestGame.Frames(2);
		Assert.Equal("ModeSelectScene", Application.loadedLevelName);

		// The folder is deleted with everything in it, so when the menu loads again it has no last
		// game to offer.
		Directory.Delete(FileUtils.GameDataFolder("Last"), true);
		TestGame.Load("MenuScene");
		Assert.Equal("(no game in progress)", GameObject.Find("CurGameName").GetComponent<Text>().text);
		Assert.False(Interactable("ResumeButton"));
	}

	[Fact]
	public void MenuConsoleShowsCollidersAndAnswersTheNextCommand() {
		TestGame.Start("MenuScene");
		Input.SetKey(KeyCode.F3, true);
		TestGame.Frames(1);
		Input.SetKey(KeyCode.F3, false);
		foreach (string line in new[] { "show collisions\n", "version\n" }) {
			Input.TypeText(line);
			TestGame.Frames(2);
		}
		var output = Object.FindObjectOfType<CommandConsole>().output;
		Assert.Contains("Building colliders shown", output);
		Assert.Equal(output[0], output.Last());		// `version` prints the name and version the console opened with
	}

	[Fact]
	public void QuitAsksForConfirmation() {
		TestGame.Start("MenuScene");
		// The first click must only bring up the confirmation, whose controls are read from
		// ScreenRecord.
		Click(30, 20);
		Assert.False(Application.quitRequested);
		Assert.Contains(ScreenRecord.controls, c => c.text.Contains("Are you sure"));
		var quit = ScreenRecord.controls.First(c => c.kind == "Button" && c.text == "Quit");
		Click(quit.rect.center.x, quit.rect.center.y);
		Assert.True(Application.quitRequested);
		// The flag is static engine state, and tests in this collection share it one after
		// another, so it is cleared here before the next test.
		Application.quitRequested = false;
	}
	/// <summary>
	/// TestGame.Click presses and releases the left button over two frames.
	/// </summary>
	static void Click(float x, float y) { TestGame.Click(x, y); }
}
