/*
 * Posts gameplay events to the logging URL as compact GRFON text, one request per event. Each Log
 * overload funnels into the collection version, which adds the event name, platform, version,
 * unspent XP, sandbox flag and an editor marker, then starts a coroutine on the single persistent
 * instance. The instance is created on first use if none exists in the scene.
 */
using System.Collections;
using System.Text;
using UnityEngine;
using GRFON;

/// Sends game events to the usage logging server
public class UseLogger : MonoBehaviour {
	static UseLogger _instance;

	public string loggerURL = "http://logs.example/ulgr/log.php";

	/// <summary>
	/// AddComponent runs Awake at once, and Awake stores the new component and logs "Awake" before
	/// the getter returns.
	/// </summary>
	public static UseLogger instance {
		get {
			if (_instance == null) {
				GameObject holder = new GameObject("UseLogger");
				_instance = holder.AddComponent<UseLogger>();
			}
			return _instance;
		}
	}

	void Awake() {
		// Set before logging, since Log reads the instance property and would otherwise make a
		// second holder.
		_instance = this;
		Log("Awake", null, (GrfonValue)null);
		Object.DontDestroyOnLoad(gameObject);
	}

	public static void Log(string gameEvent, string extraKey, string extraValue) {
		Log(gameEvent, extraKey, new GrfonValue(extraValue));
	}

	public static void Log(string gameEvent, string extraKey = null, GrfonValue extraValue = null) {
		GrfonCollection data = new GrfonCollection();
		if (extraKey != null) {
			data[extraKey] = extraValue;
		}
		Log(gameEvent, data);
	}

	public static void Log(string gameEvent, GrfonCollection data) {
		data.preferCompactOutput = true;
		if (Application.isEditor) {
			// Marks events sent from the editor so they can be told apart from player builds.
			data["EDITOR"] = 1;
		}
		data["event"] = gameEvent;
		data["platform"] = Application.platform.ToString();
		data["version"] = Constants.VersionString();
		data["xp"] = GlobalGameState.unspentXP;
		data["sandbox"] = GlobalGameState.IsSandbox() ? 1 : 0;
		GrfonBufferOutput output = new GrfonBufferOutput();
		data.SerializeTo(output, true, false);
		string postData = output.Text("\n");
		instance.StartCoroutine(instance.SendRequest(postData));
	}

	IEnumerator SendRequest(string postData) {
		byte[] postBytes = Encoding.UTF8.GetBytes(postData);
		WWW www = new WWW(_instance.loggerURL, postBytes);
		yield return www;
		// Failures are only reported as warnings; the event is not resent.
		if (!string.IsNullOrEmpty(www.error)) {
			Debug.LogWarning(www.error, gameObject);
		}
	}
}
