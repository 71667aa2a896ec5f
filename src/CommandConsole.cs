/*
 * An in-game debug console that F3 shows or hides, drawn with Unity's immediate-mode GUI on every
 * OnGUI pass: a title tab, the output history with the newest line at the bottom, and a text
 * field. Pressing Enter in the focused field echoes the input in color and passes it to
 * HandleCommand, which matches a prefix or a whole command and calls one handler. Handlers act on
 * the colony held by ManageSceneGlobals, on CityGlobals.instance (checked for null by the
 * city-only commands), or on global game state, and report through Print into the shared output
 * list. Keyboard focus returns to the field through a short delayed Invoke that sets a flag for a
 * later GUI pass.
 */
using System.Collections.Generic;
using UnityEngine;
using Vectrosity;

/*
 * console/debug commands:
 * 
 * addcash [amount] -- add cash to the current colony (if no colony, warn & do nothing)
 * 
 * build {object} -- build object (if not city mode, warn)
 * cause [crime | fire | breach] -- triggers a random emergency (if not a city mode, warn)
 * 
 * debiggen -- reset size of characters
 * 
 * embiggen [value]  -- x times normal size
 * 
 * exit -- close the console
 * 
 * foo -- consider event
 * 
 * hide {object} -- hide object
 * 
 * place {object}
 * 
 * set co2=[percent]  -- set co₂
 * set light=[percent]  -- set light level
 * set unspentxp=[int]  -- set amount of unspent XP
 * 
 * show {object}  -- show object
 * show collisions -- show building collision volumes
 * 
 * vers | version -- print version
 * vers vectrosity | version vectrosity -- print Vectrosity version
 */

public class CommandConsole : MonoBehaviour
{
	public GameObject coordinatePrinter;	// For debugging movement precision.  Set in Unity editor.
	/// <summary>
	/// Start overwrites y so the frame sits on the bottom edge of the screen, and the title tab is
	/// drawn above it.
	/// </summary>
	public Rect frame = new Rect(200, 560, 475, 100);

	public bool visible;
	public string input;

	/// <summary>
	/// Set by FocusDangit and cleared by the next OnGUI pass, after the named input field exists
	/// for GUI.FocusControl.
	/// </summary>
	bool focusNow;
	/// <summary>
	/// OnGUI can run several times in a frame, and one key press can arrive both as a Return
	/// keyCode and as a '\n' character, so Enter acts at most once per frame.
	/// </summary>
	int lastEnterFrame;
	const string title = "Console";

	/// <summary>
	/// Each output line sits lineHeight - lineOverlap above the one below it, so with 28 and 8 the
	/// lines are 20 pixels apart.
	/// </summary>
	public int lineHeight = 28;
	public int lineOverlap = 8;
	public List<string> output = new List<string>();

	ManageSceneGlobals manageSceneGlobals;

    // For keeping track of the number of unknown commands the user has entered in a row.
    static int unknownCommandCount = 0;




    void Start()
	{
        // Get pointers to global objects.
        GameObject go = GameObject.Find("ManageSceneGlobals");
		if (go != null)
			manageSceneGlobals = go.GetComponent<ManageSceneGlobals>();

        output.Add("High Frontier " + Constants.VersionString());
		output.Add("Ready!");
		// Screen height is read once, so with a height of 100 on a 1080-pixel screen y becomes
		// 980.
		frame.y = Screen.height - frame.height;
	}



	void OnGUI()
	{
		// The F3 test comes before the visibility test so the console can open while hidden, and
		// the return skips drawing for that event.
		if (Event.current.type == EventType.KeyDown && Event.current.keyCode == KeyCode.F3)
		{
			ToggleConsole();
			return;
		}

		if (!visible)
			return;

		GUI.skin = Skins.instance.dialog;

		// Header
		GUIStyle titleStyle = GUI.skin.GetStyle("Palette Title");
		// The tab is padded 32 by 6 pixels beyond its text, and its rect places its bottom edge on
		// the top of the frame.
		Vector2 titleSize = titleStyle.CalcSize(new GUIContent(title)) + new Vector2(32, 6);
		Rect titleRect = new Rect(frame.x, frame.y - titleSize.y, titleSize.x, titleSize.y);
		GUI.Label(titleRect, title, titleStyle);


		// Background
		GUI.Box(frame, string.Empty);

		// Print out content.
		Vector2 outputSize = new Vector2(frame.width - 20, frame.height - 26);
		// The group clips output lines to the panel, and DrawOutput's coordinates are relative to
		// the group's top-left corner.
		GUI.BeginGroup(new Rect(frame.x + 12, frame.y + 4, outputSize.x, outputSize.y));
		DrawOutput(outputSize);
		GUI.EndGroup();

		// The name tested here must match the name given at SetNextControlName and FocusControl.
		if ((Event.current.type == EventType.KeyDown) && (GUI.GetNameOfFocusedControl() == "ConsoleInput"))
		{
			if ((Event.current.keyCode == KeyCode.Return) || Event.current.keyCode == KeyCode.KeypadEnter || (Event.current.character == '\n'))
			{
				if (Time.frameCount > lastEnterFrame)
				{
					HandleEnter();
					lastEnterFrame = Time.frameCount;
				}
			}
		}

		// Input field
		Rect inputFieldRect = new Rect(frame.x + 12, frame.yMax - lineHeight - 2, frame.width - 32, lineHeight);
		GUI.SetNextControlName("ConsoleInput");
		input = GUI.TextField(inputFieldRect, input, GUI.skin.GetStyle("Console Input"));

		if (focusNow)
		{
			GUI.FocusControl("ConsoleInput");
			focusNow = false;
		}
	}



