// Stand-in for the Unity engine's RectTransform and CanvasGroup (the engine is not available here): anchors, size and position of uGUI rectangles.
namespace UnityEngine {
	// A Transform with a rectangle placed by anchors in its parent's rectangle. A GameObject gets
	// one in place of its Transform through AddComponent<RectTransform>() or a uGUI component.
	public sealed class RectTransform : Transform {
		Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f), m_AnchorMax = new Vector2(0.5f, 0.5f);
		Vector2 m_SizeDelta = new Vector2(100f, 100f), m_Pivot = new Vector2(0.5f, 0.5f);
		Vector2 m_AnchoredPosition;
		// The localPosition that m_AnchoredPosition was last worked out for.
		Vector3 m_SyncedLocal;

		// The pivot's position relative to the anchor reference point. Moving the transform by its
		// position changes it; changing anchors or pivot keeps it, as in Unity.
		public Vector2 anchoredPosition {
			get {
				if (!localPosition.Equals(m_SyncedLocal)) {
					Vector2 r = AnchorReference();
					m_AnchoredPosition = new Vector2(localPosition.x - r.x, localPosition.y - r.y);
					m_SyncedLocal = localPosition;
				}
				return m_AnchoredPosition;
			}
			set {
				Vector2 r = AnchorReference();
				m_AnchoredPosition = value;
				localPosition = new Vector3(r.x + value.x, r.y + value.y, localPosition.z);
				m_SyncedLocal = localPosition;
			}
		}
		public Vector2 anchorMin { get { return m_AnchorMin; } set { Vector2 p = anchoredPosition; m_AnchorMin = value; anchoredPosition = p; } }
		public Vector2 anchorMax { get { return m_AnchorMax; } set { Vector2 p = anchoredPosition; m_AnchorMax = value; anchoredPosition = p; } }
		public Vector2 sizeDelta { get { return m_SizeDelta; } set { m_SizeDelta = value; } }

		// The rectangle in local space: the size is sizeDelta plus the anchors' spread of the
		// parent's size, and the pivot sits at the origin.
		public Rect rect {
			get {
				Vector2 ps = ParentSize();
				float w = m_SizeDelta.x + (m_AnchorMax.x - m_AnchorMin.x) * ps.x;
				float h = m_SizeDelta.y + (m_AnchorMax.y - m_AnchorMin.y) * ps.y;
				return new Rect(-m_Pivot.x * w, -m_Pivot.y * h, w, h);
			}
		}

		Vector2 ParentSize() {
			var p = parent as RectTransform;
			return p == null ? Vector2.zero : p.rect.size;
		}
		// Where anchoredPosition is measured from, in the parent's local space; a parent without a
		// rectangle counts as an empty one at its origin.
		Vector2 AnchorReference() {
			var p = parent as RectTransform;
			if (p == null) return Vector2.zero;
			Rect pr = p.rect;
			float ax = m_AnchorMin.x + (m_AnchorMax.x - m_AnchorMin.x) * m_Pivot.x;
			float ay = m_AnchorMin.y + (m_AnchorMax.y - m_AnchorMin.y) * m_Pivot.y;
			return new Vector2(pr.xMin + pr.width * ax, pr.yMin + pr.height * ay);
		}
	}

	// Fades and locks a uGUI subtree: alpha multiplies, interactable false disables the Selectables below.
	public sealed class CanvasGroup : Behaviour {
		[SerializeField] float m_Alpha = 1f;
		[SerializeField] bool m_Interactable = true;

		public float alpha { get { return m_Alpha; } set { m_Alpha = value; } }
		public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }

		// Whether the enabled groups on the object and above it let its controls be used.
		internal static bool AllowsInteraction(GameObject go) {
			for (Transform t = go.transform; t != null; t = t.parent)
				foreach (var g in t.GetComponents<CanvasGroup>()) if (g.enabled && !g.m_Interactable) return false;
			return true;
		}

		// The product of the enabled groups' alphas on the object and above it.
		internal static float EffectiveAlpha(GameObject go) {
			float a = 1f;
			for (Transform t = go.transform; t != null; t = t.parent) {
				foreach (var g in t.GetComponents<CanvasGroup>()) {
					if (!g.enabled) continue;
					a *= g.m_Alpha;
				}
			}
			return a;
		}
	}
}
