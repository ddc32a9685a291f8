/*
 * Every ten seconds, plays a sound from this object's audio source with even odds: the creek clip
 * when the Player-tagged object's Player is scared, otherwise the chirp.
 */
using UnityEngine;

public class TreeController : MonoBehaviour
{
	private const float SPAWN_INTERVAL = 10.0f;
	private float previousSpawn;
	
	public AudioClip chirp;
	public AudioClip creek;
	
	
	private Player getPlayer()
	{
		return GameObject.FindGameObjectWithTag ( "Player" ).GetComponent ( "Player" ) as Player;
	}
	
	private void Update()
	{
		// spawn sounds every so often
		if (Time.time - previousSpawn < SPAWN_INTERVAL)
			return;
		
		// The timer restarts even when no sound plays.
		previousSpawn = Time.time;
		
		// 50% chance of any sound
		if (Random.value < 0.5f)
			return;
		
		Player pl = getPlayer();
		
		if (pl.Scared)
        {
            gameObject.audio.PlayOneShot(creek);
        }
        else
        {
            gameObject.audio.PlayOneShot(chirp);
        }
	}
}
