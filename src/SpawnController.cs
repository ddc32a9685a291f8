/*
 * Runs on the player's object and drives the spawn points. At start it snaps spawn points onto the
 * terrain and lifts animals 2 units above it. Every 3 seconds it asks each spawn point within 200
 * units to spawn, except the nearest one and the last three visited. It also forwards player state
 * changes to every spawn point.
 */
using UnityEngine;
using System.Collections;

public class SpawnController : MonoBehaviour {

	private const float SPAWN_INTERVAL = 3f;
	private float previousSpawn;
	private Queue lastVisited;

	// Use this for initialization
	void Start () {
		lastVisited = new Queue ();

		GameObject[] sp = GameObject.FindGameObjectsWithTag ("SpawnPoint");
		foreach (GameObject spo in sp) {
			spo.transform.position = new Vector3 (spo.transform.position.x, 
			                                      Terrain.activeTerrain.SampleHeight (spo.transform.position), 
			                                      spo.transform.position.z);
		}

		GameObject[] animals = GameObject.FindGameObjectsWithTag ("Animal");
		foreach (GameObject animal in animals) {
			animal.transform.position = new Vector3(animal.transform.position.x,
			                                        Terrain.activeTerrain.SampleHeight(animal.transform.position) + 2,
			                                        animal.transform.position.z);
		}
	}

	private Player getPlayer() {
		return gameObject.GetComponent ("Player") as Player;
	}

	public void SpawnPointVisited(SpawnPoint sp) {
		lastVisited.Enqueue (sp);

		// Only the three most recent visits are kept, and the oldest is dropped first.
		if (lastVisited.Count > 3) {
			lastVisited.Dequeue();
		}
	}

	public void PlayerStateChanged(Player pl) {
		GameObject[] all = GameObject.FindGameObjectsWithTag ("SpawnPoint");

		foreach (GameObject go in all) {
			SpawnPoint sp = (SpawnPoint)go.GetComponent("SpawnPoint");
			sp.StateChanged(pl);
		}
	}
	
	// Update is called once per frame
	void Update () {
		if (Time.time - previousSpawn < SPAWN_INTERVAL) {
			return;
		}
		previousSpawn = Time.time;

		// Only spawn points that have colliders inside the 200-unit sphere are found.
		var colliders = Physics.OverlapSphere(transform.position, 200);

		Collider nearest = null;
		float nearestDist = Mathf.Infinity;

		for (int i = 0; i < colliders.Length; ++i) {
			if (colliders[i].gameObject.tag != "SpawnPoint") {
				continue;
			}

			float dist = (colliders[i].transform.position - transform.position).magnitude;

			if (dist < nearestDist) {
				nearestDist = dist;
				nearest = colliders[i];
			}
		}

		// The nearest spawn point is excluded; when none is in range, nearest stays null and no
		// collider matches it.
		foreach (Collider collider in colliders) {
			if (collider == nearest) {
				continue;
			}

			GameObject sp = collider.gameObject;
			if (sp.tag == "SpawnPoint") {
				SpawnPoint spoint = sp.GetComponent("SpawnPoint") as SpawnPoint;
				// Queue.Contains compares these components by reference, so only the exact
				// recently visited SpawnPoint instances are skipped.
				if (!lastVisited.Contains(spoint)) {
					spoint.Spawn(getPlayer ());
				}
			}
		}
	}
}
