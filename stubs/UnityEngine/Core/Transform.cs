// Stand-in for the Unity engine's Transform (the engine is not available here): the hierarchy
// and local and world position, rotation and scale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public enum Space { World, Self }

	public class Transform : Component, IEnumerable {
		[System.NonSerialized] Transform parentT;
		readonly List<Transform> children = new List<Transform>();
		/// <summary>
		/// A plain field with no check on what is assigned, unlike Unity's localPosition property,
		/// which rejects NaN or infinite values with an error.
		/// </summary>
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent {
			get { return parentT; }
			set { SetParent(value, true); }
		}
		public Transform root { get { return parentT == null ? this : parentT.root; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		public int GetChildCount() { return children.Count; }
		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays) {
			if (p == parentT) return;
			Vector3 pos = position; Quaternion rot = rotation; Vector3 scale = lossyScale;
			bool wasActive = gameObject.activeInHierarchy;
			if (parentT != null) parentT.children.Remove(this);
			parentT = p;
			if (p != null) p.children.Add(this);
			if (worldPositionStays) {
				position = pos; rotation = rot;
				Vector3 ps = p == null ? Vector3.one : p.lossyScale;
				localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
			bool nowActive = gameObject.activeInHierarchy;
			if (!wasActive && nowActive) gameObject.Activate();
			else if (wasActive && !nowActive) gameObject.Deactivate();
		}
		static float Div(float a, float b) { return b == 0f ? a : a / b; }
		// Hands this transform's pose and place in the hierarchy to a replacing one (a RectTransform).
		internal void MoveTo(Transform t) {
			t.localPosition = localPosition; t.localRotation = localRotation; t.localScale = localScale;
			t.parentT = parentT;
			if (parentT != null) parentT.children[parentT.children.IndexOf(this)] = t;
			parentT = null;
			foreach (var c in children) { c.parentT = t; t.children.Add(c); }
			children.Clear();
		}
		internal void DetachFromParent() { if (parentT != null) { parentT.children.Remove(this); parentT = null; } }

		public Transform Find(string path) {
			Transform t = this;
			foreach (string part in path.Split('/')) {
				Transform found = null;
				foreach (var c in t.children) if (c.name == part) { found = c; break; }
				if (found == null) return null;
				t = found;
			}
			return t;
		}
		public Transform FindChild(string path) { return Find(path); }
		public bool IsChildOf(Transform p) {
			for (Transform t = this; t != null; t = t.parentT) if (t == p) return true;
			return false;
		}

		public Matrix4x4 localToWorldMatrix {
			get {
				var m = Matrix4x4.TRS(localPosition, localRotation, localScale);
				return parentT == null ? m : parentT.localToWorldMatrix * m;
			}
		}
		public Matrix4x4 worldToLocalMatrix { get { return localToWorldMatrix.inverse; } }

		public Vector3 position {
			get { return parentT == null ? localPosition : parentT.TransformPoint(localPosition); }
			set { localPosition = parentT == null ? value : parentT.InverseTransformPoint(value); }
		}
		public Quaternion rotation {
			get { return parentT == null ? localRotation : parentT.rotation * localRotation; }
			set { localRotation = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value; }
		}
		public Vector3 lossyScale {
			get {
				if (parentT == null) return localScale;
				Vector3 ps = parentT.lossyScale;
				return new Vector3(ps.x * localScale.x, ps.y * localScale.y, ps.z * localScale.z);
			}
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }
		public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
		public Vector3 up { get { return rotation * Vector3.up; } set { rotation = Quaternion.FromToRotation(Vector3.up, value); } }
		public Vector3 right { get { return rotation * Vector3.right; } set { rotation = Quaternion.FromToRotation(Vector3.right, value); } }

		public Vector3 TransformPoint(Vector3 p) { return localToWorldMatrix.MultiplyPoint3x4(p); }
		public Vector3 InverseTransformPoint(Vector3 p) { return worldToLocalMatrix.MultiplyPoint3x4(p); }
		public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
		public Vector3 TransformVector(Vector3 v) { return localToWorldMatrix.MultiplyVector(v); }

		public void Translate(Vector3 t, Space space = Space.Self) {
			position += space == Space.Self ? TransformDirection(t) : t;
		}
		public void Translate(float x, float y, float z, Space space = Space.Self) { Translate(new Vector3(x, y, z), space); }
		public void Rotate(Vector3 euler, Space space = Space.Self) {
			Quaternion q = Quaternion.Euler(euler);
			if (space == Space.Self) localRotation = localRotation * q;
			else rotation = q * rotation;
		}
		public void Rotate(float x, float y, float z, Space space = Space.Self) { Rotate(new Vector3(x, y, z), space); }
		public void RotateAround(Vector3 point, Vector3 axis, float angle) {
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}
		public void LookAt(Vector3 target) { LookAt(target, Vector3.up); }
		public void LookAt(Vector3 target, Vector3 worldUp) {
			Vector3 dir = target - position;
			if (dir.sqrMagnitude > 0f) rotation = Quaternion.LookRotation(dir, worldUp);
		}
		public void LookAt(Transform target, Vector3 worldUp) { LookAt(target.position, worldUp); }
	}
}
