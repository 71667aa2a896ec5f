using UnityEngine;

[System.Serializable]
public class PIDController {
	/// <summary>
	/// Counters current error.
	/// </summary>
	[Tooltip("Proportional constant (counters current error)")]
    public float Kp = 0.2f;

	/// <summary>
	/// Counters cumulated error.
	/// </summary>
	[Tooltip("Integral constant (counters cumulated error)")]
    public float Ki = 0.05f;

	/// <summary>
	/// Fights oscillation.
	/// </summary>
	[Tooltip("Derivative constant (fights oscillation)")]
    public float Kd = 1f;
	
	[Tooltip("Current control value")]
	public float value;

	private float lastError = 0;
	private float integral = 0;

	public float Update (float error) {
		return Update(error, Time.deltaTime);
	}

	public float Update(float error, float dt) {
		//Compute derivative term
		float derivative = (error - lastError) / dt;

		//Compute integral term
		integral += error * dt;

		//Remember current error
		lastError = error;

		//Finally compute controller output
		value = Mathf.Clamp01((Kp * error) + (Ki * integral) + (Kd * derivative));

		return value;
	}
}