	void FocusDangit()
	{
		focusNow = true;
	}

	void DrawOutput(Vector2 outputSize)
	{
		GUIStyle style = GUI.skin.GetStyle("Console Text");

		// Drawing starts in the bottom slot with the newest entry and moves up; with the default
		// output height of 74, lines go at y 46, 26, 6, -14 and -34, and the loop stops once a
		// line lies wholly above 0.
		Rect lineRect = new Rect(0, outputSize.y - lineHeight, outputSize.x, lineHeight);
		for (int i = output.Count - 1; i >= 0; --i)
		{
			GUI.Box(lineRect, output[i], style);

			lineRect.y -= lineHeight - lineOverlap;
			if (lineRect.y + lineHeight < 0)
				break;
		}
	}

	void HandleEnter()
	{
		output.Add("<color=#4040c0ff>" + input + "</color>");

		HandleCommand(input);

		// Cull the output if this is too long
		while (output.Count > 20)
			output.RemoveAt(0);

		input = string.Empty;

		Invoke("FocusDangit", 0.01f);
	}

	void ToggleConsole()
	{
		visible = !visible;
		if (visible)
			Invoke("FocusDangit", 0.01f);
	}

	void Print(string s = "")
	{
		output.Add(s);
	}

	void AddCash(long amount)
	{
        if (manageSceneGlobals != null && manageSceneGlobals.colony != null)
        {
            // HandleCommand always passes an int, which widens to this long.
            manageSceneGlobals.colony.cash += amount;
            Print(string.Format("Added ${0}, for a total of ${1}", amount, manageSceneGlobals.colony.cash));
        }
        else
        {
            Print("No colony loaded.");
        }
	}

	void Build(string objName)
	{
		CityGlobals globals = CityGlobals.instance;
		if (globals == null)
		{
			Print("Build may only be used in city mode.");
			return;
		}

		string failureReason;
		if (globals.Build(objName, out failureReason))
			Print("Built " + objName);
		else
			Print("Unable to build " + objName + " (" + failureReason + ")");
	}

	void Cause(string emergency)
	{
		CityGlobals globals = CityGlobals.instance;
		if (globals == null)
		{
			Print("You can only cause emergencies in city mode.");
			return;
		}

		// Only the leading three characters are compared, so "fire" and "fir" both select Fire.
		emergency = StringUtils.Left(emergency, 3);
		switch (emergency)
		{
			case "cri":
				globals.DoEmergency(CityGlobals.EmergencyType.Crime);
				break;
			case "fir":
				globals.DoEmergency(CityGlobals.EmergencyType.Fire);
				break;
			case "bre":
				globals.DoEmergency(CityGlobals.EmergencyType.Breach);
				break;
			default:
				Print("I don't know how to cause that.  You're on your own.");
				break;
		}
	}

	void PlaceObject(string objName)
	{
		CityGlobals globals = CityGlobals.instance;
		if (globals == null)
		{
			Print("Place may only be used in city mode.");
			return;
		}

		if (globals.PlaceObject(objName))
			Print("Placing " + objName);
		else
			Print("Unable to place " + objName);
	}




	void Set(string argstr)
	{
		// "co2=0.5" splits into two items, while an input with no '=' or with two of them is
		// rejected.
		string[] items = argstr.Split(new char[] { '=' });
		if (items.Length != 2)
		{
			Print("Invalid syntax.  Try something like: set foo=bar");
			return;
		}

		string arg = items[0].Trim().ToLower();
		string val = items[1].Trim();
		float f = 0;
		// The value is parsed before the identifier is checked, so an unknown identifier with a
		// non-numeric value reports an invalid value.
		if (!float.TryParse(val, out f))
		{
			Print("Invalid value.  Try something like: set co2=0.5");
			return;
		}

		switch (arg)
		{
			case "co2":
				if (manageSceneGlobals == null || manageSceneGlobals.colony == null)
				{
					Print("No colony loaded.");
				}
				else
				{
					Colony colony = manageSceneGlobals.colony;
					colony.percentCO2 = f;
					// f is a percent, so f = 0.5 with 10000 kg of air gives 50 kg of CO2.
					colony.kgCO2 = colony.totalAirMass * f * 0.01f;
					Print("Set colony CO2 to " + f + "%.");
				}
				break;

			case "light":
				CityGlobals globals = CityGlobals.instance;
				if (globals == null)
				{
					Print("No colony loaded.");
				}
				else
				{
					// The percent becomes a fraction, so 50 passes 0.5.
					globals.SetLight(f * 0.01f);
					Print("Set colony light level to " + f + "%.");
				}
				break;

			case "unspentxp":
				// Rounds to the nearest integer, so 12.6 stores 13.
				GlobalGameState.unspentXP = Mathf.RoundToInt(f);
				Print("Set unspent XP to " + GlobalGameState.unspentXP);
				Print("I hope you can live with yourself.");
				break;

            default:
				Print("Unknown identifier.");
				break;
		}
	}



