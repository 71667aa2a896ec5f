using UnityEngine;

/// <summary>
/// Small helper class for quickly reading/writing pixels from texture data.
/// NOTE: Be sure to call Apply() when you're done to save changes to the texture!
public class TexPixels {
	private Texture2D	texture;
	private int			left, top;
	private int			width, height;
	private int			offsetX, offsetY;
	private Color[]		pixels;
	
	/// <param name="left">Rectangle left offset from texture origin (always 0,0).</param>
	/// <param name="top">Rectangle top offset from texture origin (always 0,0).</param>
	/// <param name="width">Optional width; if less than 0, full texture width is assumed</param>
	/// <param name="height">Optional height; if less than 0, full texture height is assumed</param>
	public TexPixels(Texture2D texture, int left, int top, int width, int height) {
		this.texture = texture;

		// Make sure we don't exceed texture dimensions
		int right = left + width;
		if (right > texture.width) {
			right = texture.width;
		}
		int bottom = top + height;
		if (bottom > texture.height) {
			bottom = texture.height;
		}

		// Calculate actual rectangle and make sure it's valid (inverted rectangles are stupid, don't want to deal with this often-useless complexity)
		this.left = (left > 0 ? left : 0);
		this.top = (top > 0 ? top : 0);
		this.width = right - this.left;
		if (this.width < 0) {
			this.width = 0;
		}
		this.height = bottom - this.top;
		if (this.height < 0) {
			this.height = 0;
		}

		// Set offsets and get actual pixels rectangle
		offsetX = -this.left;
		offsetY = -this.top;
		pixels = texture.GetPixels(this.left, this.top, this.width, this.height);
	}
	
	/// <summary>
	/// Read the pixel at the specified x,y coordinates (which are offset from the texture rectangle to which this object is bound).
	/// If the coordinates are outside the bounds of the texture rectangle, Color.black is returned.
	public Color Pixel(int x, int y) {
		x += offsetX;
		y += offsetY;

		// Don't allow read beyond edges of texture; treat them as black (non-existent)
		if (x < 0 || x >= width || y < 0 || y >= height) {
			return Color.black;
		}
		
		return pixels[y * width + x];
	}
	
	/// <summary>
	/// Write a pixel to the specified x,y coordinates (which are offset from the texture rectangle to which this object is bound).
	/// Pixels lying outside the texture rectangle cannot be written, since the available pixel data array does not exist.
	/// When you're done, note that you must call Apply() to make the changes visible!
	public void SetPixel(int x, int y, Color c) {
		x += offsetX;
		y += offsetY;

		// Don't allow write beyond edges of texture
		if (x < 0 || x >= width || y < 0 || y >= height) {
			return;
		}
		
		pixels[y * width + x] = c;
	}
	
	/// <summary>
	/// Write the internal pixel data back to the texture.
	public void Apply() {
		texture.SetPixels(left, top, width, height, pixels);
		texture.Apply();
	}
}
