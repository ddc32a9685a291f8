/*
 * Enemy that appears as a chicken while the player is hungry and as a fox otherwise, then moves by
 * the base rules, so the chicken flees. The fox swaps its fur material and switches between walk
 * and run animations on chase transitions.
 */
using UnityEngine;

public class NeutralEnemy : BaseEnemy {
	public GameObject chicken;
	public GameObject fox;
	public Material regularFur;
	public Material evilFur;

	protected override void Start() {
		base.Start();
		animation.Play ("Walk");
	}

	protected override void BeginChasing() {
		fox.renderer.material = evilFur;
		animation.Play ("Run");
	}

	protected override void EndChasing() {
		fox.renderer.material = regularFur;
		animation.Play ("Walk");
	}

	protected override void Update() {
		if (!_moving) {
			return;
		}

		Player pl = GetPlayer ();
		if (pl.Hungry) {
			fox.SetActive(false);
			chicken.SetActive(true);
		} else {
			fox.SetActive(true);
			chicken.SetActive(false);
		}
		
		base.Update ();
	}
}
