/*
 * Routes log messages through a Logger chosen per object, filters them by log type, and echoes
 * them to the console and optionally to the screen. The Log extension on any object picks its
 * logger in a fixed order: an ILoggerProvider, then a Logger on the same GameObject, then the
 * shared default instance. The default is claimed by the first Logger to wake, or created on
 * demand by the getter.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class LogOption{
	public string name;
	public bool enabled = true;
}

public class Logger : MonoBehaviour {
	public ScreenPrinter screenPrinter;
	
	public bool defaultEnabled = true;
	/// <summary>
	/// The first entry whose name equals the log type decides; types without an entry use
	/// defaultEnabled.
	/// </summary>
	public List<LogOption> overrides = new List<LogOption>();
	public bool logToScreen = true;

	private static Logger defaultInstance_;
	
	/// <summary>
	/// Make sure there's only a single default. If somebody else has claimed default instance, don't.
	/// </summary>
	void Awake() {
		if (defaultInstance_ == null) {
			defaultInstance_ = this;
		}
	}

	/// <summary>
	/// Make sure to release default instance claim at some point.
	/// </summary>
	void OnDestroy() {
		if (defaultInstance_ == this) {
			defaultInstance_ = null;
		}
	}
	
	public static Logger defaultInstance {
		/// <summary>
		/// Lazy initialization when first accessed, if there's nothing that has claimed it in Awake().
		/// </summary>
		get {
			if (defaultInstance_ == null) {
				// Lazily create if somebody is trying to ask for it
				GameObject go = new GameObject();
				go.name = "Logger";
				// AddComponent runs Awake at once, which already claims the default slot, and the
				// next line reads the same component back.
				go.AddComponent<Logger>(); // Claim default instance
				defaultInstance_ = go.GetComponent<Logger>();
			}
			return defaultInstance_;
		}
	}

	public void Log(string logType, string s) {
		bool enable = defaultEnabled;
		
		// Check for logging overrides
		foreach (LogOption o in overrides) {
			if (o.name == logType) {
				enable = o.enabled;
				break;
			}
		}
		
		if (enable) {
			string message = logType + ": " + s;
			// Log to standard output
			Debug.Log(message);
			
			// Log to game view, too
			if (logToScreen) {
				if (screenPrinter) {
					screenPrinter.LocalPrint(message);
				}
				else
				{
					ScreenPrinter.Print(message);
				}
			}
		}
	}
}

public interface ILoggerProvider {
	Logger GetLogger();
	string GetLogType();
}

// Extension functions on Object to support logging
public static class LoggerExtensions {
	
	// Log from this object
	public static void Log(this System.Object me, string s, string name = "") {
		// Search for logger passed in
		Logger l = null;
		ILoggerProvider p = me as ILoggerProvider;
		if (p != null) {
			l = p.GetLogger();
			if (name == string.Empty) {
				name = p.GetLogType();
			}
		}
		
		// Search for logger on self
		if (l == null) {
			MonoBehaviour m = me as MonoBehaviour;
			if (m != null) {
				l = m.GetComponent<Logger>();
				// A log type from a provider is kept. Only an empty name is replaced by the
				// GameObject's name, and plain objects log under an empty type.
				if (name == string.Empty && m.gameObject != null) {
					name = m.gameObject.name;
				}
			}
		}
		
		// Search for default logger
		if (l == null) {
			l = Logger.defaultInstance;
		}
		
		if (l == null) {
			// No logger available
			Debug.Log("NULL LOGGER: " + name + ": " + s);
			return;
		}
		
		l.Log(name, s);
	}
	
}
