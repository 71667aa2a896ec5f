// Stand-in for the Unity engine's textures (the engine is not available here): pixels kept as colours, PNG through StbImageWriteSharp and StbImageSharp.
using System;
using System.IO;

namespace UnityEngine {
	/// <summary>
	/// Every pixel read or write goes through Level, which builds a missing mip level from the one
	/// above it. Writes are rounded by Store to what the format can hold, so pixels read back as
	/// the real format would give them.
	/// </summary>
	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, RGBA4444 = 13, BGRA32 = 14, RGBAHalf = 17, RGBAFloat = 20 }
	public enum TextureWrapMode { Repeat, Clamp }

	public class Texture : Object {
		public TextureWrapMode wrapMode = TextureWrapMode.Repeat;

		protected Texture() { }
		public virtual int width { get { return 0; } }
		public virtual int height { get { return 0; } }
	}

	// Pixels are stored per mip level as colours, rows bottom-up as in Unity; levels above 0 are
	// rebuilt from level 0 (a 2×2 box filter) when first read after an Apply that updates mipmaps.
	public sealed class Texture2D : Texture {
		int w, h;
		TextureFormat fmt;
		bool mipChain;
		Color[][] levels;
		internal int readPixelsCount;

		Texture2D() { }
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) {
			if (width <= 0 || height <= 0) throw new ArgumentException("Texture has out of range width / height");
			fmt = format;
			mipChain = mipmap;
			Allocate(width, height);
		}

		void Allocate(int width, int height) {
			w = width; h = height;
			levels = new Color[MipCount(width, height, mipChain)][];
			levels[0] = new Color[width * height];
		}
		static int MipCount(int width, int height, bool chain) {
			if (!chain) return 1;
			int n = 1;
			for (int s = Math.Max(width, height); s > 1; s >>= 1) n++;
			return n;
		}

		public override int width { get { return w; } }
		public override int height { get { return h; } }
		public int mipmapCount { get { return levels.Length; } }

		int LevelWidth(int level) { return Math.Max(1, w >> level); }
		int LevelHeight(int level) { return Math.Max(1, h >> level); }
		Color[] Level(int level) {
			if (level < 0 || level >= levels.Length) throw new ArgumentException("Invalid mip level " + level);
			if (levels[level] == null) {
				Color[] src = Level(level - 1);
				int sw = LevelWidth(level - 1), sh = LevelHeight(level - 1), lw = LevelWidth(level), lh = LevelHeight(level);
				var dst = new Color[lw * lh];
				for (int y = 0; y < lh; y++)
					for (int x = 0; x < lw; x++) {
						Color sum = new Color(0f, 0f, 0f, 0f);
						int n = 0;
						for (int dy = 0; dy < 2; dy++)
							for (int dx = 0; dx < 2; dx++) {
								int sx = Math.Min(2 * x + dx, sw - 1), sy = Math.Min(2 * y + dy, sh - 1);
								Color c = src[sy * sw + sx];
								sum = new Color(sum.r + c.r, sum.g + c.g, sum.b + c.b, sum.a + c.a);
								n++;
							}
						dst[y * lw + x] = Store(new Color(sum.r / n, sum.g / n, sum.b / n, sum.a / n));
					}
				levels[level] = dst;
			}
			return levels[level];
		}

		// 8-bit formats keep colours as bytes, so a colour reads back rounded to 1/255; RGB24 has no alpha.
		Color Store(Color c) {
			switch (fmt) {
			case TextureFormat.RGBAHalf:
			case TextureFormat.RGBAFloat:
				return c;
			case TextureFormat.RGB24:
			case TextureFormat.RGB565:
				c.a = 1f;
				break;
			case TextureFormat.Alpha8:
				c = new Color(1f, 1f, 1f, c.a);
				break;
			}
			return (Color)(Color32)c;
		}

		int Wrap(int v, int size) {
			if (wrapMode == TextureWrapMode.Clamp) return Math.Max(0, Math.Min(size - 1, v));
			v %= size;
			return v < 0 ? v + size : v;
		}

		public Color GetPixel(int x, int y) { return Level(0)[Wrap(y, h) * w + Wrap(x, w)]; }

		public Color[] GetPixels(int miplevel) { return (Color[])Level(miplevel).Clone(); }
		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight) { return GetPixels(x, y, blockWidth, blockHeight, 0); }
		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight, int miplevel) {
			Color[] src = Level(miplevel);
			int lw = LevelWidth(miplevel);
			CheckBlock(x, y, blockWidth, blockHeight, miplevel);
			if (blockWidth == 0 || blockHeight == 0) return new Color[0];
			var block = new Color[blockWidth * blockHeight];
			for (int j = 0; j < blockHeight; j++) Array.Copy(src, (y + j) * lw + x, block, j * blockWidth, blockWidth);
			return block;
		}

		public void SetPixels(Color[] colors, int miplevel) { SetPixels(0, 0, LevelWidth(miplevel), LevelHeight(miplevel), colors, miplevel); }
		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors) { SetPixels(x, y, blockWidth, blockHeight, colors, 0); }
		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors, int miplevel) {
			Color[] dst = Level(miplevel);
			int lw = LevelWidth(miplevel);
			CheckBlock(x, y, blockWidth, blockHeight, miplevel);
			if (blockWidth == 0 || blockHeight == 0) return;
			if (colors == null || colors.Length < blockWidth * blockHeight) throw new ArgumentException("Array size must be at least width*height");
			for (int j = 0; j < blockHeight; j++)
				for (int i = 0; i < blockWidth; i++) dst[(y + j) * lw + x + i] = Store(colors[j * blockWidth + i]);
		}

		void CheckBlock(int x, int y, int bw, int bh, int level) {
			if (bw == 0 || bh == 0) return;
			if (x < 0 || y < 0 || bw < 0 || bh < 0 || x + bw > LevelWidth(level) || y + bh > LevelHeight(level))
				throw new ArgumentException("Texture rectangle is out of bounds (" + x + " + " + bw + " > " + LevelWidth(level) + " or " + y + " + " + bh + " > " + LevelHeight(level) + ")");
		}

		// Nothing is uploaded; updating mipmaps marks the smaller levels for rebuilding from level 0.
		public void Apply() { Apply(true, false); }
		/// <summary>
		/// makeNoLongerReadable is ignored in this stub, so the pixels stay readable; in Unity,
		/// true releases the system-memory copy, and later GetPixels calls fail.
		/// </summary>
		public void Apply(bool updateMipmaps, bool makeNoLongerReadable = false) {
			if (updateMipmaps) for (int i = 1; i < levels.Length; i++) levels[i] = null;
		}

		// Nothing is rendered, so there is nothing to read: the pixels stay as they were.
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true) { readPixelsCount++; }

		// PNG rows run top-down, Unity's bottom-up.
		public byte[] EncodeToPNG() {
			bool alpha = fmt != TextureFormat.RGB24 && fmt != TextureFormat.RGB565;
			int comps = alpha ? 4 : 3;
			Color[] px = Level(0);
			var data = new byte[w * h * comps];
			for (int y = 0; y < h; y++)
				for (int x = 0; x < w; x++) {
					Color32 c = px[(h - 1 - y) * w + x];
					int o = (y * w + x) * comps;
					data[o] = c.r; data[o + 1] = c.g; data[o + 2] = c.b;
					if (alpha) data[o + 3] = c.a;
				}
			using (var stream = new MemoryStream()) {
				new StbImageWriteSharp.ImageWriter().WritePng(data, w, h,
					alpha ? StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha : StbImageWriteSharp.ColorComponents.RedGreenBlue, stream);
				return stream.ToArray();
			}
		}

		// Decodes a PNG or JPG, taking its size; PNG gives ARGB32 and JPG RGB24, as Unity's loader does.
		public bool LoadImage(byte[] data) { return LoadImage(data, false); }
		/// <summary>
		/// markNonReadable is ignored in this stub, unlike Unity, where true leaves the loaded
		/// texture unreadable from script.
		/// </summary>
		public bool LoadImage(byte[] data, bool markNonReadable) {
			StbImageSharp.ImageResult img;
			try {
				img = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
			} catch (Exception) {
				return false;
			}
			bool jpg = data.Length > 2 && data[0] == 0xFF && data[1] == 0xD8;
			fmt = jpg ? TextureFormat.RGB24 : TextureFormat.ARGB32;
			Allocate(img.Width, img.Height);
			for (int y = 0; y < h; y++)
				for (int x = 0; x < w; x++) {
					int o = ((h - 1 - y) * w + x) * 4;
					levels[0][y * w + x] = Store(new Color32(img.Data[o], img.Data[o + 1], img.Data[o + 2], img.Data[o + 3]));
				}
			return true;
		}
	}
}
