/*
 * Enemy that chases the player whenever it is moving, whatever the player's state, and starts its
 * audio when pursuit begins.
 */
using UnityEngine;

public class AggressiveEnemy : BaseEnemy {

	protected override void Update() {
		if (!_moving) {
			return;
		}

		ChasePlayer(GetPlayer());
	}

	protected override void BeginChasing() {
		Debug.Log("BeginChasing");
		if (!gameObject.audio.isPlaying) {
			gameObject.audio.Play();
		}
	}
}
