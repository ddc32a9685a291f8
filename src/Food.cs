/*
 * Spawnable that, unless destroyed, resets the player's hunger when used.
 */
using UnityEngine;

public class Food : Spawnable {
	public override void Interact(Player pl) {
		if (destroyed) {
			return;
		}
		
		pl.Eat();
		base.Interact(pl);
	}


}
