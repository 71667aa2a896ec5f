/*
 * Vector helpers: GRFON forms of vectors (space-separated numbers) and signed angles.
 * RunUnitTests checks them and logs an error for each mismatch.
 */
using System.Collections.Generic;
using UnityEngine;
using GRFON;

public static class VectorExtensions {
	public static GrfonValue ToGrfon(this Vector3 v) {
		return new GrfonValue(new List<float>{v.x, v.y, v.z}, "R");
	}

	public static GrfonValue ToGrfon(this Vector2 v) {
		return new GrfonValue(new List<float>{v.x, v.y}, "R");
	}

	static float[] Floats(GrfonNode node) {
		var parts = node.ToString().Split(new[]{' '}, System.StringSplitOptions.RemoveEmptyEntries);
		var result = new float[parts.Length];
		for (int i = 0; i < parts.Length; i++) {
			float.TryParse(parts[i], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out result[i]);
		}
		return result;
	}

	public static Vector2 ToVector2(this GrfonValue value) {
		float[] f = Floats(value);
		return new Vector2(f.Length > 0 ? f[0] : 0, f.Length > 1 ? f[1] : 0);
	}

	// A missing key gives the default.
	public static Vector3 GetVector3(this GrfonCollection data, string key, Vector3 defaultValue = default(Vector3)) {
		if (!data.ContainsKey(key)) return defaultValue;
		float[] f = Floats(data[key]);
		return new Vector3(f.Length > 0 ? f[0] : 0, f.Length > 1 ? f[1] : 0, f.Length > 2 ? f[2] : 0);
	}

	/// Angle of the vector from the +x axis, in degrees from -180 to 180.
	public static float SignedAngle(this Vector2 v) {
		return Mathf.Atan2(v.y, v.x) * Mathf.Rad2Deg;
	}

	/// Angle from one vector to another in degrees, positive when it turns clockwise about axis.
	public static float SignedAngleTo(this Vector3 from, Vector3 to, Vector3 axis) {
		float angle = Vector3.Angle(from, to);
		return Vector3.Dot(axis, Vector3.Cross(from, to)) < 0 ? -angle : angle;
	}

	static void Check(string what, float got, float expected) {
		if (Mathf.Abs(got - expected) > 0.001f) {
			Debug.LogError("VectorExtensions error: " + what + " expected " + expected + ", got " + got);
		}
	}

	// Test utility function
	public static void RunUnitTests() {
		var data = new GrfonCollection();
		data["v"] = new Vector3(1.5f, -2f, 1e6f).ToGrfon();
		Vector3 v = data.GetVector3("v");
		Check("GetVector3 x", v.x, 1.5f);
		Check("GetVector3 y", v.y, -2f);
		Check("GetVector3 z", v.z, 1e6f);
		Check("GetVector3 default", data.GetVector3("missing", Vector3.one).y, 1f);
		Vector2 v2 = new Vector2(0.25f, 7f).ToGrfon().ToVector2();
		Check("ToVector2 x", v2.x, 0.25f);
		Check("ToVector2 y", v2.y, 7f);
		Check("SignedAngle", new Vector2(0, 1).SignedAngle(), 90f);
		Check("SignedAngle negative", new Vector2(0, -1).SignedAngle(), -90f);
		Check("SignedAngleTo", Vector3.forward.SignedAngleTo(Vector3.right, Vector3.up), 90f);
		Check("SignedAngleTo negative", Vector3.forward.SignedAngleTo(Vector3.left, Vector3.up), -90f);
	}
}
