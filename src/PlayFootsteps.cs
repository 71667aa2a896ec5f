/*
 * Plays a foot's clip when that foot comes down, assuming flat ground. Each foot's vertical offset
 * from the root, taken at Start, serves as its ground distance.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class PlayFootsteps : MonoBehaviour {
	public Transform[] footTransforms = new Transform[2];
	public AudioClip[] footSteps = new AudioClip[2];
	public float threshold = 0.05f;
	private float[] groundDist;
	private float[] footHeight;
	
	void Start () {
		groundDist = new float[footTransforms.Length];
		// Assume flat ground: measure difference from my position to default foot position
		for (int i=0; i<footTransforms.Length; i++) {
			groundDist[i] = (transform.position.y - footTransforms[i].position.y);
		}
			
		footHeight = new float[footTransforms.Length];
	}
	
	void Update () {
		for (int i=0; i<footTransforms.Length; i++) {
			// wasDown and isDown are true while the foot is within threshold of the estimated ground.
			// A sound plays only on the change from above to within. Example: with threshold 0.05,
			// a foot going from 0.2 to 0.03 above the ground plays once.
			bool wasDown = footHeight[i] < threshold;
			
			// Assume flat ground: derive current height of plane from my position
			float groundY = (transform.position.y - groundDist[i]);
			
			// Foot height above the estimated ground
			footHeight[i] = footTransforms[i].position.y - groundY;
			bool isDown = footHeight[i] < threshold;

			// Play sound if the foot landed
			if (isDown && !wasDown) {
				GetComponent<AudioSource>().PlayOneShot(footSteps[i]);
			}
		}
	}
}
