/*
 * Loads textures from disk and edits their pixels in place. It can fill every mip level with a
 * color, keeping or replacing alpha, and paint soft elliptical blobs of color or of alpha alone.
 * Each editor writes its changes back with Apply, so the texture must be readable.
 */
using System.IO;
using UnityEngine;

public static class ImageUtils {

  // Loads an image from the file path.
  public static Texture2D LoadImage(string filePath)
  {
    // Returns null when the file is missing; the 2×2 placeholder takes the decoded image's size.
    Texture2D tex = null;
    if(File.Exists(filePath))
    {
      byte[] fileData = File.ReadAllBytes(filePath);
      tex = new Texture2D(2, 2);
      tex.LoadImage(fileData); // This will reset the size of the texture.
    }
    return tex;
  }

	// Set the entire texture to one color. Retains alpha information.
	public static void RecolorImage(Texture2D texture, Color newColor)
	{
		// Every mip level is written directly, so Apply(false) skips regenerating them.
		for(int p=0; p < texture.mipmapCount; p++)
		{
			Color[] colorBlock = texture.GetPixels(p);
			for(int i=0; i<colorBlock.Length; i++) 
				colorBlock[i] = new Color(newColor.r, newColor.g, newColor.b, colorBlock[i].a);
			texture.SetPixels(colorBlock, p);
		}

		texture.Apply(false);
	}

	// Wipes the entire texture clear.
	public static void Clear(this Texture2D texture, Color newColor)
	{
		for(int p=0; p < texture.mipmapCount; p++)
		{
			Color[] colorBlock = texture.GetPixels(p);
			for(int i=0; i<colorBlock.Length; i++) 
				colorBlock[i] = newColor;
			texture.SetPixels(colorBlock, p);
		}
		
		texture.Apply(false);
	}

	/// <summary>
	/// Covers the box from brush − size (inclusive) to brush + size (exclusive). Dividing by
	/// brushSize makes the ellipse's edge lie at distance 1. With brush (50, 50) and size (10, 5),
	/// x runs 40..59 and y 45..54, and pixel (55, 50) has distance 0.5. Each pixel is blended
	/// toward color by the falloff weight.
	/// </summary>
	public static void PaintBlob(Texture2D tex, int brushX, int brushY, Vector2 brushSize, Color color)
	{
		int ulx = brushX - (int)brushSize.x, uly = brushY - (int)brushSize.y;
		int lrx = brushX + (int)brushSize.x, lry = brushY + (int)brushSize.y;
		TexPixels block = new TexPixels(tex, ulx, uly, lrx-ulx, lry-uly);
		for(int y=uly; y<lry; y++) {
			for(int x=ulx; x<lrx; x++) {
				// The integer difference is divided by a float, so fx keeps its fraction.
				float fx = (x - brushX) / brushSize.x; // To -1..1
				float fy = (y - brushY) / brushSize.y;
				float dist = Mathf.Sqrt((fx*fx + fy*fy));
				float frac = MathUtils.GaussFalloff(dist, 1f);
				block.SetPixel(x, y, Color.Lerp(block.Pixel(x,y), color, frac));
			}
		}
		block.Apply();
	}

	/// <summary>
	/// Same box and falloff as PaintBlob, but only alpha moves toward the target and RGB is kept.
	/// </summary>
	public static void PaintBlobAlphaOnly(Texture2D tex, int brushX, int brushY, Vector2 brushSize, float alpha)
	{
		int ulx = brushX - (int)brushSize.x, uly = brushY - (int)brushSize.y;
		int lrx = brushX + (int)brushSize.x, lry = brushY + (int)brushSize.y;
		TexPixels block = new TexPixels(tex, ulx, uly, lrx-ulx, lry-uly);
		for(int y=uly; y<lry; y++) {
			for(int x=ulx; x<lrx; x++) {
				float fx = (x - brushX) / brushSize.x; // To -1..1
				float fy = (y - brushY) / brushSize.y;
				float dist = Mathf.Sqrt((fx*fx + fy*fy));
				float frac = MathUtils.GaussFalloff(dist, 1f);
				Color currentCol = block.Pixel(x,y);
				currentCol.a = Mathf.Lerp(currentCol.a, alpha, frac);
				block.SetPixel(x, y, currentCol);
			}
		}
		block.Apply();
	}


}
