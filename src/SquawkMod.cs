/*
 * A squawk mod: extra resident messages for the Squawker feed. Each unkeyed entry of the mod file
 * is one message with the context it is said in, a weight (its urgency when chosen), an icon
 * name, an optional user ID and text whose "[a|b]" options are picked at random. Optional "min"
 * and "max" collections limit an entry to colonies whose named numbers (fields of the colony, or
 * else of the hab part, such as residents or percentCO2) lie in range. GetSquawk picks one of the
 * entries that fit, at random by weight.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using GRFON;
using UnityEngine;

public class SquawkMod : Mod {

	// where the game asks for squawks
	public enum Context { ManageMode }

	// what a squawk may look at when deciding whether it fits
	public class ContextData {
		public readonly Colony colony;
		public readonly HabPart part;

		public ContextData(Colony colony, HabPart part) {
			this.colony = colony;
			this.part = part;
		}
	}

	private class Entry {
		public Context context;
		public int weight;
		public Squawk.Icon icon;
		public string userID;	// null for a random one each time
		public string text;
		public Dictionary<string, float> min = new Dictionary<string, float>();
		public Dictionary<string, float> max = new Dictionary<string, float>();
	}

	private List<Entry> entries = new List<Entry>();

	public SquawkMod(GrfonCollection data, string source) : base(source) {
		foreach (GrfonNode node in data) {
			GrfonCollection item = node as GrfonCollection;
			if (item == null) {
				continue;
			}
			Entry e = new Entry();
			e.text = item.GetString("text", string.Empty);
			if (string.IsNullOrEmpty(e.text)) {
				Debug.LogWarning(source + ": squawk on line " + item.lineNum + " has no text");
				continue;
			}
			string contextName = item.GetString("context", Context.ManageMode.ToString());
			if (!Enum.TryParse(contextName, true, out e.context) || !Enum.IsDefined(typeof(Context), e.context)) {
				Debug.LogWarning(source + ": squawk on line " + item.lineNum + " has unknown context " + contextName);
				continue;
			}
			e.weight = item.GetInt("weight", 10);
			e.icon = Squawk.IconFromString(item.GetString("icon", string.Empty));
			e.userID = item.GetString("user", null);
			ReadLimits(item.GetCollection("min"), e.min);
			ReadLimits(item.GetCollection("max"), e.max);
			entries.Add(e);
		}
	}

	// Picks one of the entries for the context that fit the data, at random by weight, and makes
	// its squawk; weight is that entry's weight. Null (and weight 0) when none fit.
	public Squawk GetSquawk(Context context, ContextData data, out int weight) {
		List<Entry> fitting = new List<Entry>();
		int total = 0;
		foreach (Entry e in entries) {
			if (e.context == context && e.weight > 0 && Fits(e, data)) {
				fitting.Add(e);
				total += e.weight;
			}
		}
		weight = 0;
		if (total == 0) {
			return null;
		}

		int r = UnityEngine.Random.Range(0, total);
		foreach (Entry e in fitting) {
			if (r < e.weight) {
				weight = e.weight;
				string user = e.userID ?? Squawk.RandomUserID();
				return new Squawk(user, TextUtils.Collapse(e.text), e.icon);
			}
			r -= e.weight;
		}
		return null;
	}

	// ------------------------------------------------------------------------

	private static void ReadLimits(GrfonCollection limits, Dictionary<string, float> into) {
		if (limits == null) {
			return;
		}
		foreach (string key in limits.Keys) {
			into[key] = limits.GetFloat(key, 0);
		}
	}

	private static bool Fits(Entry e, ContextData data) {
		foreach (KeyValuePair<string, float> limit in e.min) {
			float val;
			if (!TryGetNumber(data, limit.Key, out val) || val < limit.Value) {
				return false;
			}
		}
		foreach (KeyValuePair<string, float> limit in e.max) {
			float val;
			if (!TryGetNumber(data, limit.Key, out val) || val > limit.Value) {
				return false;
			}
		}
		return true;
	}

	// A public numeric field or property of the colony, or else of the hab part, by name.
	private static bool TryGetNumber(ContextData data, string name, out float value) {
		if (data != null) {
			if (TryGetNumber(data.colony, name, out value)) {
				return true;
			}
			if (TryGetNumber(data.part, name, out value)) {
				return true;
			}
		}
		value = 0;
		return false;
	}

	private static bool TryGetNumber(object obj, string name, out float value) {
		value = 0;
		if (obj == null) {
			return false;
		}
		object raw = null;
		FieldInfo field = obj.GetType().GetField(name, BindingFlags.Public | BindingFlags.Instance);
		if (field != null) {
			raw = field.GetValue(obj);
		}
		else {
			PropertyInfo prop = obj.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
			if (prop != null && prop.GetIndexParameters().Length == 0) {
				raw = prop.GetValue(obj, null);
			}
		}
		if (raw is int || raw is long || raw is float || raw is double) {
			value = Convert.ToSingle(raw);
			return true;
		}
		return false;
	}
}
