using UnityEngine;

public static class PhysicsUtils {
	public static float InsideTemp(float outsideTemp, float insidePower, float heatTransferCoeff, float area) {
		return outsideTemp + insidePower / (heatTransferCoeff * area);
	}

	/// <summary>
	/// Calculates the temperature in Kelvin as the absorption vs. radiation of a flat disk.
	/// Incident power is in watts, area in square meters.
	public static float BlackBodyTempK(float incidentPower, float area, float epsilon) {
		// Absorbed irradiance balanced against radiation: e * 5.670373E-8 * (Temp^4 - 81), where 81 = 3 K to the fourth power

		float irradiance = incidentPower / area;
		return Mathf.Pow(81 + irradiance / (epsilon * 5.670373E-8f), 0.25f);
	}

	/// <summary>
	/// Calculates the temperature in Celsius as the absorption vs. radiation of a flat disk.
	/// Incident power is in watts, area in square meters.
	public static float BlackBodyTempC(float incidentPower, float area, float epsilon) {
		float irradiance = incidentPower / area;
		float bodyTempK = Mathf.Pow(81 + irradiance / (epsilon * 5.670373E-8f), 0.25f);

		return bodyTempK - 273.15f;
	}

	public static float HeatTransferCoeff(float k, float thickness) {
		// U = 1 / (wall resistance + 0.04 surface resistance)
		return 1 / (thickness / k + 0.04f);
	}
}