	void SetCharScale(float scale)
	{
		// Every dweller gets the same uniform scale, replacing its previous scale.
		CityDweller[] dwellers = FindObjectsOfType<CityDweller>();
		foreach (CityDweller dweller in dwellers)
			dweller.transform.localScale = Vector3.one * scale;

		Print("Set city dweller scale to " + scale);
	}



	void Show(string what, bool showIt)
	{
		GameObject go = null;
		string goStr = null;

		if (StringUtils.Left(what, 5) == "coord")
		{
			go = coordinatePrinter;
			goStr = "coordinates";
		}
		// This test runs even after a "coord" match, and because the two prefixes differ only one
		// branch can apply.
		if (StringUtils.Left(what, 4) == "coll")
		{
			if (showIt)
			{
				// ORing the layer's bit into the culling mask makes the main camera render that
				// layer, and ANDing its complement removes it.
				Camera.main.cullingMask |= LayerMask.GetMask("BuildingColliders");
				Print("Building colliders shown");
			}
			else
			{
				Camera.main.cullingMask &= ~LayerMask.GetMask("BuildingColliders");
				Print("Building colliders hidden");
			}
			return;
		}

		// Also reached when coordinatePrinter was never set in the editor.
		if (go == null)
		{
			Print((showIt ? "show" : "hide") + " what?");
			return;
		}

		go.SetActive(showIt);

		Print(goStr + (showIt ? " shown" : " hidden"));
	}




	void ConsiderEvent()
	{
		CityGlobals globals = CityGlobals.instance;
		if (globals == null)
			Print("Only valid in city mode.");
		else if (globals.ConsiderEvent())
			Print("Event triggered.");
		else
			Print("Nah, no need for an event right now.");
	}




	void HandleCommand(string cmd)
	{
		// Prefix tests run in this order and are case-sensitive, so "showcase" still reaches Show;
		// the trailing space in "set " keeps words such as "settle" out of that branch.
		if (StringUtils.Left(cmd, 7) == "addcash")
		{
			string amount = StringUtils.Mid(cmd, 8).Trim();
			// Used when no amount follows; a non-numeric amount or one outside the int range is
			// rejected.
			int amt = 1000000;
			if (!string.IsNullOrEmpty(amount) && !int.TryParse(amount, out amt))
			{
				Print("Invalid amount.  Try something like: addcash 500");
				return;
			}
			AddCash(amt);
			return;
		}

		if (StringUtils.Left(cmd, 5) == "build")
		{
			Build(StringUtils.Mid(cmd, 6).Trim());
			return;
		}

		if (StringUtils.Left(cmd, 5) == "cause")
		{
			Cause(StringUtils.Mid(cmd, 6).Trim());
			return;
		}

		if (cmd == "debiggen")
		{
			SetCharScale(1.2f);
			return;
		}

		if (StringUtils.Left(cmd, 8) == "embiggen")
		{
			float scale;
			// A missing or unparsable scale falls back to 10.
			if (!float.TryParse(StringUtils.Mid(cmd, 9).Trim(), out scale))
				scale = 10;

			SetCharScale(scale);
			return;
		}

		if (cmd == "exit")
		{
			visible = false;
			return;
		}

		if (StringUtils.Left(cmd, 4) == "hide")
		{
			Show(StringUtils.Mid(cmd, 5).Trim(), false);
			return;
		}

		if (StringUtils.Left(cmd, 5) == "place")
		{
			PlaceObject(StringUtils.Mid(cmd, 6).Trim());
			return;
		}

		if (StringUtils.Left(cmd, 4) == "show")
		{
			Show(StringUtils.Mid(cmd, 5).Trim(), true);
			return;
		}

		if (StringUtils.Left(cmd, 4) == "set ")
		{
			Set(StringUtils.Mid(cmd, 4).Trim());
			return;
		}

		switch (cmd)
		{
			// Blank input returns before the reset at the end, so it does not break a run of
			// unknown commands.
			case "":
				return;
			case "foo":
				ConsiderEvent();
				break;
			case "vers":
			case "version":
				Print("High Frontier " + Constants.VersionString());
				break;
			case "vers vectrosity":
			case "version vectrosity":
				Print(VectorLine.Version());
				break;
			default:
				unknownCommandCount++;
				// The special messages appear only at exactly 3 and 5; the count keeps rising, and
				// other counts print the plain message.
				if (unknownCommandCount == 3)
					Print("Are you sure you know what you're doing?");
				else if (unknownCommandCount == 5)
					Print("Really, now you're just guessing.");
				else			
					Print("Unknown command");
				return;
		}

		// Only the exact-match commands in the switch reach this reset, because every prefix
		// branch returns first.
		unknownCommandCount = 0;
	}
}
