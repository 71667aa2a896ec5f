using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Linq;
using System;
using GRFON;

[Serializable]
public class HabDesign {
	public string name;

	public List<HabPart> parts;
	
	public HabDesign() {
		parts = new List<HabPart>();
		name = "Untitled";
	}

	/// <summary>
	/// Gets the number of parts in the design.
	/// </summary>
	public int PartCount {
		get {
			return parts.Count;
		}
	}

	public int LivablePartCount {
		get {
			return parts.Count(p => p.IsHabModule() && p.LivableArea(45f, 0.5f, 1.1f) > 0f);
		}
	}

	public virtual float AchivementCondValue(Achievement.ConditionLHS lhs, Orbit orbit) {
		switch (lhs) {
		case Achievement.ConditionLHS.PartCount:
			return PartCount;

		case Achievement.ConditionLHS.LivablePartCount:
			return LivablePartCount;
	
		case Achievement.ConditionLHS.Temperature:
			return CalcSmartTemperature(orbit);
	
		}
		return 0;
	}

	public float LivableArea() {
		return parts.Sum(p => p.LivableArea(45f, 0.5f, 1.1f));
	}

	public void AddPart(HabPart part) {
		parts.Add(part);
	}

	public bool Contains(HabPart part) {
		return parts.Contains(part);
	}

	public HabPart CreatePart(string className) {
		var part = Instantiate(className);
		AddPart(part);
		return part;
	}

	// Don't expose this publicly, as AddPart()/RemovePart() are the only functions
	// that should be messing with parts. But a number of views need to iterate through
	// parts, and it seems inefficient to create a new container for that purpose.
	public int IndexOfPart(HabPart part) {
		return parts.IndexOf(part);
	}

	private HabPart Instantiate(string className) {
		var newPartObj = new GameObject();
		newPartObj.name = className.Replace("HabPart", string.Empty);
		var type = Type.GetType(className + ",Assembly-CSharp");
		var habPart = typeof(HabPart).IsAssignableFrom(type) ? newPartObj.AddComponent(type) as HabPart : null;
		if (habPart) {
			habPart.Initialize();
		} else {
			UnityEngine.Object.Destroy(newPartObj);	// no part of that type: leave no stray object
		}
		return habPart;
	}

	public HabPart PartAtIndex(int index) {
		if (index < 0 || index >= parts.Count) {
			return null;
		}
		return parts[index];
	}

	public void RemovePart(HabPart part) {
		parts.Remove(part);
	}

	public float TotalMass() {
		return parts.Sum(p => p.Mass());
	}

	public double TotalCost(Orbit orbit) {
		return parts.Sum(p => p.Cost(orbit));
	}

	/// <summary>
	/// Gets the center-of-mass in model coordinates (X centered on Y-axis, Y up).
	/// </summary>
	/// <returns>Model coordinates of centre of mass</returns>
	public Vector3 CenterOfMass() {
		Vector3 com = Vector3.zero;
		float totalMass = 0;
		foreach (HabPart part in parts) {
			float partMass = part.Mass();
			totalMass += partMass;
			com += part.transform.position * partMass;
		}
		return com / totalMass;
	}

	public Vector3 TotalI() {
		Vector3 com = CenterOfMass();
		Vector3 totalI = Vector3.zero;
		foreach (HabPart part in parts) {
			Vector3 pI = part.MomentsOfInertia();
			Vector3 dR = part.transform.position - com;
			float dM = part.Mass();
			float d2x = new Vector3(0, dR.y, dR.z).sqrMagnitude;
			float d2y = new Vector3(dR.x, 0, dR.z).sqrMagnitude;
			float d2z = new Vector3(dR.x, dR.y, 0).sqrMagnitude;
			totalI += new Vector3(pI.x + d2x * dM, pI.y + d2y * dM, pI.z + d2z * dM);
		}
		return totalI;
	}

	public float TotalVolume() {
		float volume = 0;
		foreach (HabPart p in parts) {
			volume += p.Volume();
		}
		return volume;
	}

	public float TotalAirMass() {
		float airMass = 0;
		foreach (HabPart p in parts) {
			airMass += p.AirMass();
		}
		return airMass;
	}

	/// <summary>
	/// A model to determine the sustained temperature for a given power production.
	/// 
	/// Not sure this is quite right yet, but it's a place to start.
	/// </summary>
	/// <returns>Temperature in celcius</returns>
	/// <param name="power">Internal Power (W)</param>
	public float CalcTemperature(Orbit orbit, float power) {
		if (orbit == null) {
			orbit = Orbit.Get(Orbit.ID.HEO);
		}
		float solarConstant = orbit.AverageSunPower();
		float powerIn = solarConstant * parts.Sum(part => part.absorptivity * part.AreaFacingSun());

		// This "complete" emissivity includes both front and back,
		const float emissivity = 0.85f;

		// For a black body, both in and out will be in direct contact with fixed temperature source.
		float surfaceArea = parts.Sum(part => part.SurfaceArea());
		float skinTemp = PhysicsUtils.BlackBodyTempC(powerIn, surfaceArea, emissivity);
		
		const float airConductivity = 1f; // Good? Bad?
		
		float averageThickness = parts.Sum(part => part.TotalShieldThickness() * part.SurfaceArea()) / surfaceArea;
		float heatTransferCoeff = PhysicsUtils.HeatTransferCoeff( airConductivity, averageThickness );
		
		// Sanity check: if no energy is being generated, we should get exactly the skin temperature.
		
		return PhysicsUtils.InsideTemp(skinTemp, power, heatTransferCoeff, surfaceArea);
	}

