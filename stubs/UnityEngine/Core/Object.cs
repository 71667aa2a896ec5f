// Stand-in for the Unity engine's Object (the engine is not available here): names, deferred
// Destroy, destroyed objects comparing equal to null, Instantiate cloning and object searches.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		static int nextId = 1;
		readonly int id = nextId++;
		internal bool destroyed, condemned;
		string objName;

		public virtual string name {
			get { return objName ?? ""; }
			set { objName = value; }
		}

		public int GetInstanceID() { return id; }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public static bool operator ==(Object a, Object b) {
			if (IsNull(a)) return IsNull(b);
			return !IsNull(b) && ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public override bool Equals(object o) {
			if (o == null) return IsNull(this);
			return o is Object && this == (Object)o;
		}
		public override int GetHashCode() { return id; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		// Destruction happens at the end of the frame (or after the delay).
		public static void Destroy(Object obj, float t = 0f) {
			if (IsNull(obj)) return;
			Engine.ScheduleDestroy(obj, t);
		}
		public static void DestroyImmediate(Object obj) {
			if (IsNull(obj)) return;
			Engine.DestroyNow(obj);
		}
		public static void DontDestroyOnLoad(Object obj) {
			GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
			if (go != null) go.transform.root.gameObject.keepOnLoad = true;
		}

		public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>().FirstOrDefault(); }
		public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
		public static Object[] FindObjectsOfType(Type type) {
			var found = new List<Object>();
			foreach (var go in Engine.AllObjects()) {
				if (!go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) found.Add(go);
				foreach (var c in go.components)
					if (type.IsInstanceOfType(c) && !(c is Behaviour b && !b.enabled)) found.Add(c);
			}
			return found.ToArray();
		}

		// Instantiate clones a GameObject tree (or the tree of a component's object) with the
		// serialized field values of its components; references inside the tree point to the clones.
		public static Object Instantiate(Object original) { return Clone(original, null, null, null, false); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, null, position, rotation, false); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, null, null, false); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Clone(original, null, position, rotation, false); }

		static Object Clone(Object original, Transform parent, Vector3? pos, Quaternion? rot, bool worldStays) {
			if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
			if (srcGo == null) return CloneAsset(original);
			var map = new Dictionary<Object, Object>();
			GameObject copy = CopyTree(srcGo, map);
			copy.name = srcGo.name + "(Clone)";
			foreach (var pair in map)
				if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map);
			if (parent != null) copy.transform.SetParent(parent, worldStays);
			if (pos.HasValue) copy.transform.position = pos.Value;
			if (rot.HasValue) copy.transform.rotation = rot.Value;
			foreach (var o in map.Values) if (o is GameObject g) Engine.Register(g);
			copy.Activate();
			return map[original];
		}

		static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map) {
			var go = new GameObject(src.name, true);
			if (src.transform.GetType() != typeof(Transform)) go.ReplaceTransform(src.transform.GetType());
			map[src] = go;
			go.tag = src.tag; go.layer = src.layer; go.selfActive = src.selfActive;
			Transform st = src.transform, dt = go.transform;
			dt.localPosition = st.localPosition; dt.localRotation = st.localRotation; dt.localScale = st.localScale;
			map[st] = dt;
			foreach (var c in src.components) {
				if (c is Transform) continue;
				var nc = (Component)Activator.CreateInstance(c.GetType(), true);
				go.Attach(nc);
				map[c] = nc;
			}
			foreach (Transform child in st) {
				var cc = CopyTree(child.gameObject, map);
				cc.transform.SetParent(dt, false);
			}
			return go;
		}

		static Object CloneAsset(Object original) {
			var copy = (Object)Activator.CreateInstance(original.GetType(), true);
			CopyFields(original, copy, new Dictionary<Object, Object>());
			copy.name = original.name + "(Clone)";
			return copy;
		}

		internal static IEnumerable<FieldInfo> SerializedFields(Type t) {
			for (; t != null && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), true) || t.Assembly == typeof(Object).Assembly))
						yield return f;
		}

		static void CopyFields(object src, object dst, Dictionary<Object, Object> map) {
			foreach (var f in SerializedFields(src.GetType())) {
				object v = f.GetValue(src);
				if (f.FieldType.IsValueType || v is string || v == null) { f.SetValue(dst, v); continue; }
				object nv = CopyValue(v, map);
				if (nv != null) f.SetValue(dst, nv);
				else if (src.GetType().Assembly == typeof(Object).Assembly) f.SetValue(dst, v);
			}
		}

		// Copies one serialized value: engine objects are remapped, lists and serializable classes
		// are copied, anything else Unity would not serialize is left as constructed.
		internal static object CopyValue(object v, Dictionary<Object, Object> map) {
			if (v == null || v is string || v.GetType().IsValueType) return v;
			if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
			// Unity's serializer does not copy delegate fields into a clone. This stub carries
			// them over instead, rebinding a delegate whose target is an object inside the copied
			// tree to that object's clone.
			if (v is Delegate d) {
				if (d.Target is Object t && map.TryGetValue(t, out var nt))
					return Delegate.CreateDelegate(d.GetType(), nt, d.Method);
				return d;
			}
			Type type = v.GetType();
			if (v is Array a) {
				var na = Array.CreateInstance(type.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map), i);
				return na;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) {
				var nl = (IList)Activator.CreateInstance(type);
				foreach (var e in (IList)v) nl.Add(CopyValue(e, map));
				return nl;
			}
			if (type.IsDefined(typeof(SerializableAttribute), false)) {
				// Made as Unity's serializer makes it: without a constructor if it has no parameterless one.
				var copy = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
					? Activator.CreateInstance(type, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
				CopyFields(v, copy, map);
				return copy;
			}
			return null;
		}
	}

	public class SerializeField : Attribute { }
	/// <summary>
	/// Only None and HideAndDontSave are declared here, out of Unity's set of hide flags.
	/// </summary>
	public enum HideFlags { None = 0, HideAndDontSave = 61 }
}
