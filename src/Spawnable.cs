using UnityEngine;

/* This is the base class for all spawnables
 * it provides the delayed removal after interaction
 */
public class Spawnable : IInteractible
{
	protected float extraTime;
	
	protected float destroyTime;
	
	protected bool destroyed;

	public SpawnPoint spawner
	{
		get;
		set;
	}

    public virtual void Start()
    {
        extraTime = 0.7f;
    }
	
	public override void Interact(Player p)
	{
		Debug.Log ("Interact");
		// tell spawn point it is visited (i.e. it has gone from here to the player)
		spawner.Visit();
		// Clearing the point right away lets it spawn again during the fade-out delay below.
		spawner.Reset();
		
		// destroyed also guards Statue against counting a second interaction before removal.
		destroyed = true;
		destroyTime = Time.time;
	}
	
	public void Update()
	{
		// animate to ground before destroyed
		if (destroyed && (Time.time - destroyTime > extraTime))
		{
			Destroy(gameObject);
		}
	}
}
