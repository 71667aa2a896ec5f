// The engine stand-in's own driver (Unity's player loop, not a Unity API): the object registry,
// the frame loop, lifecycle messages by reflection, Invoke, deferred Destroy and scene loading.
// The host registers scene and prefab builders here and runs frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public static class Engine {
		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
		static readonly Dictionary<string, Func<Object>> assetBuilders = new Dictionary<string, Func<Object>>();
		static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
		static readonly List<(Object obj, float time)> pendingDestroy = new List<(Object, float)>();
		class Invocation { public MonoBehaviour target; public string method; public float time; }
		static readonly List<Invocation> invokes = new List<Invocation>();
		static readonly Dictionary<(Type, string, int), MethodInfo> methodCache = new Dictionary<(Type, string, int), MethodInfo>();
		internal static bool buildingAsset;
		internal static string pendingScene;
		internal static readonly List<AsyncOperation> pendingLoads = new List<AsyncOperation>();

		// Hooks the other parts of the stand-in fill in: GUI passes, physics contacts, tweens.
		public static Action<List<MonoBehaviour>> onGUIFrame;
		public static Action afterUpdate, beforeUpdate, endOfFrame;

		static Engine() { GUIFrame.Install(); PhysicsStep.Install(); }

		public static void RegisterScene(string name, Action builder) { sceneBuilders[name] = builder; }
		// A prefab or other asset, built on its first Resources.Load; its objects are not in the scene.
		public static void RegisterAsset(string path, Func<Object> builder) { assetBuilders[path] = builder; assets.Remove(path); }

		internal static Object LoadAsset(string path) {
			if (assets.TryGetValue(path, out var a) && a) return a;
			if (!assetBuilders.TryGetValue(path, out var builder)) return null;
			bool was = buildingAsset;
			buildingAsset = true;
			try { a = builder(); } finally { buildingAsset = was; }
			if (a != null && string.IsNullOrEmpty(a.name)) a.name = path.Substring(path.LastIndexOf('/') + 1);
			assets[path] = a;
			return a;
		}
		// Builds objects outside the scene, as a prefab is (no lifecycle messages).
		public static T BuildAsset<T>(Func<T> builder) {
			bool was = buildingAsset;
			buildingAsset = true;
			try { return builder(); } finally { buildingAsset = was; }
		}

		internal static void Register(GameObject go) { if (!go.isAsset) objects.Add(go); }
		internal static void RegisterBehaviour(MonoBehaviour mb) { behaviours.Add(mb); }
		internal static IEnumerable<GameObject> AllObjects() { return objects.Where(o => !o.destroyed).ToArray(); }

		// Calls a method of the behaviour by name, private ones too; a failure is logged as Unity does.
		internal static object Call(MonoBehaviour mb, string method, params object[] args) {
			MethodInfo mi = FindMethod(mb.GetType(), method, args.Length);
			if (mi == null) return null;
			try {
				object r = mi.Invoke(mb, mi.GetParameters().Length == 0 ? null : args);
				// A coroutine returned from Awake or OnEnable is started here as well, unlike
				// Unity, where only Start among these three can run as a coroutine.
				if (r is IEnumerator e && (method == "Start" || method == "Awake" || method == "OnEnable")) { mb.StartCoroutine(e); return null; }
				return r;
			} catch (TargetInvocationException ex) {
				Debug.LogException(ex.InnerException);
				return null;
			}
		}
		internal static MethodInfo FindMethod(Type type, string name, int argCount) {
			var key = (type, name, argCount);
			if (methodCache.TryGetValue(key, out var mi)) return mi;
			for (Type t = type; t != null && mi == null; t = t.BaseType)
				mi = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(m => m.Name == name && (m.GetParameters().Length == argCount || m.GetParameters().Length == 0 && argCount <= 1));
			methodCache[key] = mi;
			return mi;
		}
		internal static bool HasMethod(MonoBehaviour mb, string name) { return FindMethod(mb.GetType(), name, 0) != null; }

		static bool Live(MonoBehaviour mb) { return mb && mb.enabled && mb.gameObject.activeInHierarchy; }

		// One frame: Start, Update, Invoke, coroutines, LateUpdate, the GUI passes, then the
		// deferred destroys and any scene load.
		public static void Step() {
			Time.frameCount++;
			Time.time += Time.deltaTime;
			Time.timeSinceLevelLoad += Time.deltaTime;
			beforeUpdate?.Invoke();
			RunStarts();
			// FixedUpdate runs exactly once per frame here, just before Update and paced by the
			// frame. Unity instead calls it zero or more times a frame, on the fixed timestep set
			// by Time.fixedDeltaTime.
			foreach (var mb in behaviours.ToArray()) if (Live(mb) && mb.started) { Call(mb, "FixedUpdate"); }
			foreach (var mb in behaviours.ToArray()) if (Live(mb) && mb.started) Call(mb, "Update");
			afterUpdate?.Invoke();
			RunInvokes();
			foreach (var mb in behaviours.ToArray()) if (mb && mb.gameObject.activeInHierarchy)
				foreach (var co in mb.coroutines.ToArray()) co.Resume(false);
			RunStarts();
			foreach (var mb in behaviours.ToArray()) if (Live(mb) && mb.started) Call(mb, "LateUpdate");
			onGUIFrame?.Invoke(behaviours.Where(mb => Live(mb) && HasMethod(mb, "OnGUI")).ToList());
			foreach (var mb in behaviours.ToArray()) if (mb && mb.gameObject.activeInHierarchy)
				foreach (var co in mb.coroutines.ToArray()) co.Resume(true);
			endOfFrame?.Invoke();
			RunDestroys();
			behaviours.RemoveAll(mb => mb.destroyed);
			objects.RemoveAll(go => go.destroyed);
			foreach (var op in pendingLoads.ToArray()) op.Advance();
			if (pendingScene != null) {
				string s = pendingScene;
				pendingScene = null;
				LoadSceneNow(s);
			}
		}

		static void RunStarts() {
			foreach (var mb in behaviours.ToArray())
				if (!mb.started && Live(mb)) { mb.started = true; Call(mb, "Start"); }
		}

		internal static void AddInvoke(MonoBehaviour mb, string method, float delay) {
			invokes.Add(new Invocation { target = mb, method = method, time = Time.time + delay });
		}
		static void RunInvokes() {
			foreach (var inv in invokes.ToArray()) {
				if (!inv.target) { invokes.Remove(inv); continue; }
				if (inv.time > Time.time + 1e-4f || !inv.target.gameObject.activeInHierarchy) continue;
				invokes.Remove(inv);
				Call(inv.target, inv.method);
			}
		}

		internal static void ScheduleDestroy(Object obj, float delay) {
			if (obj.condemned && delay > 0f) return;
			obj.condemned = true;
			pendingDestroy.Add((obj, Time.time + delay));
		}
		static void RunDestroys() {
			foreach (var d in pendingDestroy.ToArray()) {
				if (d.time > Time.time + 1e-4f) continue;
				pendingDestroy.Remove(d);
				if (d.obj) DestroyNow(d.obj);
			}
		}

		internal static void DestroyNow(Object obj) {
			if (obj.destroyed) return;
			if (obj is GameObject go) {
				foreach (Transform child in go.transform) DestroyNow(child.gameObject);
				bool active = go.activeInHierarchy;
				foreach (var c in go.components.ToArray()) {
					if (active) c.OnObjectDeactivated();
					if (c is MonoBehaviour mb && mb.awoken) Call(mb, "OnDestroy");
				}
				go.transform.DetachFromParent();
				foreach (var c in go.components) c.destroyed = true;
				go.destroyed = true;
			} else if (obj is Component c) {
				if (c is Transform) { DestroyNow(c.gameObject); return; }
				if (c.gameObject.activeInHierarchy) c.OnObjectDeactivated();
				if (c is MonoBehaviour mb && mb.awoken) Call(mb, "OnDestroy");
				c.gameObject.components.Remove(c);
				c.destroyed = true;
			} else obj.destroyed = true;
		}

		// Loading a scene destroys every object not kept by DontDestroyOnLoad, then builds the new one.
		public static void LoadSceneNow(string name) {
			foreach (var go in objects.ToArray())
				if (!go.destroyed && go.transform.parent == null && !go.keepOnLoad) DestroyNow(go);
			behaviours.RemoveAll(mb => mb.destroyed);
			objects.RemoveAll(go => go.destroyed);
			invokes.RemoveAll(i => !i.target);
			pendingDestroy.RemoveAll(d => !d.obj);
			Application.loadedLevelName = name;
			Time.timeSinceLevelLoad = 0f;
			if (sceneBuilders.TryGetValue(name, out var builder)) builder();
			else Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
		}

		// Clears every object: for a test that starts afresh. Time goes on, as it does in one run.
		public static void Reset() {
			foreach (var go in objects.ToArray()) if (!go.destroyed && go.transform.parent == null) DestroyNow(go);
			objects.Clear(); behaviours.Clear(); invokes.Clear(); pendingDestroy.Clear(); pendingLoads.Clear();
			pendingScene = null;
			Time.timeSinceLevelLoad = 0f;
		}
	}
}
