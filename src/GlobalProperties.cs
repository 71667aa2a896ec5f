/*
 * Holds scene-wide settings set in the Inspector; instance stays null until Start runs, and
 * nothing is created on demand.
 */
using UnityEngine;

public class GlobalProperties : MonoBehaviour
{
	[Header("Materials")]
	public Material groundMaterial;
	public Material metalGroundMaterial;

	[Header("Colors")]
	public Color brownGreeneryTint;

	[Header("Sounds")]
	public AudioClip treeFallingSound;

	[Header("Debug Stuff")]
	public bool debugShowWaterSources;

	private static GlobalProperties _instance;
	public static GlobalProperties instance
	{
		get
		{
			return _instance;
		}
	}

	void Start()
	{
		// Set in Start, so code that reads instance from Awake gets null.
		_instance = this;
	}

	void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}
}
