/*
 * Moves an enemy with a CharacterController in one of three modes, chosen each frame from the
 * player's flags: chasing, fleeing or roaming. Each mode steers by an angle in degrees on the
 * horizontal plane, turned into a unit direction, and keeps that heading until roamingLength runs
 * out. roamingLength drains by the distance travelled divided by roamingScale. Subclasses hook
 * BeginChasing and EndChasing, which fire only when the _chasing flag flips.
 */
using UnityEngine;
using System;

public class BaseEnemy : IInteractible {

	private const float ROAMING_SPEED = 4f;
	private const float HIT_INTERVAL = 1;

	private Vector2 direction;
	/// <summary>
	/// Remaining length of the current heading; once it is zero or less, the active mode may pick a
	/// new heading.
	/// </summary>
	private float roamingLength;
	protected bool _moving;
	protected bool _chasing;
	private float lastHitTime;
	public float roamingScale;
	public float aggressiveDistance;

	public bool moving {
		get { return _moving; }
		set { _moving = value; }
	}

	protected virtual void Start() {
		roamingLength = 0;
		direction = new Vector2 (1, 0);
		_moving = true;
	}

	public override void Interact (Player p)
	{
		Hit (p);
	}

	protected virtual void BeginChasing() { }
	protected virtual void EndChasing() { }
	
	/// <summary>
	/// Cooldown check against Time.time. Contact through Interact and close-range chasing both go
	/// through here, so damage lands at most once per HIT_INTERVAL second.
	/// </summary>
	private void Hit(Player p) {
		if (Time.time - lastHitTime < HIT_INTERVAL) {
			return;
		}
		
		p.Hurt ();
		lastHitTime = Time.time;
	}

	protected Player GetPlayer() {
		return GameObject.FindGameObjectWithTag("Player").GetComponent("Player") as Player;
	}
	
	/// <summary>
	/// Returns the heading in degrees, measured from +x toward +z; for example, an object straight
	/// along +z gives 90.
	/// </summary>
	protected float WhereIs(GameObject go) {
		Vector3 direction = go.transform.position - transform.position;
		return (float)(Math.Atan2(direction.z, direction.x) * 180 / Math.PI);
	}

	protected void ChasePlayer(Player pl) {
		float mustGo = WhereIs (pl.gameObject);

		float dist = (pl.gameObject.transform.position - transform.position).magnitude;

		bool change = false;

		if (dist > aggressiveDistance) {
			RoamRandomly(pl);
			_chasing = false;
			return;
		}
		
		if (!_chasing) {
			BeginChasing();
			change = true;

			// A length of 2 on first contact delays the first jittered re-aim, while the heading
			// itself is aimed straight at the player because change is true.
			roamingLength = 2;
		}

		_chasing = true;
		pl.Chase (gameObject);

		// Under 5 units the enemy only hits and does not move. Under 10 it re-aims straight at the
		// player every frame. Under 30 it re-aims with up to 5° of jitter when the heading runs
		// out, and farther away with up to 15°.
		if (dist < 5) {
			Hit(pl);
			return;
		}
		
		if (dist < 10) {
			change = true;
			roamingLength = 1;
		} else if (dist < 30 && roamingLength <= 0) {
			mustGo += -5f + 10f * UnityEngine.Random.value;
			roamingLength = 3+2f * UnityEngine.Random.value;
			change = true;
		} else if (roamingLength <= 0) {
			mustGo += -15f + 30f * UnityEngine.Random.value;
			roamingLength = 3+2f * UnityEngine.Random.value;
			change = true;
		}

		if (change) {
			direction = new Vector2 ((float)Math.Cos (mustGo * Math.PI / 180), (float)Math.Sin (mustGo * Math.PI / 180));

		}

		CharacterController controller = GetComponent ("CharacterController") as CharacterController;
		// Speed grows as the player gets closer: at dist 6, 4 × (1 + 0.3/6) = 4.2 units per
		// second.
		float speedup = ROAMING_SPEED * (1 + 30.0f / 100 / dist);
		float dx = speedup * Time.deltaTime;
		Vector2 delta = dx * direction;
		// The constant one-unit downward component on each call keeps the controller pressed onto
		// the ground.
		controller.Move (new Vector3(delta.x, 0, delta.y) + new Vector3(0,-1,0));

		transform.LookAt (transform.position + new Vector3 (direction.x, 0, direction.y));

		roamingLength -= dx/roamingScale;
	}

	protected void RunAway(Player pl) {
		if (_chasing) {
			EndChasing();
		}

		_chasing = false;

		float mustGo = WhereIs (pl.gameObject);
		float dist = (pl.gameObject.transform.position - transform.position).magnitude;

		bool change = false;

		// Flees only within 20 units. Under 10 it heads straight away every frame; otherwise it
		// re-aims with up to 20° of jitter each time its heading runs out.
		if (dist > 20) {
			RoamRandomly(pl);
			return;
		}
		
		if (dist < 10) {
			change = true;
			roamingLength = 5;
		} else if (roamingLength <= 0) {
			mustGo += -20f + 40f * UnityEngine.Random.value;
			roamingLength = 5+2f * UnityEngine.Random.value;
			change = true;
		}

		if (change) {
			// Cosine and sine are negated, so the heading points away from the player.
			direction = new Vector2 ((float)-Math.Cos (mustGo * Math.PI / 180), (float)-Math.Sin (mustGo * Math.PI / 180));

		}

		CharacterController controller = GetComponent ("CharacterController") as CharacterController;
		float speedup = ROAMING_SPEED * (1 + 10.0f / 100 / dist);
		float dx = speedup * Time.deltaTime;
		Vector2 delta = dx * direction;
		controller.Move (new Vector3(delta.x, 0, delta.y) + new Vector3(0,-1,0));

		transform.LookAt (transform.position + new Vector3 (direction.x, 0, direction.y));

		roamingLength -= dx/roamingScale;
	}

	protected void RoamRandomly(Player pl) {
		if (_chasing) {
			EndChasing();
		}

		_chasing = false;

		// When the heading expires, a new length between 20 and 30 is drawn.
		if (roamingLength <= 0) {
			float prevAngle = (float)(Math.Atan2 (direction.y, direction.x) * 180 / Math.PI);
			prevAngle += 0 * UnityEngine.Random.value * (UnityEngine.Random.value > 0.5 ? 1 : -1);
			
			direction = new Vector2((float)Math.Cos (prevAngle * Math.PI / 180), (float)Math.Sin (prevAngle * Math.PI / 180));
			roamingLength = 20 + 10 * UnityEngine.Random.value;
		}

		CharacterController controller = GetComponent ("CharacterController") as CharacterController;
		float dx = ROAMING_SPEED * Time.deltaTime;
		Vector2 delta = dx * direction;
		controller.Move (new Vector3(delta.x, 0, delta.y) + new Vector3(0,-1,0));

		transform.LookAt (transform.position + new Vector3 (direction.x, 0, direction.y));


		roamingLength -= dx/roamingScale;
	}

	protected virtual void Update() {
		if (!_moving) {
			return;
		}

		// Scared takes precedence over Hungry when both are set.
		Player pl = GetPlayer ();
		if (pl.Scared) {
			ChasePlayer(pl);
		} else if (pl.Hungry) {
			RunAway (pl);
		} else {
			RoamRandomly(pl);
		}
	}
}
