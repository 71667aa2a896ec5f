using UnityEngine;

[System.Serializable]
public class RateLimiter {
	private float current;

	/// <summary>
	/// Target value
	/// </summary>
	public float target;

	/// <summary>
	/// Rate of change per second
	/// </summary>
	public float rateOfChange = 100f;

	/// <summary>
	/// Initializes a new instance of the <see cref="RateLimiter"/> class.
	/// </summary>
	/// <param name="rateOfChange">
	/// Rate of change per second
	/// </param>
	/// <param name="current">
	/// Starting value.
	/// </param>
	public RateLimiter(float rateOfChange, float current = 0f) {
		this.current = this.target = current;
		this.rateOfChange = rateOfChange;
	}

	/// <summary>
	/// Gets the current value.
	/// </summary>
	/// <value>Current value.</value>
	public float value {
		get {
			return current;
		}
	}

	/// <summary>
	/// Must be called every frame. "Chases" the target value, moving at <see cref="rateOfChange"/>
	/// </summary>
	public float Update() {
		this.current = Mathf.MoveTowards(this.current, this.target, this.rateOfChange * Time.deltaTime);
		return current;
	}
}

[System.Serializable]
public class AngleRateLimiter {
	private float current;

	/// <summary>
	/// Target value
	/// </summary>
	public float target;

	/// <summary>
	/// Rate of change per second
	/// </summary>
	public float rateOfChange = 360f;

	/// <summary>
	/// Initializes a new angle-based rate limiter.
	/// </summary>
	/// <param name="rateOfChange">
	/// Rate of change per second
	/// </param>
	/// <param name="current">
	/// Starting value.
	/// </param>
	public AngleRateLimiter(float rateOfChange, float current = 0f) {
		this.current = this.target = current;
		this.rateOfChange = rateOfChange;
	}

	/// <summary>
	/// Gets the current value.
	/// </summary>
	/// <value>Current value.</value>
	public float value {
		get {
			return current;
		}
	}

	/// <summary>
	/// Must be called every frame.
	/// Converges towards the target value, moving at <see cref="rateOfChange"/>
	/// <returns>The new current value.</returns>
	public float Update() {
		this.current = Mathf.MoveTowardsAngle(this.current, this.target, this.rateOfChange * Time.deltaTime);
		return current;
	}
}
