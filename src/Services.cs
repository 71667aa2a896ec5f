/*
 * Holds one building's service numbers: housing, jobs, lodging, amenities, tax basis, food, CO2
 * and water. Totals are built and taken apart with the +, - and unary - operators. ToGrfon and
 * FromGrfon carry the numbers to and from a GRFON collection for saving and loading. The water
 * figure can be recomputed from housing and jobs when a save lacks it.
 */
using GRFON;
using UnityEngine;

public struct Services
{
	public int housing;			// how many people this building is designed to house
	public int jobs;			// how many jobs this building provides in the private sector (no tax impact)
	public int municipalJobs;		// how many jobs this building provides in the public sector (counts for income tax)
	public int lodging;			// how many hotel guests/dorm residents this building adds capacity for
	public int ambiance;			// how nice this building's lobby is, regardless of variety
	public int entertainment;		// how much fun stuff there is to do inside / within walking distance of this building
	public int culture;			// how much access to arts and education there is
	public float kgCO2perYear;		// how much CO2 in one year the building will produce by default (to be offset with Eco buildings)
	public int taxBasis;                // how much the building adds to the (annoyingly-named) tax basis
	public int food;                // how many servings of food/drink the building produces (+) or consumes (-) per day
    public float waterUsePerDay;                // How many liters of water the residents of this building use in a day
    #region Composite and Conversion Properties
    /// <summary>
    /// Private and municipal jobs together, e.g. 30 jobs + 5 municipalJobs = 35.
    /// </summary>
    public int totalJobs {
		get {
			return jobs + municipalJobs;
		}
	}
	/// <summary>
	/// Ambiance is not counted. For example, housing 10 + jobs 4 + lodging 2 = 16 people, whatever
	/// the ambiance.
	/// </summary>
	public int typicalPopulation {
		get {
			return jobs + municipalJobs + housing + lodging + entertainment + culture;
		}
	}
	#endregion
	#region Load, Save
	/// <summary>
	/// Only nonzero fields are written, so the collection holds just the services this building
	/// has.
	/// </summary>
	public GrfonCollection ToGrfon() {
		GrfonCollection c = new GrfonCollection();
		if (housing != 0) {
			c["housing"] = housing;
		}
		if (jobs != 0) {
			c["jobs"] = jobs;
		}
		if (municipalJobs != 0) {
			c["municipalJobs"] = municipalJobs;
		}
		if (lodging != 0) {
			c["lodging"] = lodging;
		}
		if (ambiance != 0) {
			c["ambiance"] = ambiance;
		}
		if (entertainment != 0) {
			c["entertainment"] = entertainment;
		}
		if (culture != 0) {
			c["culture"] = culture;
		}
		if (taxBasis != 0) {
			c["taxBasis"] = taxBasis;
		}
		if (food != 0) {
			c["food"] = food;
		}
		if (kgCO2perYear != 0)
		{
			c["kgCO2perYear"] = kgCO2perYear;
		}
		if (waterUsePerDay != 0)
		{
			c["waterUsePerDay"] = waterUsePerDay;
		}
		return c;
	}
	
	/// <summary>
	/// A node that is not a collection gives an all-zero Services.
	/// </summary>
	public static Services FromGrfon(GrfonNode node) {
		Services s = new Services();
		if (node is GrfonCollection) {
			GrfonCollection c = (GrfonCollection)node;
			s.housing = c.GetInt("housing");
			s.jobs = c.GetInt("jobs");
			s.municipalJobs = c.GetInt("municipalJobs");
			s.lodging = c.GetInt("lodging");
			s.ambiance = c.GetInt("ambiance");
			s.entertainment = c.GetInt("entertainment");
			s.culture = c.GetInt("culture");
			s.kgCO2perYear = c.GetFloat("kgCO2perYear");
			s.taxBasis = c.GetInt("taxBasis");
			s.food = c.GetInt("food");

            // This is the fallback water figure passed to GetFloat: 100 per housing slot plus 25
            // per job. For example, housing 10 and jobs 4 give 1000 + 100 = 1100. It uses only
            // private jobs, not municipal ones.
            float calculatedWaterUse = s.housing * 100 + s.jobs * 25;
            s.waterUsePerDay = c.GetFloat("waterUsePerDay", calculatedWaterUse);
        }
		return s;
	}
	#endregion
	#region Operators
	/// <summary>
	/// Every field is added pairwise, so many buildings' Services can be summed into one total.
	/// </summary>
	public static Services operator +(Services s1, Services s2) {
		return new Services {
			housing = s1.housing + s2.housing,
			jobs = s1.jobs + s2.jobs,
			municipalJobs = s1.municipalJobs + s2.municipalJobs,
			lodging = s1.lodging + s2.lodging,
			ambiance = s1.ambiance + s2.ambiance,
			entertainment = s1.entertainment + s2.entertainment,
			culture = s1.culture + s2.culture,
			kgCO2perYear = s1.kgCO2perYear + s2.kgCO2perYear,
			taxBasis = s1.taxBasis + s2.taxBasis,
			food = s1.food + s2.food,
            waterUsePerDay = s1.waterUsePerDay + s2.waterUsePerDay
		};
	}
	/// <summary>
	/// Subtracts every field, e.g. to take one building's share back out of a total.
	/// </summary>
	public static Services operator -(Services s1, Services s2) {
		return new Services {
			housing = s1.housing - s2.housing,
			jobs = s1.jobs - s2.jobs,
			municipalJobs = s1.municipalJobs - s2.municipalJobs,
			lodging = s1.lodging - s2.lodging,
			ambiance = s1.ambiance - s2.ambiance,
			entertainment = s1.entertainment - s2.entertainment,
			culture = s1.culture - s2.culture,
			kgCO2perYear = s1.kgCO2perYear - s2.kgCO2perYear,
			taxBasis = s1.taxBasis - s2.taxBasis,
			food = s1.food - s2.food,
			waterUsePerDay = s1.waterUsePerDay - s2.waterUsePerDay
		};
	}
	/// <summary>
	/// Flips the sign of every field, so a + (-b) gives the same fields as a - b.
	/// </summary>
	public static Services operator -(Services s1) {
		return new Services {
			housing = -s1.housing,
			jobs = -s1.jobs,
			municipalJobs = -s1.municipalJobs,
			lodging = -s1.lodging,
			ambiance = -s1.ambiance,
			entertainment = -s1.entertainment,
			culture = -s1.culture,
			kgCO2perYear = -s1.kgCO2perYear,
			taxBasis = -s1.taxBasis,
			food = -s1.food,
			waterUsePerDay = -s1.waterUsePerDay
		};
	}
	#endregion
}
