/*
 * Spawns a prefab, delayed, when its trigger fires and minRespawnTime has passed; each spawn is
 * placed relative to this object, parented under a named container, optionally given velocity and
 * linked to its unit stats.
 */
using UnityEngine;

public class SpawnOnTrigger : MonoBehaviour
{
	public ActionTrigger trigger;
	public float delay;
	public float minRespawnTime;

	public GameObject prefab;
	public Vector3 position = Vector3.zero;
	public Vector3 rotation = Vector3.zero;
	public Vector3 velocity = Vector3.zero;
	public string spawnInto = "Dynamic Objects";
	
	GameObject cachedSpawnContainer;
	
	float lastSpawnTime;

	void Start ()
	{
	}
	
	void Update()
	{
		// lastSpawnTime starts at 0, so with minRespawnTime 2 the first spawn waits until
		// Time.time exceeds 2.
		if(trigger.IsTriggered(gameObject) && lastSpawnTime + minRespawnTime < Time.time)
		{
			lastSpawnTime = Time.time;
			Invoke("Spawn", delay);
		}
	}
	
	public void Spawn()
	{
		// Offsets are local: position (0,0,1) with this object yawed 90° lands one unit along
		// world +X.
		GameObject spawnedObject = Instantiate(prefab, transform.position + transform.rotation * position, Quaternion.Euler(rotation) * transform.rotation);
		GameObject container = SpawnContainer();
		spawnedObject.transform.parent = container != null ? container.transform : null;
		if(velocity != Vector3.zero)
		{
			Rigidbody rb = spawnedObject.GetComponent<Rigidbody>();
			if(rb != null)
			{
				rb.velocity = transform.rotation * velocity;
			}
			else
			{
				Debug.LogError(gameObject.name + ": Can't set a velocity without a Rigidbody");
			}
		}
		UnitStatsReference usr = spawnedObject.GetComponent<UnitStatsReference>();
		if(usr)
		{
			// A referenced UnitStats is forwarded in preference to one on this object.
			if(GetComponent<UnitStatsReference>())
			{
				usr.unitStats = GetComponent<UnitStatsReference>().unitStats;
			}
			else
			{
				usr.unitStats = GetComponent<UnitStats>();
			}
		}
	}
	
	GameObject SpawnContainer()
	{
		if(cachedSpawnContainer == null)
		{
			if(string.IsNullOrEmpty(spawnInto))
				return null;
			cachedSpawnContainer = GameObject.Find(spawnInto);
			if(cachedSpawnContainer == null)
			{
				cachedSpawnContainer = new GameObject();
				cachedSpawnContainer.name = spawnInto;
			}
		}
		return cachedSpawnContainer;
	}
}
