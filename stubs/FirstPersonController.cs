// Stand-in for Unity's standard first-person controller, which is not in src/. It walks the player's
// CharacterController toward the point that the host names, and it receives the SetSleepy message
// that Player sends every frame: while sleepy it walks at half speed.
using UnityEngine;

public class FirstPersonController : MonoBehaviour {
	public const float WALK_SPEED = 6f;

	/// <summary>Where the player walks to; null once there.</summary>
	public Vector3? target;
	private bool sleepy;

	void SetSleepy(bool sleepy) {
		this.sleepy = sleepy;
	}

	void Update() {
		if (target == null) {
			return;
		}
		var way = target.Value - transform.position;
		way.y = 0;
		float step = WALK_SPEED * (sleepy ? 0.5f : 1f) * Time.deltaTime;
		if (way.magnitude <= step) {
			target = null;
		} else {
			way = way.normalized * step;
		}
		GetComponent<CharacterController>().Move(way);
	}
}
