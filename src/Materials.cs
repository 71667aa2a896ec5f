using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Library and metadata for common materials used to build structures.
public static class Materials {
	public class Info {
		public ID id;				// unique identifier for this material
		public string name;		// nice name for this material
		public float kgPerM3;		// density in kg per cubic meter
		public float tensileStrength;	// tensile strength in Megapascals
		public float baseCost;		// cost in dollars per kg
		public bool availMoon, availAsteroids, availMars;	// this material is produced on said body, so it is easily manufactured locally there
	
		/// <param name="tensileStrength">I.e. pressure capable of being resisted, in Megapascals.</param>
		public Info(ID id, float kgPerM3, float tensileStrength, float baseCost, bool availMoon, bool availAsteroids, bool availMars) {
			this.id = id;
			name = StringUtils.CamelCaseToWords(id.ToString());
			this.kgPerM3 = kgPerM3;
			this.tensileStrength = tensileStrength;
			this.baseCost = baseCost;
			this.availMoon = availMoon;
			this.availAsteroids = availAsteroids;
			this.availMars = availMars;
		}
		
		/// <summary>
		/// Calculates a spherical wall thickness in meters of this material as required to retain a pressure of the specified number of atmospheres inside.
		public float PressureShellThickness(float atmospheres, float radius) {
			float thicknessInternalM = atmospheres * 1 * radius / 1000 * (570 / tensileStrength);
			if (thicknessInternalM < 0.01f) {
				thicknessInternalM = 0.01f;
			}
			return thicknessInternalM;
		}
	}

	/// <summary>
	/// Unique identifiers for all material types. Use CamelCase names as in PureCarbonFiber to produce nice names.
	public enum ID {
		Aluminum,
		BasaltFiber,
		CarbonFiber,
		Concrete,
		PureBasaltFiber,
		PureCarbonFiber,
		Soil,
		Steel,
		Titanium,
	}

	#region Library - Internal: Contains all material parameters
	public static readonly Info Aluminum = new Info(ID.Aluminum, 2800, 450, 2, true, true, true);
	public static readonly Info Concrete = new Info(ID.Concrete, 2400, 0, 0.04f, true, true, true);	// zero tensile strength disqualifies it as a tensile material
	public static readonly Info Soil = new Info(ID.Soil, 1510, 0, 0.01f, true, true, true);		// has no tensile strength
	public static readonly Info Steel = new Info(ID.Steel, 8000, 570, 0.5f, true, true, true);
	public static readonly Info Titanium = new Info(ID.Titanium, 4500, 1000, 24, true, true, true);
	public static readonly Info PureCarbonFiber = new Info(ID.PureCarbonFiber, 1750, 4100, 2, true, true, true);
	public static readonly Info CarbonFiber = new Info(ID.CarbonFiber, 2000, 1500, 5, true, true, true);
	public static readonly Info PureBasaltFiber = new Info(ID.PureBasaltFiber, 2700, 4800, 1, true, true, true);
	public static readonly Info BasaltFiber = new Info(ID.BasaltFiber, 3000, 2000, 3, true, true, true);

	/// <summary>
    /// Array of all available materials. Use for iteration.
    public static readonly Info[] All = new Info[]{ Aluminum, BasaltFiber, CarbonFiber, Concrete, PureBasaltFiber, PureCarbonFiber, Soil, Steel, Titanium };
	
	/// <summary>
    /// Array of all available materials suitable for use as a tensile building material. Use for iteration.
    public static readonly Info[] Tensile = new Info[]{ Aluminum, BasaltFiber, CarbonFiber, Steel, Titanium };
	#endregion

	private static Dictionary<ID, Info> _IDtoInfoMap;

	/// <summary>
	/// This is a much cleaner and faster mechanism for getting a certain Material Info given ID.
	public static Info Get(ID id) {
		if (_IDtoInfoMap == null) {
			_IDtoInfoMap = new Dictionary<ID, Info>();
			foreach (Info data in All) {
				_IDtoInfoMap[data.id] = data;
			}
		}
		return _IDtoInfoMap[id];
	}
}
