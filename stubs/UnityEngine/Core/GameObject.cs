// Stand-in for the Unity engine's GameObject (the engine is not available here): components,
// activation with the lifecycle messages it triggers, Find, tags, layers and primitives.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public sealed class GameObject : Object {
		internal readonly List<Component> components = new List<Component>();
		internal bool selfActive = true, keepOnLoad, isAsset;
		/// <summary>
		/// A plain field that accepts any string, unlike Unity, where assigning a tag that is not
		/// defined in the project throws. Because of this, CompareTag here only compares the
		/// strings.
		/// </summary>
		public string tag = "Untagged";
		/// <summary>
		/// Takes any int, whereas Unity accepts only layers 0 to 31 and logs an error for any other
		/// value.
		/// </summary>
		public int layer;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, false) { Engine.Register(this); Activate(); }
		public GameObject(string name, params Type[] types) : this(name) { foreach (var t in types) AddComponent(t); }
		internal GameObject(string name, bool unregistered) {
			this.name = name;
			isAsset = Engine.buildingAsset;
			Attach(new Transform());
		}

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return (Transform)components[0]; } }
		public bool activeSelf { get { return selfActive; } }
		public bool activeInHierarchy {
			get { return selfActive && !isAsset && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}
		public bool CompareTag(string t) { return tag == t; }

		internal void Attach(Component c) {
			c.go = this;
			components.Add(c);
		}

		// Runs Awake and OnEnable for the components of an object that has become active.
		internal void Activate() {
			if (!activeInHierarchy) return;
			foreach (var c in components.ToArray()) c.OnObjectActivated();
			foreach (Transform child in transform) child.gameObject.Activate();
		}
		internal void Deactivate() {
			foreach (Transform child in transform) if (child.gameObject.selfActive) child.gameObject.Deactivate();
			foreach (var c in components.ToArray()) c.OnObjectDeactivated();
		}

		public void SetActive(bool value) {
			if (value == selfActive) return;
			bool was = activeInHierarchy;
			selfActive = value;
			if (!was && activeInHierarchy) Activate();
			else if (was && !activeInHierarchy) { selfActive = true; Deactivate(); selfActive = false; }
		}

		public Component AddComponent(Type type) {
			if (typeof(Transform).IsAssignableFrom(type)) return ReplaceTransform(type);
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (var rt in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
					if (rt != null && GetComponent(rt) == null) AddComponent(rt);
			var c = (Component)Activator.CreateInstance(type, true);
			UnityEngine.Events.UnityEventBase.InitNullEvents(c);
			Attach(c);
			if (activeInHierarchy) c.OnObjectActivated();
			return c;
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		// Adding a RectTransform replaces the Transform, keeping its pose and hierarchy, as Unity does.
		internal Transform ReplaceTransform(Type type) {
			Transform old = transform;
			if (type.IsInstanceOfType(old)) return old;
			var t = (Transform)Activator.CreateInstance(type, true);
			old.MoveTo(t);
			t.go = this;
			components[0] = t;
			old.destroyed = true;
			return t;
		}

		public Component GetComponent(Type type) { return components.FirstOrDefault(c => type.IsInstanceOfType(c) && c); }
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component[] GetComponents(Type type) { return components.Where(c => type.IsInstanceOfType(c) && c).ToArray(); }
		public T[] GetComponents<T>() { return components.Where(c => c is T && c).Cast<T>().ToArray(); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) {
			return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
		}
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) {
			var list = new List<Component>();
			CollectInChildren(type, includeInactive, list);
			return list.ToArray();
		}
		void CollectInChildren(Type type, bool includeInactive, List<Component> list) {
			if (!includeInactive && !activeInHierarchy && !isAsset) return;
			list.AddRange(GetComponents(type));
			foreach (Transform child in transform) child.gameObject.CollectInChildren(type, includeInactive, list);
		}
		public T GetComponentInParent<T>() {
			for (Transform t = transform; t != null; t = t.parent) {
				var c = t.gameObject.GetComponent<T>();
				if (c != null && !c.Equals(null)) return c;
			}
			return default(T);
		}

		// Finds an active object by name, or by a path of names separated by slashes.
		public static GameObject Find(string name) {
			string[] parts = name.Trim('/').Split('/');
			foreach (var go in Engine.AllObjects()) {
				if (go.name != parts[parts.Length - 1] || !go.activeInHierarchy) continue;
				Transform t = go.transform;
				bool match = true;
				for (int i = parts.Length - 2; i >= 0 && match; i--) {
					t = t.parent;
					match = t != null && t.name == parts[i];
				}
				if (match && (!name.StartsWith("/") || t.parent == null)) return go;
			}
			return null;
		}

		// Primitives get a mesh, a renderer and the matching collider.
		public static GameObject CreatePrimitive(PrimitiveType type) {
			var go = new GameObject(type.ToString());
			go.AddComponent<MeshFilter>().sharedMesh = Mesh.Primitive(type);
			go.AddComponent<MeshRenderer>();
			switch (type) {
			case PrimitiveType.Sphere: go.AddComponent<SphereCollider>(); break;
			case PrimitiveType.Capsule: go.AddComponent<CapsuleCollider>(); break;
			case PrimitiveType.Cylinder: go.AddComponent<CapsuleCollider>(); break;
			case PrimitiveType.Cube: go.AddComponent<BoxCollider>(); break;
			default: go.AddComponent<MeshCollider>().sharedMesh = go.GetComponent<MeshFilter>().sharedMesh; break;
			}
			return go;
		}
	}

	public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }
}
