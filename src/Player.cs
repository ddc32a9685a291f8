/*
 * Tracks the player's sleep, hunger and fear, which rise toward a fatal or critical 1, and health,
 * which falls from 1 toward 0. It ends the game through DIE or WIN, both of which lead into
 * Finish. Update derives the Scared, Hungry and Tired flags above 0.5 and tells the
 * SpawnController when the most important state changes. It also switches between day, afternoon
 * and night looks based on fear, and drives sounds, animations and the lollipop display. Enemies
 * and spawnables change the stats through Hurt, Chase, Eat, Unscare and DoSleep.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class Player : MonoBehaviour {

	public Material daySky;
	public Material mediumSky;
	public Material nightSky;
	
	public GameObject deathScreen;
	public GameObject gameOverText;
	public GameObject deathReasonText;

	public AudioClip success;
	public AudioClip[] heartBeats;
	public AudioClip stomach;
	public AudioClip death;
	public AudioClip victory;
	public AudioClip hitSound;
	public AudioClip eatSound;
	public AudioClip snore;

	public AudioSource shortSoundSource;
	public AudioSource heartBeatSource;

	public float sleep;
	public float hunger;
	public float health;
	public float fear;

	#region Public properties
	public float Sleep { get { return sleep; } }
	public float Fear { get { return fear; } }
	public float Hunger { get { return hunger; } }
	public float Health { get { return health; } }
	public int Goals { get; set; }
	public bool Scared { get; set; }
	public bool Hungry { get; set; }
	public bool Tired { get; set; }
	public States MostImportantState { get; set; }
	#endregion

	private DayStates dayState;
	private float lastTiredAnimation;
	private float lastHungerSound;
	private bool dead;
	private float deadTime;
	private float lastInteractionTime;
	private float hitOverlayTime;
	public GameObject hitOverlay;
	public GameObject introText;
	public float introStart;

	/// <summary>
	/// Each hit removes 0.28 health, so from full health the fourth hit brings it to -0.12 and
	/// triggers death. Fear is raised past 0.5, which makes Scared true on the next Update.
	/// </summary>
	public void Hurt() {
		health -= 0.28f;

		if (health <= 0) {
			DIE (DeathReason.Health);
		}

		if (fear < 0.5) {
			fear = 0.501f;
		}

		PlayClip (hitSound);
		hitOverlay.SetActive (true);
		hitOverlay.guiTexture.pixelInset = new Rect (-256, -256, 512, 512);
		hitOverlayTime = Time.time;
	}

	void Start () {
		sleep = hunger = fear = 0;
		health = 1;

		lastPos = transform.position;
		getAnimation ().Play ("Still");

		Screen.showCursor = false;

		// Day is applied directly because dayState starts as Day, so Update sees no change to
		// react to on the first frame.
		ActivateDay ();

		introText.guiText.text = "Teleporting statues?\n\nI really want to take pictures of them!";
		introStart = Time.time;
	}

	public void WIN() {
		if (dead) {
			return;
		}
		
		Debug.Log ("Guess who won the game? It's you!");
		Finish (
			"You won!",
			"Don't get too used to it",
			victory,
			0);
	}

	private void DIE(DeathReason rs) {
		if (dead) {
			return;
		}

		Debug.Log ("YOU ARE DEAD");
		getAnimation ().Play ("DeadlyTired");

		switch (rs) {
		case DeathReason.Health:
			Finish(
				"You died",
				"Pro tip of the day: claws hurt",
				death,
				4);
			break;
		case DeathReason.Hunger:
			Finish(
				"You died",
				"Guess who forgot to eat?",
				death,
				4);
			break;
		case DeathReason.Sleep:
			Finish(
				"You died",
				"At least you were sleeping...",
				death,
				4);
			break;
		}
	}

	/// <summary>
	/// deadTime is when Update switches to the death screen. Every other MonoBehaviour, except
	/// Terrain-tagged objects, is disabled at once, which freezes enemies and controllers.
	/// </summary>
	private void Finish(string primaryText, string secondaryText, AudioClip audio, float delay = 0f) {
		deadTime = Time.time + delay;
		dead = true;
		PlayClip (audio);

		deathReasonText.guiText.text = secondaryText;
		gameOverText.guiText.text = primaryText;

		var behaviours = (MonoBehaviour[])FindObjectsOfType (typeof(MonoBehaviour));

		foreach (var monoBehaviour in behaviours) {
			if (monoBehaviour is Player) {
				continue;
			}
			
			if(monoBehaviour.gameObject.tag == "Terrain") {
				continue;
			}

			monoBehaviour.enabled = false;
		}
	}

	private void PlayClip(AudioClip audio) {
		if (audio != null) {
			shortSoundSource.PlayOneShot (audio);
		} else {
			shortSoundSource.Stop();
		}
	}

	public void Chase(GameObject chaser) {
		// Fear rises by 0.01 per second of being chased, capped at 1, so going from 0.5 to the
		// 0.75 night threshold takes 25 seconds.
		fear += 0.01f * Time.deltaTime;
		
		if (fear > 1) {
			fear = 1;
		}
	}

	public void Eat() {
		hunger = 0;
		PlayClip (eatSound);
	}

	public void Unscare() {
		fear = 0;
	}

	/// <summary>
	/// Update turns the StatueLight flash off again after 0.1 seconds.
	/// </summary>
	public void FlashInteraction() {
		GameObject light = GameObject.FindGameObjectWithTag ("StatueLight");
		light.light.intensity = 7.0f;
		lastInteractionTime = Time.time;

		PlayClip (success);
	}

	/// <summary>
	/// Fear above 0.75 gives Night, above 0.5 gives Afternoon, and anything else gives Day; the
	/// same 0.5 line sets Scared.
	/// </summary>
	private DayStates ComputeDayState() {
		if (fear > 0.75) {
			return DayStates.Night;
		}

		if (fear > 0.5) {
			return DayStates.Afternoon;
		}

		return DayStates.Day;
	}

	/// <summary>
	/// The tired animation repeats every 30 seconds, or every 5 seconds once sleep exceeds 0.7.
	/// </summary>
	private void GetTiredAnimationDetails(out string name, out float delay) {
		if (sleep > 0.7) {
			name = "Very_Tired";
			delay = 5;
		} else {
			name = "Tired";
			delay = 30;
		}
	}



	private enum DayStates {
		Day, 
		Afternoon, 
		Night 
	}
	public enum DeathReason {
		Hunger,
		Sleep,
		Health
	}
	
	public enum States {
		Base,
		Sleepy,
		Scared,
		Hungry
	}

	private List<float> LastSpeeds = new List<float>();
	private Vector3 lastPos = Vector3.zero;
	private float lastSample;

	void Update () {
		if (dead) {
			// Death effects wait until deadTime, 4 seconds after dying or immediately after
			// winning, and are then reapplied every frame.
			if (Time.time - deadTime >= 0) {
				deathScreen.SetActive(true);
				var lights = FindObjectsOfType(typeof(Light)) as Light[];
				RenderSettings.ambientLight = Color.black;
				RenderSettings.skybox = nightSky;

				foreach(var light in lights) {
					light.active = false;
				}
			}
			return;
		}

		if (Time.time - lastInteractionTime >= 0.1f) {
			GameObject light = GameObject.FindGameObjectWithTag ("StatueLight");
			light.light.intensity = 0;
		}

		if (Time.time - hitOverlayTime >= 0.3f) {
			hitOverlay.SetActive(false);
		}

		if (Time.time - introStart >= 3) {
			introText.SetActive (false);
		}

		// DEBUG
		if (Input.GetKey (KeyCode.K)) {
			DIE((DeathReason)Mathf.FloorToInt(UnityEngine.Random.value*3));
		}

		if (Input.GetKey (KeyCode.Q)) {
			FlashInteraction();
		}

		float max = Mathf.Max (sleep, hunger, fear);
		// Sleep is checked before hunger, so when both reach 1 the death reason is Sleep.
		if (sleep >= 1) {
			DIE(DeathReason.Sleep);
		} else if (hunger >= 1) {
			DIE(DeathReason.Hunger);
		}

		bool prevHungry = Hungry;
		bool prevTired = Tired;

		Hungry = Hunger > 0.5;
		Scared = Fear > 0.5;
		Tired = Sleep > 0.5;



		var prev = MostImportantState;
		
		// set most important flag and inform spawn controller
		if (max >= 0.5) {
			if (Hunger > Fear) {
				if (Hunger > Sleep) {
					MostImportantState = States.Hungry;
				} else {
					MostImportantState = States.Sleepy;
				}
			} else if (Fear > Sleep) {
				MostImportantState = States.Scared;
			} else {
				MostImportantState = States.Sleepy;
			}
		} else {
			MostImportantState = States.Base;
		}
		// Spawn points are notified only when the state changes, not every frame.
		if (MostImportantState != prev) {
			GetComponent<SpawnController> ().PlayerStateChanged (this);
		}

		// day state
		var prevState = dayState;
		dayState = ComputeDayState ();
		if (dayState != prevState)
		switch (dayState) {
		case DayStates.Day:
			ActivateDay();
			heartBeatSource.Stop();
			break;
		case DayStates.Afternoon:
			ActivateAfternoon();
			// heartBeats needs at least two clips: index 0 for afternoon and index 1 for night.
			heartBeatSource.clip = heartBeats[0];
			heartBeatSource.Play();
			break;
		case DayStates.Night:
			ActivateNight();
			heartBeatSource.clip = heartBeats[1];
			heartBeatSource.Play();
			break;
		}

		if (Tired) {
			var anim = getAnimation();
			string name;
			float delay;
			GetTiredAnimationDetails(out name, out delay);

			// Becoming Tired plays the animation at once instead of waiting for the delay.
			if ((Time.time - lastTiredAnimation > delay || prevTired != Tired)) {
				anim.Play(name);
				lastTiredAnimation = Time.time;
			}
		}

		if (Hungry) {
			if (Time.time - lastHungerSound > 5 || prevHungry != Hungry) {
				PlayClip(stomach);
					lastHungerSound = Time.time;
			}
		}

		// Lollipops are shown only while hungry and are toggled on the transition.
		if (prevHungry != Hungry) {
			LollipopController ctrl = gameObject.GetComponent("LollipopController") as LollipopController;
			ctrl.SetEnabled(Hungry);
		}

		gameObject.SendMessage ("SetSleepy", Tired);

		// Every half second, a horizontal speed sample is recorded and only the latest five are
		// kept. Hunger then grows from these samples, and health regenerates by 0.001 up to 1.
		if (Time.time - lastSample > 0.5) {
			var speed = lastPos - transform.position;
			speed.y = 0;
			LastSpeeds.Add (speed.magnitude / (Time.time - lastSample));

			if (LastSpeeds.Count > 5) {
				LastSpeeds.RemoveAt (0);
			}

			lastPos = transform.position;

			lastSample = Time.time;
			hunger += CalculateNewHunger ();

			if (health <= 1) {
				health += 0.001f;

				if (health > 1) {
					health = 1;
				}
			}
		}

		// Sleep rises by 0.0028 per second, so from 0 it reaches the fatal 1 after about 357
		// seconds.
		sleep += 0.0028f * Time.deltaTime;

		RaycastHit hit;
		// A left click casts up to 20 units from the player along the camera's facing. Objects
		// tagged Interactible or Animal must carry an IInteractible component, or an exception is
		// thrown.
		if (Input.GetKeyDown (KeyCode.Mouse0) && Physics.Raycast (transform.position, Camera.main.transform.forward, out hit, 20)) {
			Debug.Log ("Mouse down");
			GameObject rayGo = hit.collider.gameObject;
			Debug.Log ("Raycasted: " + rayGo);
			if (rayGo) {
				if (rayGo.tag == "Interactible" || rayGo.tag == "Animal") {
					var itr = rayGo.GetComponent<IInteractible>();
					
					if (itr == null) {
						throw new Exception("What the fuck?");
					}

					itr.Interact(this);
				}
			}
		}
		UpdateSun();
	}

	private void UpdateSun() {
		GameObject light = GameObject.FindGameObjectWithTag ("Sun");
		if (dayState != DayStates.Night) {
			// Outside night, the sun tints red as health drops; for example, health 0.5 gives (1,
			// 0.25, 0.25). At night it is red scaled by (1-health)², which is black at full
			// health.
			light.light.color = new Color (1, health * health, health * health);
		} else {
			light.light.color = new Color ((1 - health) * (1-health), 0, 0);
		}

	}

	public void DoSleep() {
		getAnimation().Play("ALittleTired");
		PlayClip(snore);
		sleep = 0;

	}

	/// <summary>
	/// Returns the geometric mean of the speed samples times 0.0005, plus 0.0009 while health is
	/// below 1. Speeds of 2, 2 and 2 give 0.001 per sample, and any zero sample removes the speed
	/// term.
	/// </summary>
	private float CalculateNewHunger() {
		float sum = 1;
		foreach (var f in LastSpeeds) {
			sum *= f;
		}

		return (float)Math.Pow (sum, 1f / LastSpeeds.Count) * 0.0005f + ((health < 1) ? 0.0015f * 0.6f : 0);
	}

	/// <summary>
	/// Animations come from the first child of the main camera.
	/// </summary>
	private Animation getAnimation() {
		var cameraTransform = Camera.main.transform;
		var go = cameraTransform.GetChild(0).gameObject;

		return go.animation;
	}

	/// <summary>
	/// Each Activate method sets the skybox, fog and sun intensity, then recolours the sun for the
	/// current health.
	/// </summary>
	private void ActivateNight() {
		RenderSettings.skybox = nightSky;

		getAnimation ().Play ("ALittleTired");

		RenderSettings.fog = true;
		RenderSettings.fogMode = FogMode.Exponential;
		RenderSettings.fogDensity = 0.05f;
		
		var sun = GameObject.FindGameObjectWithTag ("Sun").GetComponent ("Light") as Light;
		sun.intensity = 1;

		UpdateSun();
	}

	private void ActivateAfternoon() {
		getAnimation().Play("ALittleTired");
		RenderSettings.skybox = mediumSky;

		RenderSettings.fog = true;
		RenderSettings.fogMode = FogMode.Linear;
		RenderSettings.fogDensity = 0.5f;
		
		var sun = GameObject.FindGameObjectWithTag ("Sun").GetComponent ("Light") as Light;
		sun.intensity = 0.3f;

		UpdateSun();
	}

	private void ActivateDay() {
		getAnimation().Play("ALittleTired");

		RenderSettings.skybox = daySky;
		
		RenderSettings.fog = true;
		RenderSettings.fogMode = FogMode.Linear;
		RenderSettings.fogDensity = 0.35f;
		
		var sun = GameObject.FindGameObjectWithTag ("Sun").GetComponent ("Light") as Light;
		sun.enabled = true;
		sun.intensity = 0.6f;

		UpdateSun();
	}
}
