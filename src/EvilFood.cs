/*
 * Spawnable with extraTime 1.6 that plays its audio when used, unless destroyed.
 */
using UnityEngine;

public class EvilFood : Spawnable {
	public override void Start ()
	{
		extraTime = 1.6f;
	}

	public override void Interact(Player pl) {
		if (destroyed) {
			return;
		}

		audio.Play ();
		base.Interact (pl);
	}
}
