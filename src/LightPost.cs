/*
 * Spawnable that, unless destroyed, clears the player's fear when used.
 */
using UnityEngine;

public class LightPost : Spawnable {

	public LightPost() : base() { }

	public override void Interact(Player pl) {
		if (destroyed) {
			return;
		}

		pl.Unscare ();
		base.Interact (pl);
	}
}
