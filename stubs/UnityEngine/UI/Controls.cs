// Stand-in for the Unity engine's uGUI controls (the engine is not available here): Selectable, Button, Toggle, ToggleGroup and InputField with their events.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
	public class Selectable : UIBehaviour {
		[SerializeField] bool m_Interactable = true;

		public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }

		// Interactable and not locked by a CanvasGroup on the object or above it.
		public virtual bool IsInteractable() { return m_Interactable && CanvasGroup.AllowsInteraction(gameObject); }
	}

	public class Button : Selectable {
		[Serializable] public class ButtonClickedEvent : UnityEvent { }

		[SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

		public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

		// A click: nothing happens on an inactive, disabled or non-interactable button.
		internal bool Press() {
			if (!IsActive() || !IsInteractable()) return false;
			m_OnClick.Invoke();
			return true;
		}
	}

	[RequireComponent(typeof(RectTransform))]
	public class Toggle : Selectable {
		[Serializable] public class ToggleEvent : UnityEvent<bool> { }

		[SerializeField] ToggleGroup m_Group;
		[SerializeField] bool m_IsOn;
		public ToggleEvent onValueChanged = new ToggleEvent();

		public ToggleGroup group { get { return m_Group; } set { SetToggleGroup(value, true); } }

		// Setting a new value tells the group and invokes onValueChanged.
		public bool isOn { get { return m_IsOn; } set { Set(value, true); } }

		internal void Set(bool value, bool sendCallback) {
			if (m_IsOn == value) return;
			m_IsOn = value;
			// A group that does not allow switching off keeps its last toggle on.
			if (m_Group != null && m_Group.isActiveAndEnabled && IsActive()) {
				if (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff)) {
					m_IsOn = true;
					m_Group.NotifyToggleOn(this, sendCallback);
				}
			}
			if (sendCallback) onValueChanged.Invoke(m_IsOn);
		}

		void SetToggleGroup(ToggleGroup newGroup, bool setMemberValue) {
			if (m_Group != null) m_Group.UnregisterToggle(this);
			if (setMemberValue) m_Group = newGroup;
			if (newGroup != null && IsActive()) newGroup.RegisterToggle(this);
			if (newGroup != null && m_IsOn && IsActive()) newGroup.NotifyToggleOn(this);
		}

		protected override void OnEnable() { base.OnEnable(); SetToggleGroup(m_Group, false); }
		protected override void OnDisable() { SetToggleGroup(null, false); base.OnDisable(); }

		// A click flips it, if it can be used.
		internal bool Press() {
			if (!IsActive() || !IsInteractable()) return false;
			isOn = !isOn;
			return true;
		}
	}

	public class ToggleGroup : UIBehaviour {
		[SerializeField] bool m_AllowSwitchOff;
		[NonSerialized] readonly List<Toggle> m_Toggles = new List<Toggle>();

		public bool allowSwitchOff { get { return m_AllowSwitchOff; } set { m_AllowSwitchOff = value; } }

		// Turns the group's other toggles off.
		public void NotifyToggleOn(Toggle toggle, bool sendCallback = true) {
			foreach (var t in m_Toggles.ToArray()) if (t != toggle) t.Set(false, sendCallback);
		}
		public void RegisterToggle(Toggle toggle) { if (!m_Toggles.Contains(toggle)) m_Toggles.Add(toggle); }
		public void UnregisterToggle(Toggle toggle) { m_Toggles.Remove(toggle); }
		public bool AnyTogglesOn() { return m_Toggles.Any(t => t.isOn); }
	}

	public class InputField : Selectable {
		[Serializable] public class SubmitEvent : UnityEvent<string> { }
		[Serializable] public class OnChangeEvent : UnityEvent<string> { }

		[SerializeField] string m_Text = "";
		[SerializeField] SubmitEvent m_OnEndEdit = new SubmitEvent();
		[SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();

		public SubmitEvent onEndEdit { get { return m_OnEndEdit; } set { m_OnEndEdit = value; } }
		public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

		// Setting a different text invokes onValueChanged.
		public string text {
			get { return m_Text; }
			set {
				value = (value ?? "").Replace("\0", string.Empty);
				if (m_Text == value) return;
				m_Text = value;
				m_OnValueChanged.Invoke(m_Text);
			}
		}

		// Typing ends: the new text, then onEndEdit with it.
		internal bool Enter(string value) {
			if (!IsActive() || !IsInteractable()) return false;
			text = value;
			m_OnEndEdit.Invoke(m_Text);
			return true;
		}
	}
}
