/*
 * Builds hemisphere parts, optionally split into latitude bands with a window band, and estimates
 * how much light reaches a part's windows given what stands above or below it. LightAtWindows
 * gathers the other parts on one side of the part, nearest first, and applies each one's shadow to
 * a LightCalc sized from the part's window radii. LightingReadout turns a part's stored light
 * level into a percentage readout. HasMirror checks for a mirror facing a given direction.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public static class HabPartUtils  {
	/// <summary>
	/// 0 means not yet looked up; the index is fetched by layer name on first access and cached.
	/// </summary>
	private static int _windowLayer = 0;
	public static int windowLayer {
		get {
			if(_windowLayer == 0)
				_windowLayer = LayerMask.NameToLayer("Windows");
			return _windowLayer;
		}
	}

	/// <summary>
	/// With windows, three children each get their own hemisphere mesh and collider: OuterPart up
	/// to latitude 45, Window from 45 to 70 on the window layer, and InnerPart from 70. Reading
	/// r.material creates a per-renderer copy, so setting its color leaves mainMat unchanged. The
	/// default mainColor is transparent black. A Renderer must be present once HemisphereMesh is
	/// added.
	/// </summary>
	public static GameObject CreateHemisphere(string name, Transform parent, bool withWindows, 
	                                          Material mainMat, Material windowMat, Color mainColor=new Color())
	{
		GameObject newObj = new GameObject();
		
		newObj.name = name;
		newObj.transform.SetParent(parent, false);
		
		if(withWindows)
		{
			for (uint i = 0; i < 3; i++)
			{
				GameObject subObj = new GameObject();
				subObj.transform.SetParent(newObj.transform, false);
				HemisphereMesh mesh = subObj.AddComponent<HemisphereMesh>();
				Renderer r = subObj.GetComponent<Renderer>();
				
				subObj.AddComponent<MeshCollider>();
				
				switch (i)
				{
				case 0:
					subObj.name = "OuterPart";
					mesh.maxLatitude = 45f;
					r.material = mainMat;
					r.material.color = mainColor;
					break;
				case 1:
					subObj.name = "Window";
					mesh.minLatitude = 45f;
					mesh.maxLatitude = 70f;
					r.material = windowMat;
					subObj.layer = HabPartUtils.windowLayer;
					break;
				case 2:
					subObj.name = "InnerPart";
					mesh.minLatitude = 70f;
					r.material = mainMat;
					r.material.color = mainColor;
					break;
				}
			}
		}
		else
		{
			newObj.AddComponent<HemisphereMesh>();
			newObj.GetComponent<Renderer>().material = mainMat;
			newObj.GetComponent<Renderer>().material.color = mainColor;
			newObj.AddComponent<MeshCollider>();
		}
		
		return newObj;
	}

	/// <summary>
	/// Example: a radius of 10 gives 5 and about 7.07.
	/// </summary>
	public static void HemisphereWindowRadii(float sphereRadius, out float minRadius, out float maxRadius)
	{
		minRadius = sphereRadius * Mathf.Sin (30f * Mathf.Deg2Rad);
		maxRadius = sphereRadius * Mathf.Sin (45f * Mathf.Deg2Rad);
	}
	
	/// <summary>
	/// The strict comparisons leave out the part itself and any part at the same height. Example:
	/// PortionLight 0.6 and PortionStarlight 0.5 give 0.65.
	/// </summary>
	public static float LightAtWindows(HabPart part, HabDesign design, bool plusYdirection)
	{
		IOrderedEnumerable<HabPart> otherParts;
		if(plusYdirection)
		{
			otherParts = (from p in design.parts 
			              where p.transform.position.y > part.transform.position.y 
			              orderby p.transform.position.y select p);
		}
		else
		{
			otherParts = (from p in design.parts 
			              where p.transform.position.y < part.transform.position.y 
			              orderby p.transform.position.y descending select p);
		}

		float minRadius, maxRadius;
		part.GetWindowRadii(out minRadius, out maxRadius);
		LightCalc lightCalc = new LightCalc(minRadius, maxRadius);
		foreach(HabPart otherPart in otherParts)
		{
			otherPart.ApplyLightShadow(lightCalc, !plusYdirection);
		}
		return lightCalc.PortionLight() + 0.1f * lightCalc.PortionStarlight();
	}

	/// <summary>
	/// The light level is read once when the readout is built, and the update handler only
	/// reformats that captured value. Occlusion applies only to window-lit parts when an orbit is
	/// given. Example: 0.8 with occlusion 0.25 shows "60%", and any value under 0.5 sets caution.
	/// </summary>
	public static Readout LightingReadout(HabPart part, Orbit orbit)
	{
		float avgLight = part.lightLevel;
		if(orbit != null && part.lighting == HabPart.Lighting.Windows)
			avgLight *=  1f - orbit.SunOcclusion();
		
		Readout readout = new Readout("anl/appeal", "Lighting", string.Empty);
		readout.update += (object sender, System.EventArgs e) => {
			(sender as Readout).value = string.Format("{0:0}%", avgLight*100f);
			(sender as Readout).caution = (avgLight < 0.5f);
		};
		readout.infoButtonAction += (object sender, System.EventArgs e) =>
			InfoPanelStatic.Show( ((Readout)sender).BoundsOnScreen, new Vector2(340, 220), "Lighting",
			                     "A space colony will be dark as a cave if you don't provide some light. " +
			                     "This can be artificial (electric) light panels, which are highly efficient and easy to install anywhere; " +
			                     "or windows, which only work with the help of a properly-positioned mirror to reflect sunlight inside." );
		return readout;

	}

	/// <summary>
	/// Returns false for an empty list.
	/// </summary>
	public static bool HasMirror(List<HabPart> parts, bool facingPlusY)
	{
		foreach(HabPart part in parts)
		{
			if(part is HabPartMirror && ((HabPartMirror)part).facePlusY == facingPlusY)
				return true;
		}
		
		return false;
	}


}
