/*
 * Bench that, unless destroyed, puts the player to sleep before base handling.
 */
using UnityEngine;

public class Bench : Spawnable {

	public override void Interact (Player pl)
	{
		if (destroyed) {
			return;
		}

		pl.DoSleep();
		base.Interact (pl);
	}

}
