/*
 * Spawns a projectile forwardOffset units ahead whenever its trigger fires, files it under a named
 * container and launches it forward.
 */
using UnityEngine;

public class FireProjectile : MonoBehaviour
{
	public ActionTrigger trigger;
	public Transform projectilePrefab;
	public float forwardOffset = 1f;
	public float speed = 100;
	
	public string spawnInto = "Dynamic Objects";
	
	GameObject cachedSpawnContainer;
	
	void Update()
	{
		if(trigger.IsTriggered(gameObject))
		{
			Go();
		}
	}
	
	/// <summary>
	/// Looks the container up by name once and caches it, creating it if absent; empty spawnInto
	/// returns null.
	/// </summary>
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
	public void Go()
	{
		Vector3 spawnHere = transform.position + transform.forward * forwardOffset;
		Transform projectile = Instantiate(projectilePrefab, spawnHere, transform.rotation);
		GameObject container = SpawnContainer();
		projectile.parent = container != null ? container.transform : null;
		Rigidbody rb = projectile.GetComponent<Rigidbody>();
		if(rb != null)
		{
			// Velocity is set only when the prefab has a Rigidbody; speed 100 facing +Z gives
			// (0,0,100).
			rb.velocity = transform.forward * speed;
		}
	}
}
