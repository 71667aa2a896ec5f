// Stand-in for the Unity engine's runtime services (the engine is not available here): Time,
// Application and scene loading, Debug, Resources, PlayerPrefs, coroutine yields and attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine {
	public static class Time {
		/// <summary>
		/// A public field fixed at a thirtieth of a second unless assigned. Unity's Time.deltaTime
		/// is read-only and measured each frame.
		/// </summary>
		public static float deltaTime = 1f / 30f;
		/// <summary>
		/// Unity's default fixed timestep is 0.02 seconds. Here it starts at a thirtieth, the same
		/// as deltaTime.
		/// </summary>
		public static float fixedDeltaTime = 1f / 30f;
		public static float time, timeSinceLevelLoad;
		public static int frameCount;
		static readonly System.Diagnostics.Stopwatch sinceStartup = System.Diagnostics.Stopwatch.StartNew();
		public static float realtimeSinceStartup { get { return (float)sinceStartup.Elapsed.TotalSeconds; } }
	}

	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, LinuxPlayer = 13, LinuxEditor = 16 }

	public static class Application {
		public static string loadedLevelName = "";
		/// <summary>
		/// Always false, whereas Unity returns true when running inside the editor.
		/// </summary>
		public static bool isEditor { get { return false; } }
		/// <summary>
		/// Always reports a Linux player, whatever system the program actually runs on.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		/// <summary>
		/// A writable fixed folder, unlike Unity's read-only path, which on Linux is built from the
		/// company and product names.
		/// </summary>
		public static string persistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), ".config", "unity-player");
		public static bool quitRequested;
		public static event System.Action quitting;

		public static void LoadLevel(string name) { Engine.pendingScene = name; }
		public static AsyncOperation LoadLevelAsync(string name) { return new AsyncOperation(name); }
		/// <summary>
		/// Logs the call, sets quitRequested and raises quitting right away, instead of closing the
		/// player the way Unity does.
		/// </summary>
		public static void Quit() { quitRequested = true; Debug.Log("Application.Quit"); quitting?.Invoke(); }
		/// <summary>
		/// This call and the next two only log. No browser is opened, no page script is called and
		/// no screenshot file is written, all of which Unity does.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }
		public static void ExternalCall(string function, params object[] args) { Debug.Log("Application.ExternalCall: " + function); }
		public static void CaptureScreenshot(string path) { Debug.Log("Application.CaptureScreenshot: " + path); }
	}

	public class YieldInstruction { }
	/// <summary>
	/// Unlike Unity's abstract class, this one has no keepWaiting and is not an enumerator. A
	/// coroutine that yields one falls into the default case of Ready and resumes on the next
	/// frame.
	/// </summary>
	public class CustomYieldInstruction : YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction {
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }

	// A scene loaded in the background: done at the end of the frame after it was asked for.
	public class AsyncOperation : YieldInstruction {
		readonly string scene;
		public bool isDone;
		public float progress;
		internal AsyncOperation(string scene) { this.scene = scene; Engine.pendingLoads.Add(this); }
		internal void Advance() {
			Engine.pendingLoads.Remove(this);
			progress = 1f;
			Engine.LoadSceneNow(scene);
			isDone = true;
		}
	}

	// A running coroutine: its stack of enumerators and what it waits for.
	public sealed class Coroutine : YieldInstruction {
		readonly MonoBehaviour owner;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		object waitingFor;
		float resumeTime;
		internal bool done;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; stack.Push(routine); }
		internal void Stop() { done = true; owner.coroutines.Remove(this); }

		bool Ready(bool endOfFrame) {
			switch (waitingFor) {
			case null: return !endOfFrame;
			case WaitForEndOfFrame _: return endOfFrame;
			case WaitForSeconds _: return !endOfFrame && Time.time >= resumeTime - 1e-4f;
			case Coroutine c: return c.done;
			case AsyncOperation op: return op.isDone;
			case WWW w: return w.isDone;
			default: return !endOfFrame;
			}
		}
		internal void Resume(bool endOfFrame) {
			if (done || !Ready(endOfFrame)) return;
			Step();
		}
		internal void Step() {
			waitingFor = null;
			while (stack.Count > 0) {
				IEnumerator top = stack.Peek();
				bool more;
				try { more = top.MoveNext(); } catch (Exception e) { Debug.LogException(e); Stop(); return; }
				if (done) return;
				if (!more) { stack.Pop(); continue; }
				object y = top.Current;
				if (y is IEnumerator nested) { stack.Push(nested); continue; }
				waitingFor = y;
				if (y is WaitForSeconds w) resumeTime = Time.time + w.seconds;
				return;
			}
			Stop();
		}
	}

	public static class Debug {
		public static System.Action<string> logHandler = Console.WriteLine;
		public static void Log(object message) { logHandler(ToText(message)); }
		/// <summary>
		/// The context object is ignored. Unity uses it to highlight the object in the editor.
		/// </summary>
		public static void Log(object message, Object context) { Log(message); }
		public static void LogWarning(object message) { logHandler("Warning: " + ToText(message)); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogError(object message) { logHandler("Error: " + ToText(message)); }
		public static void LogError(object message, Object context) { LogError(message); }
		public static void LogException(Exception e) { logHandler("Exception: " + e); }
		/// <summary>
		/// Empty body, so nothing is drawn, whereas Unity draws the line in the Scene view.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end, Color color = default(Color), float duration = 0f, bool depthTest = true) { }
		static string ToText(object m) { return m == null ? "Null" : m.ToString(); }
	}

	public class TextAsset : Object {
		public readonly byte[] bytes;
		public TextAsset(byte[] bytes) { this.bytes = bytes; }
		public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }
		public override string ToString() { return text; }
	}

	// Loads from the prefab builders the host registers, then from the game's Resources folder as
	// copied beside the program; unknown materials, shaders, sprites and clips are blank placeholders.
	public static class Resources {
		public static string folder = Path.Combine(AppContext.BaseDirectory, "Resources");
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static Object Load(string path, Type type) {
			Object a = Engine.LoadAsset(path);
			if (a != null) return type.IsInstanceOfType(a) ? a : (a as GameObject)?.GetComponent(type);
			string key = path + "|" + type.Name;
			// A path found missing stays missing, so it is not looked up on disk again.
			if (loaded.TryGetValue(key, out a) && (ReferenceEquals(a, null) || a)) return a;
			a = LoadFile(path, type) ?? Placeholder(path, type);
			loaded[key] = a;
			return a;
		}

		static Object LoadFile(string path, Type type) {
			string full = Path.Combine(folder, path);
			string dir = Path.GetDirectoryName(full);
			if (!Directory.Exists(dir)) return null;
			string file = Directory.GetFiles(dir, Path.GetFileName(full) + ".*").FirstOrDefault(f => !f.EndsWith(".meta"));
			return file == null ? null : FromFile(file, type);
		}
		static Object FromFile(string file, Type type) {
			Object a;
			string ext = Path.GetExtension(file).ToLowerInvariant();
			if (ext == ".png" || ext == ".jpg") {
				var tex = new Texture2D(2, 2);
				tex.LoadImage(File.ReadAllBytes(file));
				a = tex;
				if (type == typeof(Sprite)) a = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
			} else a = new TextAsset(File.ReadAllBytes(file));
			a.name = Path.GetFileNameWithoutExtension(file);
			return type.IsInstanceOfType(a) ? a : null;
		}
		static Object Placeholder(string path, Type type) {
			Object a = null;
			if (type == typeof(Material) || type == typeof(Object) && path.StartsWith("Materials/")) a = new Material(Shader.Find("Standard"));
			else if (type == typeof(Shader)) a = Shader.Find(path);
			else if (type == typeof(AudioClip)) a = new AudioClip();
			else if (type == typeof(Sprite)) a = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
			if (a != null) a.name = path.Substring(path.LastIndexOf('/') + 1);
			return a;
		}

		public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }
		public static T[] LoadAll<T>(string path) where T : Object { return LoadAll(path, typeof(T)).Cast<T>().ToArray(); }
		public static Object[] LoadAll(string path, Type type) {
			string dir = Path.Combine(folder, path);
			if (!Directory.Exists(dir)) return new Object[0];
			return Directory.GetFiles(dir).Where(f => !f.EndsWith(".meta")).OrderBy(f => f, StringComparer.Ordinal)
				.Select(f => FromFile(f, type)).Where(a => a != null).ToArray();
		}
	}

	// PlayerPrefs kept as "key<TAB>value" lines in a file in the data folder.
	public static class PlayerPrefs {
		static Dictionary<string, string> prefs;
		static string loadedFrom;
		static string File() { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); }
		static Dictionary<string, string> Prefs() {
			if (prefs != null && loadedFrom == File()) return prefs;
			prefs = new Dictionary<string, string>();
			loadedFrom = File();
			if (System.IO.File.Exists(File()))
				foreach (var line in System.IO.File.ReadAllLines(File())) {
					int tab = line.IndexOf('\t');
					if (tab > 0) prefs[line.Substring(0, tab)] = line.Substring(tab + 1).Replace("\\n", "\n");
				}
			return prefs;
		}
		public static string GetString(string key, string def = "") { return Prefs().TryGetValue(key, out var v) ? v : def; }
		public static void SetString(string key, string value) { Prefs()[key] = value; }
		public static float GetFloat(string key, float def = 0f) { return float.TryParse(GetString(key, null), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var f) ? f : def; }
		/// <summary>
		/// Only this call writes the file. Unity also saves PlayerPrefs on its own when the
		/// application quits.
		/// </summary>
		public static void Save() {
			Directory.CreateDirectory(Application.persistentDataPath);
			System.IO.File.WriteAllLines(File(), Prefs().Select(p => p.Key + "\t" + p.Value.Replace("\n", "\\n")));
		}
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute {
		public Type m_Type0, m_Type1, m_Type2;
		public RequireComponent(Type t) { m_Type0 = t; }
		public RequireComponent(Type t0, Type t1) { m_Type0 = t0; m_Type1 = t1; }
		public RequireComponent(Type t0, Type t1, Type t2) { m_Type0 = t0; m_Type1 = t1; m_Type2 = t2; }
	}
	public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
	public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
	public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
	public class ContextMenu : Attribute { public ContextMenu(string item) { } }
	public class HideInInspector : Attribute { }
	public class ExecuteInEditMode : Attribute { }
}

namespace UnityEngine.SceneManagement {
	public static class SceneManager {
		public static void LoadScene(string name) { Application.LoadLevel(name); }
	}
}
