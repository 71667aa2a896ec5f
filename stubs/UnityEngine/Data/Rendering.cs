// Stand-in for the Unity engine's rendering components and assets (the engine is not available here): values are kept, nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public sealed class MeshFilter : Component {
		public Mesh sharedMesh;

		// Kept plain: mesh is the shared mesh itself; a filter without one gets a new empty mesh.
		public Mesh mesh {
			get {
				if (sharedMesh == null) sharedMesh = new Mesh();
				return sharedMesh;
			}
			set { sharedMesh = value; }
		}
	}

	public class Renderer : Component {
		[SerializeField] bool enabledFlag = true;
		[SerializeField] List<Material> mats = new List<Material> { Material.DefaultMaterial };

		public bool enabled { get { return enabledFlag; } set { enabledFlag = value; } }

		public Material sharedMaterial {
			get { return mats.Count > 0 ? mats[0] : null; }
			set { if (mats.Count == 0) mats.Add(value); else mats[0] = value; }
		}
		public Material[] sharedMaterials {
			get { return mats.ToArray(); }
			set { mats = new List<Material>(value ?? new Material[0]); }
		}

		// As in Unity, reading material gives this renderer its own copy of the shared material the
		// first time ("name (Instance)"), and later reads return that copy.
		public Material material {
			get {
				if (mats.Count == 0 || mats[0] == null) return null;
				mats[0] = Own(mats[0]);
				return mats[0];
			}
			set { sharedMaterial = value; }
		}
		public Material[] materials {
			get {
				for (int i = 0; i < mats.Count; i++) if (mats[i] != null) mats[i] = Own(mats[i]);
				return mats.ToArray();
			}
			set { sharedMaterials = value; }
		}
		Material Own(Material m) {
			if (m.owner == this) return m;
			var copy = new Material(m) { name = m.name + " (Instance)" };
			copy.owner = this;
			return copy;
		}

		// The world-space box around the renderer's mesh (or sprite).
		public Bounds bounds {
			get {
				Transform t = transform;
				if (!LocalBounds(out Bounds local)) return new Bounds(t.position, Vector3.zero);
				Matrix4x4 m = t.localToWorldMatrix;
				Vector3 c = local.center, e = local.extents;
				var b = new Bounds(m.MultiplyPoint3x4(c), Vector3.zero);
				for (int i = 0; i < 8; i++)
					b.Encapsulate(m.MultiplyPoint3x4(c + new Vector3((i & 1) != 0 ? e.x : -e.x, (i & 2) != 0 ? e.y : -e.y, (i & 4) != 0 ? e.z : -e.z)));
				return b;
			}
		}
		internal virtual bool LocalBounds(out Bounds b) {
			MeshFilter f = GetComponent<MeshFilter>();
			b = f != null && f.sharedMesh != null ? f.sharedMesh.bounds : new Bounds();
			return f != null && f.sharedMesh != null;
		}
	}

	public class MeshRenderer : Renderer { }

	public sealed class SpriteRenderer : Renderer {
		public Sprite sprite;

		internal override bool LocalBounds(out Bounds b) {
			b = sprite != null ? sprite.bounds : new Bounds();
			return sprite != null;
		}
	}

	// A placeholder: no shader code exists here, only the name.
	public sealed class Shader : Object {
		static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();

		Shader() { }
		public static Shader Find(string name) {
			if (!found.TryGetValue(name, out Shader s)) found[name] = s = new Shader { name = name };
			return s;
		}
	}

	// Material properties kept by name; a [Serializable] class so that Instantiate copies them.
	[Serializable]
	class PropertySheet {
		public List<string> names = new List<string>();
		public List<object> values = new List<object>();

		public bool Has(string name) { return names.IndexOf(name) >= 0; }
		public object Get(string name) { int i = names.IndexOf(name); return i >= 0 ? values[i] : null; }
		public void Set(string name, object value) {
			int i = names.IndexOf(name);
			if (i >= 0) values[i] = value; else { names.Add(name); values.Add(value); }
		}
		public PropertySheet Copy() {
			return new PropertySheet { names = new List<string>(names), values = new List<object>(values) };
		}
	}

	public class Material : Object {
		[SerializeField] Shader shaderRef;
		[SerializeField] PropertySheet props = new PropertySheet();
		[NonSerialized] internal Renderer owner;

		static Material defaultMaterial;
		internal static Material DefaultMaterial {
			get { return defaultMaterial ?? (defaultMaterial = new Material(Shader.Find("Standard")) { name = "Default-Material" }); }
		}

		Material() { }
		public Material(Shader shader) { shaderRef = shader; }
		public Material(Material source) {
			shaderRef = source.shaderRef;
			props = source.props.Copy();
			name = source.name;
		}

		public Shader shader { get { return shaderRef; } set { shaderRef = value; } }

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

		// The common properties every placeholder shader is taken to have, and any that were set.
		public bool HasProperty(string name) { return name == "_Color" || name == "_MainTex" || props.Has(name); }

		public void SetColor(string name, Color value) { props.Set(name, value); }
		public Color GetColor(string name) {
			object v = props.Get(name);
			return v is Color c ? c : name == "_Color" ? Color.white : new Color(0f, 0f, 0f, 0f);
		}
		public void SetFloat(string name, float value) { props.Set(name, value); }
		public void SetTexture(string name, Texture value) { props.Set(name, value); }
		public Texture GetTexture(string name) { return props.Get(name) as Texture; }

		// Scale and offset kept together as Unity's name_ST vector (scale xy, offset zw).
		Vector4 ST(string name) { return props.Get(name + "_ST") is Vector4 v ? v : new Vector4(1f, 1f, 0f, 0f); }
		public void SetTextureScale(string name, Vector2 value) { Vector4 st = ST(name); props.Set(name + "_ST", new Vector4(value.x, value.y, st.z, st.w)); }
	}

	public sealed class Sprite : Object {
		Rect area;
		Vector2 pivotPixels;
		float ppu;

		Sprite() { }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) {
			return new Sprite { area = rect, pivotPixels = new Vector2(pivot.x * rect.width, pivot.y * rect.height), ppu = pixelsPerUnit };
		}

		// In local units, around the pivot.
		public Bounds bounds {
			get {
				var size = new Vector3(area.width / ppu, area.height / ppu, 0f);
				var centre = new Vector3((area.width * 0.5f - pivotPixels.x) / ppu, (area.height * 0.5f - pivotPixels.y) / ppu, 0f);
				return new Bounds(centre, size);
			}
		}
	}

	public sealed class Light : Behaviour {
		public float intensity = 1f;
		public float range = 10f;
	}

	public sealed class LensFlare : Behaviour {
		public float brightness = 1f;
	}

	public static class RenderSettings {
		public static Color ambientLight = new Color(0.2f, 0.2f, 0.2f, 1f);
		public static float ambientIntensity = 1f;
	}
}
