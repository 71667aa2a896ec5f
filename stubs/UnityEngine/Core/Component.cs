// Stand-in for the Unity engine's Component, Behaviour and MonoBehaviour (the engine is not
// available here): lifecycle messages found by reflection, coroutines and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public class Component : Object {
		[NonSerialized] internal GameObject go;

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go?.transform; } }
		public override string name { get { return go != null ? go.name : base.name; } set { if (go != null) go.name = value; } }
		/// <summary>
		/// A tag that is not defined only compares unequal here, unlike Unity, which reports an
		/// error for an undefined tag.
		/// </summary>
		public bool CompareTag(string t) { return go.tag == t; }

		public Component GetComponent(Type type) { return go.GetComponent(type); }
		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public T[] GetComponents<T>() { return go.GetComponents<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return go.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return go.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }

		internal virtual void OnObjectActivated() { }
		internal virtual void OnObjectDeactivated() { }
	}

	public class Behaviour : Component {
		[SerializeField] bool enabledFlag = true;

		public bool enabled {
			get { return enabledFlag; }
			set {
				if (value == enabledFlag) return;
				enabledFlag = value;
				if (go == null || !go.activeInHierarchy) return;
				if (this is MonoBehaviour mb) mb.Call(value ? "OnEnable" : "OnDisable");
			}
		}
		public bool isActiveAndEnabled { get { return enabledFlag && go != null && go.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour {
		[NonSerialized] internal bool awoken, started;
		[NonSerialized] internal readonly List<Coroutine> coroutines = new List<Coroutine>();

		public bool useGUILayout = true;

		internal object Call(string method, params object[] args) { return Engine.Call(this, method, args); }

		internal override void OnObjectActivated() {
			if (!awoken) {
				awoken = true;
				Engine.RegisterBehaviour(this);
				Call("Awake");
				if (destroyed || !go.activeInHierarchy) return;
			}
			if (enabled) Call("OnEnable");
		}
		internal override void OnObjectDeactivated() {
			if (enabled && awoken) Call("OnDisable");
			StopAllCoroutines();
		}

		// Coroutines run at once up to their first yield, then resume from the frame loop.
		public Coroutine StartCoroutine(IEnumerator routine) {
			var co = new Coroutine(this, routine);
			coroutines.Add(co);
			co.Step();
			return co;
		}
		public void StopAllCoroutines() { foreach (var co in coroutines.ToArray()) co.Stop(); }

		public void Invoke(string method, float time) { Engine.AddInvoke(this, method, time); }
	}
}
