/*
 * Overrides Unity's named buttons and axes. Once a name has been set through SetButton or SetAxis,
 * it is read from the override tables from then on; names never set fall through to
 * UnityEngine.Input.
 */
using UnityEngine;
using System.Collections.Generic;

public static class CustomInput
{
	/// <summary>
	/// Maps a button name to the frame it was pressed on, or to -1 while it is released.
	/// </summary>
	private static Dictionary<string, int> buttonState;
	private static Dictionary<string, float> axisValue;
	
	private static void LazyInit() {
		if (buttonState != null) return;
		
		buttonState = new Dictionary<string, int>();
		axisValue = new Dictionary<string, float>();
	}
	
	
	public static bool GetButton(string buttonName) {
		LazyInit();
		int lastFrame = -1;
		
		if (!buttonState.TryGetValue(buttonName, out lastFrame)) {
			// Use Input if this name wasn't overridden
			return UnityEngine.Input.GetButton(buttonName);
		} else {
			// Negative frame means off, non-negative means held
			return lastFrame >= 0;
		}
	}

	public static bool GetButtonDown(string buttonName) {
		LazyInit();
		int lastFrame = -1;

		if (!buttonState.TryGetValue(buttonName, out lastFrame)) {
			// Use Input if this name wasn't overridden
			return UnityEngine.Input.GetButtonDown(buttonName);
		} else {
			// Pressed this frame?
			return lastFrame == Time.frameCount;
		}
	}

	/// <summary>
	/// Repeated calls with true keep the first frame, so GetButtonDown is true only on the frame of
	/// the first press and must be read in that frame. Example: set true at frame 100 and again at
	/// 101, and the stored value stays 100.
	/// </summary>
	public static void SetButton(string buttonName, bool buttonDown) {
		LazyInit();
		if (buttonDown) {
			int lastFrame = -1;
			if (!buttonState.TryGetValue(buttonName, out lastFrame) || lastFrame < 0) {
				// Pressing this frame
				buttonState[buttonName] = Time.frameCount;
			}
		} else {
			// Negative frame means off
			buttonState[buttonName] = -1;
		}
	}

	public static float GetAxis(string axisName) {
		LazyInit();
		float value = 0f;

		if (!axisValue.TryGetValue(axisName, out value)) {
			// Use Input if this name wasn't overridden
			return UnityEngine.Input.GetAxis(axisName);
		} else {
			// Custom value
			return value;
		}
	}

	public static void SetAxis(string axisName, float value) {
		LazyInit();
		axisValue[axisName] = value;
	}
	
}
