/*
 * Base for objects the player can click on to interact.
 */
using UnityEngine;

public abstract class IInteractible : MonoBehaviour {

	public abstract void Interact(Player p);
}
