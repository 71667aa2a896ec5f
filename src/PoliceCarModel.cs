/*
 * Animates the four rotor assemblies and engine sound from five controls that other components set
 * through target and read through value. Each frame Update steps every control, then rolls,
 * pitches and spins each assembly and drives the AudioSource from rotor speed.
 */
using UnityEngine;

public class PoliceCarModel : MonoBehaviour {

	const float kMaxRotorSpeed = 720f;
	const float kMaxSplayRoll = 30f;
	const float kMaxTurnRoll = 15f;
	const float kMaxTurnPitch = 20f;
	const float kMaxForwardPitch = 45f;
	const float kMaxStrafeRoll = 30f;
	const float kMaxAudioPitch = 1.25f;
	const float kMinAudioPitch = 0.5f;

	AudioSource audio;

	public RateLimiter	rotorSpeed	= new RateLimiter(0.5f, 0f);
	public RateLimiter	splay		= new RateLimiter(1f, 0f);
	public RateLimiter	forward		= new RateLimiter(1f, 0f);
	public RateLimiter	rightTurn	= new RateLimiter(3f, 0f);
	public RateLimiter	strafe		= new RateLimiter(3f, 0f);

	const int kFrontLeft = 0, kFrontRight = 1, kRearLeft = 2, kRearRight = 3;
	Transform[]	rotors		 = new Transform[4];
	Transform[] pitchHinge	 = new Transform[4];
	Transform[] rollHinge	 = new Transform[4];

	// Use this for initialization
	void Start () {
		// Expects Root to hold a "Roll" child per name, containing a "Pivot", containing a
		// "Rotor"; a missing child returns null and the next FindChild throws.
		var root = transform.FindChild("Root");
		string[] rotorNames = "Rear Left,Rear Right,Front Right,Front Left".Split(',');
		for (int i = 0; i < 4; i++) {
			rollHinge [i] = root.FindChild(rotorNames[i] + " Roll");
			pitchHinge	[i] = rollHinge	[i].FindChild(rotorNames[i] + " Pivot");
			rotors		[i] = pitchHinge[i].FindChild(rotorNames[i] + " Rotor");
		}
		audio = GetComponent<AudioSource>();
	}
	
	// Update is called once per frame
	void Update () {
		float rotorSpeed = this.rotorSpeed.Update();

		splay		.Update();
		forward		.Update();
		rightTurn	.Update();
		strafe		.Update();

		for (int i = 0; i < 4; i++) {
			// Roll sums splay, turn and strafe terms with per-index signs; e.g. splay 1 alone
			// gives +30° on indices 0 and 2 and -30° on 1 and 3.
			float roll = kMaxSplayRoll * splay.value * (i == kFrontLeft || i == kRearLeft ? 1f : -1f) +
						 kMaxTurnRoll * rightTurn.value * (i == kFrontLeft || i == kFrontRight ? 1f : -1f) +
						 kMaxSplayRoll * strafe.value;
			rollHinge[i].localRotation = Quaternion.Euler(0f, 0f, roll);

			// Full forward tips every pivot -45°, and turning adds 20° of opposite sign on indices
			// 0 and 2 versus 1 and 3.
			float pitch = -kMaxForwardPitch * forward.value +
						  kMaxTurnPitch * rightTurn.value * (i == kFrontLeft || i == kRearLeft ? -1f : 1f);
			pitchHinge[i].localRotation = Quaternion.Euler(pitch, 0f, 0f);

			// Spin rate is rotorSpeed times 720° per second, so 0.5 turns 360° each second.
			rotors[i].Rotate(0f, rotorSpeed * kMaxRotorSpeed * Time.deltaTime, 0f);

			// And audio
			if (rotorSpeed <= 0f) {
				audio.volume = 0f;
			}
			else {
				// Lerp clamps, so rotorSpeed 0.5 gives pitch 0.875 and volume 0.75 times the
				// sound-effects setting.
				audio.pitch = Mathf.Lerp(kMinAudioPitch, kMaxAudioPitch, rotorSpeed);
				audio.volume = OptionsScreen.SoundFXVolume() * Mathf.Lerp(kMinAudioPitch, 1f, rotorSpeed);
			}
		}
	}
}
