using System.IO;
using UnityEngine;

/// <summary>
/// cInput wrapper class. Use this instead of direct cInput calls, so we can
/// support other control schemes in the future. There is one stop shopping
/// for handling controls. Otherwise we could potentially have many pieces of
/// code handling controls and knowing where to find things could become messy.
public static class InputUtils {
	private static bool initialized = false;

	public static bool CamControlClick() {
		Init();

		return Input.GetMouseButton(1) ||
			(Input.GetMouseButton(0) && (Input.GetKey(KeyCode.LeftControl) ||
										 Input.GetKey(KeyCode.RightControl)));
	}

	public static bool GetCancel() {
		Init();

		return cInput.GetKey(hCancel);
	}

	public static bool GetConfirm() {
		Init();

		return cInput.GetKey(hConfirm);
	}

	/// <summary>
	/// Return vector of camera movement in X and Y, from zero base.
	/// <returns>X and Y velocities from -1 to 1 normalized, where 1 is the max speed camera will move in that direction.
	/// There are NO measurements in any units in the vector, but you can multiply it by any value representing speed.
	/// ALWAYS multiply this vector by Time.deltaTime to get a proper velocity for the current frame.
	public static Vector2 GetCamMovement() {
		Init();

		return new Vector2(cInput.GetAxis(hCamHor), cInput.GetAxis(hCamVer)) *
			(GetFastMovement() * 3 + 1); // Quadruples the movement speed when turbo is enabled
	}

	/// <summary>
	/// Returns the current camera zoom state.
	/// <returns>Zoom offset from zero: positive zooms in, negative zooms out.
	/// There are NO measurements in any units in the value, but you can multiply it by any value representing speed.
	/// ALWAYS multiply this value by Time.deltaTime to get a proper velocity for the current frame.
	public static float GetCamZoom() {
		Init();

		// Mouse wheel overrides smoothly-tracking stick
		float wheel = Input.GetAxis("Mouse ScrollWheel");
		if (wheel != 0) {
			return wheel * 10;
		}
		return cInput.GetAxis(hZoom);
	}

	public static float GetFastMovement() {
		Init();
		
		return cInput.GetKey(hTurbo) ? 1 : 0;
	}

	public static Vector2 GetMouseDrag() {
		return new Vector2(Input.GetAxis("Mouse X"), Input.GetAxis("Mouse Y"));
	}

	public static bool GetPanMode() {
		Init();

		return cInput.GetKey(hPan);
	}

	public static float GetPitchView() {
		Init();

		return cInput.GetAxis(hPitchView);
	}

	public static float GetRotateObject() {
		Init();

		return cInput.GetAxis(hRotateObject);
	}

	public static float GetRotateView() {
		Init();

		return cInput.GetAxis(hRotateView);
	}

	/// <summary>
	/// Initializes all controls, either loads them from settings file or sets to defaults if file does not exist.
	/// Should be called automatically whenever necessary, but you may call it manually at initialization if you like.
	public static void Init() {
		if (initialized) {
			return;
		}

		cInput.Init();
		LoadDefaults();
		
		string inputString = string.Empty;
		try {
			inputString = File.ReadAllText(InputSettingsFile());
		} catch {}
		
		if (string.IsNullOrEmpty(inputString)) {
			cInput.Clear();
			cInput.ResetInputs();
		} else {
			cInput.LoadExternal(inputString);
		}

		initialized = true;
	}

	public static void SaveChanges() {
		Init();

		File.WriteAllText(InputSettingsFile(), cInput.externalInputs);
	}

	private static string InputSettingsFile() {
		return FileUtils.PathCombine(FileUtils.PrefsFolder(), "Input.prefs");
	}

	private static void LoadDefaults() {
		// Miscellaneous
		hConfirm =		cInput.SetKey("Confirm", "Return", "KeypadEnter");
		hCancel =		cInput.SetKey("Cancel", "Escape", "Backspace");
		hTurbo =		cInput.SetKey("Fast Movement", "LeftShift", "RightShift");
		hPan =			cInput.SetKey("Pan Mode", "LeftAlt", "RightAlt");

		// Arrow movement
		hLeft =			cInput.SetKey("Left", "LeftArrow", "A");
		hRight =		cInput.SetKey("Right", "RightArrow", "D");
		hCamHor =		cInput.SetAxis("Camera Movement (Horizontal)", "Left", "Right");
		hUp =			cInput.SetKey("Up", "UpArrow", "W");
		hDown =			cInput.SetKey("Down", "DownArrow", "S");
		hCamVer =		cInput.SetAxis("Camera Movement (Vertical)", "Down", "Up");

		// Camera stuff
		cInput.SetKey("Rotate View Left", "Q");
		cInput.SetKey("Rotate View Right", "E");
		hRotateView =	cInput.SetAxis("Rotate View", "Rotate View Left", "Rotate View Right");

		cInput.SetKey("Pitch View Up", "LeftBracket", "End");
		cInput.SetKey("Pitch View Down", "RightBracket", "Home");
		hPitchView =	cInput.SetAxis("Pitch View", "Pitch View Up", "Pitch View Down");

		hZoomIn =		cInput.SetKey("Zoom In", "Mouse Wheel Up", "Plus");
		hZoomOut =		cInput.SetKey("Zoom Out", "Mouse Wheel Down", "Minus");
		hZoom =			cInput.SetAxis("Zoom", "Zoom Out", "Zoom In");

		// Mouse stuff
		cInput.SetKey("Rotate Object Left", "Alpha9");
		cInput.SetKey("Rotate Object Right", "Alpha0");
		hRotateObject =	cInput.SetAxis("Rotate Object", "Rotate Object Left", "Rotate Object Right");
	}
	
	#region Handles
	private static int hConfirm,
				hCancel,
				hTurbo,
				hPan,
				
				hLeft,
				hRight,
				hUp,
				hDown,
				hCamHor,
				hCamVer,
				
				hZoomIn,
				hZoomOut,
				hZoom,
				hRotateView,
				hPitchView,
				hRotateObject;
	#endregion
}
