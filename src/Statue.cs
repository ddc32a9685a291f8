using UnityEngine;

/* Statues are a good spawnable
 * they give the player a goal point
 */
public class Statue : Spawnable
{
	public override void Interact(Player pl)
	{
		if (destroyed) // hack to prevent spontaneous cumulation of goals
			return;
		// The win check runs only on an exact count of 4.
		pl.Goals += 1;
		pl.FlashInteraction ();
		if (pl.Goals == 4)
		{
			pl.WIN();
		}
		base.Interact(pl);
	}
}
