// Stand-in for the Unity engine's event system input (the engine is not available here): the host's press, enter and screen act on uGUI controls by object name.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine {
	public static class UIDriver {
		// Clicks the Button on the object, or flips its Toggle, or else sends its pointer handlers
		// enter, down, up and exit. False when there is no such object or it cannot be used.
		public static bool Press(string objectName) {
			GameObject go = FindControl(objectName, o => o.GetComponent<Button>() != null || o.GetComponent<Toggle>() != null
				|| Handlers<IPointerDownHandler>(o).Any() || Handlers<IPointerUpHandler>(o).Any());
			if (go == null) return false;
			var button = go.GetComponent<Button>();
			if (button != null) return Guard(button.Press);
			var toggle = go.GetComponent<Toggle>();
			if (toggle != null) return Guard(toggle.Press);
			var data = new PointerEventData { button = PointerEventData.InputButton.Left };
			Guard(() => {
				foreach (var h in Handlers<IPointerEnterHandler>(go)) h.OnPointerEnter(data);
				foreach (var h in Handlers<IPointerDownHandler>(go)) h.OnPointerDown(data);
				foreach (var h in Handlers<IPointerUpHandler>(go)) h.OnPointerUp(data);
				foreach (var h in Handlers<IPointerExitHandler>(go)) h.OnPointerExit(data);
				return true;
			});
			return true;
		}

		// Sets the InputField's text (invoking onValueChanged), then invokes onEndEdit with it.
		public static bool Enter(string objectName, string text) {
			GameObject go = FindControl(objectName, o => o.GetComponent<InputField>() != null);
			if (go == null) return false;
			var field = go.GetComponent<InputField>();
			return Guard(() => field.Enter(text));
		}

		// One line for each active Text, Button, Toggle and InputField, in hierarchy order:
		// object name, kind, text and state.
		public static IEnumerable<string> Describe() {
			var lines = new List<string>();
			foreach (var go in Engine.AllObjects())
				if (go.transform.parent == null) Describe(go.transform, lines);
			return lines;
		}

		static void Describe(Transform t, List<string> lines) {
			GameObject go = t.gameObject;
			if (!go.activeInHierarchy) return;
			string hidden = CanvasGroup.EffectiveAlpha(go) <= 0f ? " hidden" : "";
			foreach (var c in go.GetComponents<UIBehaviour>()) {
				if (!c.isActiveAndEnabled) continue;
				string line = null;
				if (c is Text text) line = Line(go, "Text", text.text, "");
				else if (c is Button button) line = Line(go, "Button", Label(go), Usable(button));
				else if (c is Toggle toggle) line = Line(go, "Toggle", Label(go), (toggle.isOn ? " on" : " off") + Usable(toggle));
				else if (c is InputField field) line = Line(go, "InputField", field.text, Usable(field));
				if (line != null) lines.Add(line + hidden);
			}
			foreach (Transform child in t) Describe(child, lines);
		}

		static string Line(GameObject go, string kind, string text, string state) {
			return go.name + ": " + kind + " \"" + (text ?? "").Replace("\n", "\\n") + "\"" + state;
		}
		static string Label(GameObject go) {
			var text = go.GetComponentInChildren<Text>();
			return text != null ? text.text : "";
		}
		static string Usable(Selectable s) { return s.IsInteractable() ? " interactable" : " not interactable"; }

		// The first active object of that name (a path with slashes as GameObject.Find takes it)
		// that holds the control.
		static GameObject FindControl(string name, Func<GameObject, bool> hasControl) {
			GameObject found = GameObject.Find(name);
			if (found != null && hasControl(found)) return found;
			return Engine.AllObjects().FirstOrDefault(o => o.name == name && o.activeInHierarchy && hasControl(o));
		}

		static IEnumerable<T> Handlers<T>(GameObject go) where T : class {
			return go.GetComponents<T>().Where(h => !(h is Behaviour b) || b.isActiveAndEnabled).ToArray();
		}

		// The event system logs a handler's exception and carries on, as Unity's does.
		static bool Guard(Func<bool> action) {
			try { return action(); } catch (Exception e) { Debug.LogException(e); return true; }
		}
	}
}
