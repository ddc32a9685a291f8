/*
 * Every 3 seconds, places a lollipop at a random spot 20 to 40 units around this object, on the
 * terrain surface. It creates new ones until 8 exist and then moves the oldest one. SetEnabled
 * shows or hides all existing lollipops and sets the state given to new ones.
 */
using UnityEngine;
using System.Collections;

public class LollipopController : MonoBehaviour {

	private const float SPAWN_INTERVAL = 3f;
	private const int N_VISIBLE = 8;
	private Queue lollipops;
	public GameObject prefab;
	private float previousSpawn;
	private bool _enabled;

	// Use this for initialization
	void Start () {
		lollipops = new Queue ();
	}

	public void SetEnabled(bool enabled) {
		foreach (GameObject pop in lollipops) {
			pop.SetActive (enabled);
		}

		_enabled = enabled;
	}
	
	// Update is called once per frame
	void Update () {
		if (Time.time - previousSpawn < SPAWN_INTERVAL) {
			return;
		}
		previousSpawn = Time.time;

		GameObject lollipop;

		if (lollipops.Count < N_VISIBLE) {
			lollipop = Instantiate(prefab) as GameObject;
			lollipop.SetActive(_enabled);
		} else {
			// Recycled lollipops keep the visibility they already had.
			lollipop = lollipops.Dequeue() as GameObject;
		}

		float angle = Random.value * 360;
		float dist = 20f + 20f * Random.value;
		Vector2 offset = new Vector2 (dist * Mathf.Cos (angle), dist * Mathf.Sin (angle));
		Vector3 pos = transform.position + new Vector3 (offset.x, 0f, offset.y);
		pos.y = Terrain.activeTerrain.SampleHeight (pos);
		lollipop.transform.position = pos;

		lollipops.Enqueue (lollipop);
	}
}
