// Stand-in for the Unity engine's Camera and RenderTexture (the engine is not available here): projection between world, viewport and screen from the camera's pose; rendering is only recorded.
using System;

namespace UnityEngine {
	public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

	public class Camera : Behaviour {
		public float fieldOfView { get; set; } = 60f;
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public Color backgroundColor { get; set; } = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0.019607844f);
		public int cullingMask { get; set; } = -1;
		public float depth { get; set; }
		public RenderTexture targetTexture { get; set; }
		// The normalized viewport rectangle on the screen (or target texture).
		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
		float aspectOverride;
		// How many times Render was called (nothing is drawn).
		[NonSerialized] internal int renderCount;

		static Camera cachedMain;
		static int cachedFrame = -1;

		// The first enabled camera tagged MainCamera on an active object, else the first enabled
		// camera, else the first camera.
		public static Camera main {
			get {
				if (cachedFrame == Time.frameCount && cachedMain && cachedMain.isActiveAndEnabled && cachedMain.CompareTag("MainCamera"))
					return cachedMain;
				Camera firstEnabled = null, first = null;
				foreach (var go in Physics.SceneObjects())
					foreach (var cam in go.GetComponents<Camera>()) {
						if (first == null) first = cam;
						if (!cam.enabled) continue;
						if (go.CompareTag("MainCamera")) {
							cachedMain = cam;
							cachedFrame = Time.frameCount;
							return cam;
						}
						if (firstEnabled == null) firstEnabled = cam;
					}
				return firstEnabled ?? first;
			}
		}

		static int ScreenW { get { return Screen.width > 0 ? Screen.width : 1280; } }
		static int ScreenH { get { return Screen.height > 0 ? Screen.height : 720; } }
		// The pixel rectangle: the viewport rect on the target texture, or on the screen.
		internal Rect PixelRect {
			get {
				float w = targetTexture != null ? targetTexture.width : ScreenW;
				float h = targetTexture != null ? targetTexture.height : ScreenH;
				Rect r = rect;
				return new Rect(r.x * w, r.y * h, r.width * w, r.height * h);
			}
		}
		public int pixelWidth { get { return (int)PixelRect.width; } }
		public int pixelHeight { get { return (int)PixelRect.height; } }
		// Width over height of the pixel rectangle unless set.
		public float aspect {
			get { return aspectOverride > 0f ? aspectOverride : pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f; }
			set { aspectOverride = value; }
		}

		public void Render() { renderCount++; }

		// Camera space: the camera looks down its +Z, with +Y up; scale is ignored, as in Unity.
		Vector3 ToCamera(Vector3 world) { return Quaternion.Inverse(transform.rotation) * (world - transform.position); }
		Vector3 ToWorld(Vector3 local) { return transform.position + transform.rotation * local; }
		float TanHalf { get { return (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); } }

		// Viewport x and y run 0..1 from the bottom left; z is the depth in front of the camera.
		public Vector3 WorldToViewportPoint(Vector3 position) {
			Vector3 v = ToCamera(position);
			float hx, hy;
			if (orthographic) { hy = orthographicSize; hx = hy * aspect; }
			else { hy = v.z * TanHalf; hx = hy * aspect; }
			return new Vector3(0.5f + 0.5f * v.x / hx, 0.5f + 0.5f * v.y / hy, v.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreen(WorldToViewportPoint(position)); }
		public Vector3 ScreenToViewportPoint(Vector3 position) {
			Rect p = PixelRect;
			return new Vector3((position.x - p.x) / p.width, (position.y - p.y) / p.height, position.z);
		}
		Vector3 ViewportToScreen(Vector3 v) {
			Rect p = PixelRect;
			return new Vector3(p.x + v.x * p.width, p.y + v.y * p.height, v.z);
		}
		Vector3 ViewportToWorld(Vector3 v, float z) {
			float sx = 2f * v.x - 1f, sy = 2f * v.y - 1f;
			if (orthographic) return ToWorld(new Vector3(sx * orthographicSize * aspect, sy * orthographicSize, z));
			float t = TanHalf;
			return ToWorld(new Vector3(sx * t * aspect * z, sy * t * z, z));
		}

		// A ray from the near plane through the point; an orthographic camera's rays run parallel.
		public Ray ViewportPointToRay(Vector3 position) {
			Vector3 origin = ViewportToWorld(position, nearClipPlane);
			Vector3 dir = orthographic ? transform.rotation * Vector3.forward : origin - transform.position;
			return new Ray(origin, dir);
		}
		public Ray ScreenPointToRay(Vector3 position) { return ViewportPointToRay(ScreenToViewportPoint(position)); }
	}

	// Records its size; nothing is rendered into it.
	public class RenderTexture : Texture {
		int w, h;
		public int depth;
		public static RenderTexture active;

		public RenderTexture(int width, int height, int depth) { w = width; h = height; this.depth = depth; }
		public override int width { get { return w; } }
		public override int height { get { return h; } }
	}
}
