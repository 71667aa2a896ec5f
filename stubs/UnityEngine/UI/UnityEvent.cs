// Stand-in for the Unity engine's UnityEvent (the engine is not available here): listener lists that Invoke calls in order.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events {
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	// The listeners live in a plain list field, so Instantiate copies them to the clone (remapping
	// those whose target is a component of the cloned tree), as Unity does with the Inspector's calls.
	[Serializable]
	public abstract class UnityEventBase {
		List<Delegate> m_Calls = new List<Delegate>();

		protected void AddCall(Delegate call) {
			if (call == null) return;
			if (m_Calls == null) m_Calls = new List<Delegate>();
			m_Calls.Add(call);
		}
		// A snapshot, so listeners added during Invoke take effect next time.
		protected Delegate[] Calls() { return m_Calls == null ? new Delegate[0] : m_Calls.ToArray(); }

		public void RemoveAllListeners() { if (m_Calls != null) m_Calls.Clear(); }

		public override string ToString() { return base.ToString() + " " + GetType().FullName; }

		// Unity's serializer gives a component's serialized event fields an empty event, and its
		// strings an empty string, at creation.
		internal static void InitNullEvents(Component c) {
			foreach (FieldInfo f in Object.SerializedFields(c.GetType())) {
				Type t = f.FieldType;
				if (t == typeof(string) && f.GetValue(c) == null) f.SetValue(c, "");
				if (!typeof(UnityEventBase).IsAssignableFrom(t) || t.IsAbstract || t.ContainsGenericParameters) continue;
				if (!t.IsDefined(typeof(SerializableAttribute), false) || t.GetConstructor(Type.EmptyTypes) == null) continue;
				if (f.GetValue(c) == null) f.SetValue(c, Activator.CreateInstance(t));
			}
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase {
		public UnityEvent() { }
		public void AddListener(UnityAction call) { AddCall(call); }
		public void Invoke() {
			foreach (var d in Calls()) if (d != null) ((UnityAction)d)();
		}
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase {
		public UnityEvent() { }
		public void AddListener(UnityAction<T0> call) { AddCall(call); }
		public void Invoke(T0 arg0) {
			foreach (var d in Calls()) if (d != null) ((UnityAction<T0>)d)(arg0);
		}
	}
}
