/*
 * Places one good or evil object at this point's position, picked by the player's most important
 * state: food when hungry, light when scared, bench when sleepy, and sometimes a statue otherwise.
 * Spawn fills an empty point. StateChanged swaps an existing object for the kind the new state
 * needs and keeps its side. The spawned object holds a back reference, so its interaction can call
 * Visit and Reset.
 */
using UnityEngine;

public class SpawnPoint : MonoBehaviour
{
	
	private GameObject spawned;
	private bool spawnedGood = false;
	
	public GameObject goodFoodPrefab;
	public GameObject evilFoodPrefab;
	public GameObject goodLightPrefab;
	public GameObject evilLightPrefab;
	public GameObject goodBenchPrefab;
	public GameObject evilBenchPrefab;
	
	public GameObject[] goodStatuePrefabs;
	public GameObject evilStatuePrefab;
	
	/* Randomly shuffles the first three statues */
	void Shuffle(GameObject[] statues)
	{
		GameObject picked;
		// Swaps positions 0, 1 and 2 each with a random index, so the array needs at least three
		// entries.
		int randomIndex = Mathf.FloorToInt ( statues.Length * Random.value );
		picked = statues [randomIndex];
		statues [randomIndex] = statues [0];
		statues [0] = picked;
		
		randomIndex = Mathf.FloorToInt ( statues.Length * Random.value );
		picked = statues [randomIndex];
		statues [randomIndex] = statues [1];
		statues [1] = picked;
		
		randomIndex = Mathf.FloorToInt ( statues.Length * Random.value );
		picked = statues [randomIndex];
		statues [randomIndex] = statues [2];
		statues [2] = picked;
	}
	
	/* Spawnable calls this when it is interacted with */
	public void Visit()
	{
		// Passes this point to the SpawnController on the Player-tagged object.
		GameObject o = GameObject.FindGameObjectWithTag("Player");
		((SpawnController)o.GetComponent("SpawnController")).SpawnPointVisited(this);
	}
	
	/* Good is 80 percent likely, otherwise evil */
	void SpawnGeneric(GameObject goodPrefab, GameObject evilPrefab)
	{
		// Random.value below 0.2 gives evil, so about one spawn in five is evil.
		SpawnGeneric(goodPrefab, evilPrefab, Random.value >= 0.2f);
	}
	
	void SpawnGeneric(GameObject goodPrefab, GameObject evilPrefab, bool good)
	{
		GameObject go;
		
		if (good)
			go = (GameObject) Instantiate(goodPrefab);
		else
			go = (GameObject) Instantiate(evilPrefab);
		
		go.transform.position = transform.position;
		spawned = go;
		spawnedGood = good;
		go.SetActive(true);
		// The prefab must carry a Spawnable; the back reference lets its interaction call Visit
		// and Reset on this point.
		go.GetComponent<Spawnable>().spawner = this;
		
		Debug.Log("Spawned: " + go);
	}
	
	public void Reset()
	{
		spawned = null;
		spawnedGood = false;
	}
	
	/* if there is a spawned element under the path of retrieval, it's deleted
	 * then if state changed, spawn new
	 */
	public void StateChanged(Player pl)
	{
		
		if (spawned == null)
			return;
		
		// Kind and side are read before Destroy so the replacement keeps the same side, and a
		// statue stays a statue in the Base state.
		bool spawnedIsStatue = spawned.GetComponent<Spawnable>() is Statue;
		bool spawnedIsGood = spawnedGood;
		
		Destroy(spawned);
		Reset();
		
		switch (pl.MostImportantState)
		{
		case Player.States.Hungry:
			SpawnGeneric(goodFoodPrefab, evilFoodPrefab, spawnedIsGood);
			break;
		case Player.States.Scared:
			SpawnGeneric(goodLightPrefab, evilLightPrefab, spawnedIsGood);
			break;
		case Player.States.Sleepy:
			SpawnGeneric(goodBenchPrefab, evilBenchPrefab, spawnedIsGood);
			break;
		case Player.States.Base:
			if (spawnedIsStatue || Random.value < 0.4f)
			{
				// Goals indexes the statue list, so it must be below goodStatuePrefabs.Length.
				SpawnGeneric(goodStatuePrefabs[pl.Goals], evilStatuePrefab, spawnedIsGood);
			}
			break;
		}
	}
	
	/* if there is no spawned element under the path of retrieval
	 * spawn a new one
	 */
	public void Spawn(Player pl)
	{
		// An occupied point is left alone; StateChanged handles replacement.
		if (spawned != null)
			return;
		switch (pl.MostImportantState)
		{
		case Player.States.Hungry:
			SpawnGeneric(goodFoodPrefab, evilFoodPrefab);
			break;
		case Player.States.Scared:
			SpawnGeneric(goodLightPrefab, evilLightPrefab);
			break;
		case Player.States.Sleepy:
			SpawnGeneric(goodBenchPrefab, evilBenchPrefab);
			break;
		case Player.States.Base:
			if (Random.value < 0.4f) // chance of statue spawning
			{
				SpawnGeneric(goodStatuePrefabs[pl.Goals], evilStatuePrefab);
			}
			break;
		}
	}
}
