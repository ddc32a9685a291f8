/*
 * Shows timed full-screen jump scares while the player is scared. The first comes 10 to 30 seconds
 * after fear sets in, and later ones every 50 to 110 seconds. Each stays up for 0.3 seconds before
 * Reset hides it. Pressing J forces one for debugging.
 */
using UnityEngine;

public class JumpScareController : MonoBehaviour {

	private float lastJumpScare;
	private bool wasScared;
	private float nextInterval;
	public GameObject[] jumpScarePrefabs;
	private GameObject[] jumpScares;
	private bool isDebug;

	public AudioClip clip;

	// Use this for initialization
	void Start () {
		jumpScares = new GameObject[jumpScarePrefabs.Length];
	}

	private Player getPlayer() {
		// The Player must be on this same GameObject.
		return gameObject.GetComponent ("Player") as Player;
	}

	private void PlayClip(AudioClip audio) {
		if (audio != null) {
			gameObject.audio.PlayOneShot (audio);
		} else {
			gameObject.audio.Stop();
		}
	}

	private void DoJumpScare() {
		lastJumpScare = Time.time;
		PlayClip (clip);
		
		Debug.Log ("JumpScare");
		int idx = Mathf.FloorToInt (jumpScares.Length * Random.value);
		
		// Random.value can return 1, which would index one past the end.
		if (idx >= jumpScares.Length) {
			idx = jumpScares.Length - 1;
		}
		
		if (jumpScares [idx] == null) {
			// Scare objects are created lazily for each prefab index and then reused.
			jumpScares [idx] = Instantiate (jumpScarePrefabs [idx]) as GameObject;
		}
		
		jumpScares [idx].guiTexture.pixelInset = new Rect (-Screen.width / 2, -Screen.height / 2, Screen.width, Screen.height);
		jumpScares [idx].SetActive (true);
	}
	
	private void Reset() {
		foreach (GameObject a in jumpScares) {
			if (a != null) {
				a.SetActive(false);
			}
		}
		
		isDebug = false;
	}
	
	// Update is called once per frame
	void Update () {
		bool curScared = getPlayer ().Scared;

		if (Input.GetKeyDown (KeyCode.J)) {
			DoJumpScare ();
			isDebug = true;
		}
		
		if (Time.time - lastJumpScare >= 0.3f) {
			Reset();
		}

		if (!curScared) {
			wasScared = false;
			// isDebug keeps a forced scare visible while the player is not scared, until the
			// 0.3-second Reset clears it.
			if (!isDebug) {
				Reset ();
			}
			return;
		}

		if (!wasScared) {
			lastJumpScare = Time.time;
			nextInterval = 10f + 20f * Random.value;
			wasScared = true;
			return;
		}

		if (Time.time - lastJumpScare >= nextInterval) {
			DoJumpScare ();
			nextInterval = 50f + 60f * Random.value;
		}
	}
}
