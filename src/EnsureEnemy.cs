using UnityEngine;

/// <summary>
/// Has empty callbacks only, so it has no effect at runtime.
/// </summary>
public class EnsureEnemy : MonoBehaviour {
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnTriggerEnter(Collider cld) {
	}

	void OnTriggerExit(Collider cld) {
	}
}