	/// <summary>
	/// A model to calculate temperature tothe power sources
	/// </summary>
	/// <returns>The temp at full power.</returns>
	public float CalcTempAtFullPower(Orbit orbit = null) {
		float powerOut = parts.Sum(part => Mathf.Max(part.EnergyProduction(orbit), 0));
		return CalcTemperature(orbit, powerOut);
	}

	/// <summary>
	/// Calculate temperature at lowest power setting
	/// </summary>
	/// <returns>The temp at low power.</returns>
	public float CalcTempAtLowPower(Orbit orbit = null) {
		float powerProductLow = -parts.Sum(part => Mathf.Min(part.EnergyProduction(orbit), 0));   // e.g. -15
		float powerProductHigh = parts.Sum(part => Mathf.Max(part.EnergyProduction(orbit), 0));   // e.g. +5
		return CalcTemperature(orbit, Mathf.Min(powerProductLow, powerProductHigh));
	}

	/// <summary>
	/// Calculates a "smart" temperature to display to the user: it's more
	/// accurate in extreme cases, and otherwise artificially centered on
	/// room temperature. Used in achievement calculations too.
	/// 
	/// Returns low/high temp chosen to be normal room temperature (23C).
	/// </summary>
	/// <returns>The sustained temperature</returns>
	public float CalcSmartTemperature(Orbit orbit = null) {
		var noPowerTemp = CalcTempAtLowPower(orbit);
		var fullPowerTemp = CalcTempAtFullPower(orbit);
		return Mathf.Clamp(23f, noPowerTemp, fullPowerTemp);
	}

	public void UpdateLightLevels(Orbit orbit = null) {
		foreach (HabPart part in parts) {
			part.UpdateLightLevel(this, orbit);
		}
	}

	/// <summary>
	/// Writes the design out to a GRFON stream
	/// </summary>
	/// <param name="stream">Stream to write into</param>
	public void WriteToStream(Stream stream) {
		var root = new GrfonCollection();
		root["name"] = name;
		AddFileData(root);

		var partsList = new GrfonCollection();
		root["parts"] = partsList;

		foreach (HabPart p in parts) {
			var partProps = new GrfonCollection();
			partProps["type"] = p.GetType().Name;
			partProps["index"] = IndexOfPart(p);
			partProps["data"] = p.GetSaveData(this);

			partsList.Add(partProps);
		}

		using (var writer = new GrfonStreamOutput(stream)) {
			writer.Print("// High Frontier Colony Design", true);
			root.SerializeTo(writer, true, false);
		}
	}

	protected virtual void AddFileData(GrfonCollection data) {
		// No-op, but overridden by saved games.
	}

	/// <summary>
	/// Reads the design from a stream.
	/// </summary>
	/// <param name="stream">Stream to read from</param>
	/// <param name="intoContainer">Object to hold the design</param>
	public void ReadFromStream(Stream stream, GameObject intoContainer) {
		var deserializer = new GRFON.GrfonDeserializer( new GrfonStringInput(stream) );
		var data = deserializer.Parse() as GrfonCollection;
		if (data == null) {
			Debug.LogWarning("Invalid GRFON data");
			return;
		}

		name = data.GetString("name", "Untitled");

		var partsList = data.GetCollection("parts", true);

		// Step 1: Create the objects. We can't do it in one step because partProps depends on other parts.
		for (int i = 0; i < partsList.ListCount; i++) {
			var partProps = partsList[i] as GrfonCollection;
			if (partProps == null) {
				continue;
			}

			var type = partProps.GetString("type", "HabPartSphere");
			var index = partProps.GetInt("index", i);     // Default to original order, if not present
			if (index < 0 || index >= partsList.ListCount) {
				Debug.LogWarning("Invalid part index " + index);
				continue;
			}

			// Make sure the list is big enough. It might not be if we got our categories
			// out of sync -- but that shouldn't happen. If it does, null parts are dropped after step 2.
			while (parts.Count <= index) {
				parts.Add(null);
			}

			parts[index] = Instantiate(type);
			if (parts[index] != null) {
				parts[index].transform.parent = intoContainer.transform;
			}
		}

		// Step 2: Load data into the objects.
		for (int i = 0; i < partsList.ListCount; i++) {
			var partProps = partsList[i] as GrfonCollection;
			if (partProps == null) {
				continue;
			}

			var index = partProps.GetInt("index", i);
			if (index < 0 || index >= parts.Count || parts[index] == null) {
				continue;
			}
			parts[index].ApplySaveData(partProps.GetCollection("data", true), this);
		}
		parts.RemoveAll(p => p == null);	// parts that could not be made, once the joins by index are done

		LoadData(data);

		DesignWrapper wrapper = intoContainer.GetComponent<DesignWrapper>();
		if (wrapper == null) {
			wrapper = intoContainer.AddComponent<DesignWrapper>();
		}
		wrapper.design = this;
		DataLoaded();

	}

	protected virtual void LoadData(GrfonCollection data) {
		// No-op, but overridden in subclass
	}

	// Callback for subclasses (e.g. SavedGameScreen)
	protected virtual void DataLoaded() {

	}

}
