/*
 * Builds the whole scene in code on each call. It empties the engine, then creates the item
 * prefabs, six spawn points that each hold every prefab, the terrain, two lights, the player body
 * with its controllers, camera and media, and three animals. Each object registers with the engine
 * when it is constructed, so creation order is the order in which frames and searches meet objects
 * and their components. Calling Build again discards the previous scene and replaces the static
 * references.
 */
using UnityEngine;

/// <summary>
/// Builds in code the scene that the scripts expect, as Unity would load it: every public field that
/// a script reads is filled, and the art (clips, skies, furs, images) is named blank placeholders.
/// </summary>
public static class Scene {
	/// <summary>
	/// The host and the tests read and set these between frames; each Build points them at the new
	/// scene's objects.
	/// </summary>
	public static Player player;
	public static Light sun;
	public static Light statueLight;

	/// <summary>
	/// Seen from the player at the origin, these lie about 16, 32, 49, 71, 114 and 146 away, so the
	/// list runs nearest first.
	/// </summary>
	private static readonly Vector3[] spawnPoints = {
		new Vector3(15, 3, 5), new Vector3(-10, 3, 30), new Vector3(-45, 3, -20),
		new Vector3(50, 3, 50), new Vector3(-90, 3, 70), new Vector3(140, 3, -40),
	};

	public static void Build() {
		Engine.Clear();
		var food = Prefab<Food>("Food");
		var evilFood = Prefab<EvilFood>("EvilFood");
		// Instantiate copies this source into each clone, so the sound prints under the clone's
		// name, EvilFood(Clone).
		evilFood.AddComponent<AudioSource>().clip = new AudioClip("EvilFoodSound");
		var lightPost = Prefab<LightPost>("LightPost");
		var brokenLightPost = Prefab<Spawnable>("BrokenLightPost");
		var bench = Prefab<Bench>("Bench");
		var brokenBench = Prefab<Spawnable>("BrokenBench");
		// Every spawn point shares this one array; the tests expect the statue at index Goals,
		// e.g. Statue3 for two goals.
		var statues = new[] { Prefab<Statue>("Statue1"), Prefab<Statue>("Statue2"), Prefab<Statue>("Statue3"), Prefab<Statue>("Statue4") };
		var evilStatue = Prefab<Spawnable>("EvilStatue");

		// The nearest spawn point comes first among the colliders.
		foreach (var position in spawnPoints) {
			var go = Make("SpawnPoint", "SpawnPoint");
			go.transform.position = position;
			// Default radius 0.5, unlike the items' 1.
			go.AddComponent<Collider>();
			var point = go.AddComponent<SpawnPoint>();
			point.goodFoodPrefab = food;
			point.evilFoodPrefab = evilFood;
			point.goodLightPrefab = lightPost;
			point.evilLightPrefab = brokenLightPost;
			point.goodBenchPrefab = bench;
			point.evilBenchPrefab = brokenBench;
			point.goodStatuePrefabs = statues;
			point.evilStatuePrefab = evilStatue;
		}

		// The terrain stays at the origin, so CharacterController.Move keeps every mover at height
		// 0 or above.
		Make("Terrain", "Terrain").AddComponent<Terrain>();
		sun = Make("Sun", "Sun").AddComponent<Light>();
		statueLight = Make("StatueLight", "StatueLight").AddComponent<Light>();

		// The body stays at the origin. Its components are added in this order, so in each frame
		// Player's Update runs before FirstPersonController's.
		var body = Make("Player", "Player");
		player = body.AddComponent<Player>();
		body.AddComponent<SpawnController>();
		// Being inactive, the lollipop prefab is never found by its tag.
		body.AddComponent<LollipopController>().prefab = Inactive(Make("Lollipop", "Lollipop"));
		var scares = body.AddComponent<JumpScareController>();
		var trees = body.AddComponent<TreeController>();
		// FirstPersonController moves the player through this component, and as a Collider it also
		// lets rays and sphere queries find the player.
		body.AddComponent<CharacterController>();
		body.AddComponent<AudioSource>();
		body.AddComponent<FirstPersonController>();

		// With zero local position the camera stays at the player's position as the player moves;
		// Camera.main finds it by the MainCamera tag.
		var camera = Make("MainCamera", "MainCamera", body);
		camera.AddComponent<Camera>();
		Make("View", "Untagged", camera).AddComponent<Animation>();

		player.daySky = new Material("DaySky");
		player.mediumSky = new Material("MediumSky");
		player.nightSky = new Material("NightSky");
		player.success = new AudioClip("Success");
		player.heartBeats = new[] { new AudioClip("HeartBeat1"), new AudioClip("HeartBeat2") };
		player.stomach = new AudioClip("Stomach");
		player.death = new AudioClip("Death");
		player.victory = new AudioClip("Victory");
		player.hitSound = new AudioClip("Hit");
		player.eatSound = new AudioClip("Eat");
		player.snore = new AudioClip("Snore");
		// Sounds print under the source object's name, e.g. ShortSounds or HeartBeats.
		player.shortSoundSource = Make("ShortSounds", "Untagged", body).AddComponent<AudioSource>();
		player.heartBeatSource = Make("HeartBeats", "Untagged", body).AddComponent<AudioSource>();
		player.introText = Text("IntroText", null);
		// Status lists only images on active objects, so the overlay appears there only once it is
		// activated.
		player.hitOverlay = Inactive(Image("HitOverlay"));
		player.deathScreen = Image("EndScreen");
		// The two texts are children of the end screen, so deactivating it hides them as well
		// through activeInHierarchy; IntroText has no parent and stays visible.
		player.gameOverText = Text("GameOverText", player.deathScreen);
		player.deathReasonText = Text("ReasonText", player.deathScreen);
		player.deathScreen.SetActive(false);

		scares.jumpScarePrefabs = new[] { Inactive(Image("JumpScare1")), Inactive(Image("JumpScare2")), Inactive(Image("JumpScare3")) };
		scares.clip = new AudioClip("Scream");
		trees.chirp = new AudioClip("Chirp");
		trees.creek = new AudioClip("Creak");

		// The CharacterController with radius 1 is also the collider that clicks and rays hit.
		Animal<BaseEnemy>("Animal", new Vector3(30, 0, -25), 30);
		Animal<AggressiveEnemy>("AggressiveAnimal", new Vector3(70, 0, 0), 20).gameObject.AddComponent<AudioSource>().clip = new AudioClip("Growl");
		var neutral = Animal<NeutralEnemy>("NeutralAnimal", new Vector3(20, 0, 40), 30);
		neutral.gameObject.AddComponent<Animation>();
		neutral.regularFur = new Material("RegularFur");
		neutral.evilFur = new Material("EvilFur");
		// Neither form has its own position, so both stand where the animal does; the chicken's
		// renderer has no material.
		neutral.fox = Make("Fox", "Untagged", neutral.gameObject);
		neutral.fox.AddComponent<Renderer>().material = neutral.regularFur;
		neutral.chicken = Make("Chicken", "Untagged", neutral.gameObject);
		neutral.chicken.AddComponent<Renderer>();
	}

	private static GameObject Make(string name, string tag = "Untagged", GameObject parent = null) {
		var go = new GameObject(name) { tag = tag };
		// A null or destroyed parent tests false here, so the object stays at the root.
		if (parent) {
			go.transform.parent = parent.transform;
		}
		return go;
	}

	private static GameObject Inactive(GameObject go) {
		go.SetActive(false);
		return go;
	}

	/// <summary>
	/// Creates an inactive object tagged Interactible with a radius-1 collider and one T. Being
	/// inactive, it gets no Start or Update, no search or raycast finds it, and its clones also
	/// start inactive.
	/// </summary>
	private static GameObject Prefab<T>(string name) where T : Spawnable, new() {
		var go = Inactive(Make(name, "Interactible"));
		go.AddComponent<Collider>().radius = 1;
		go.AddComponent<T>();
		return go;
	}

	private static GameObject Image(string name) {
		var go = Make(name);
		go.AddComponent<GUITexture>();
		return go;
	}

	private static GameObject Text(string name, GameObject parent) {
		var go = Make(name, "Untagged", parent);
		go.AddComponent<GUIText>();
		return go;
	}

	private static T Animal<T>(string name, Vector3 position, float aggressiveDistance) where T : BaseEnemy, new() {
		var go = Make(name, "Animal");
		go.transform.position = position;
		go.AddComponent<CharacterController>().radius = 1;
		var animal = go.AddComponent<T>();
		// Every animal gets the same roaming scale; only the aggressive distance differs, 30 for
		// the plain and neutral animals and 20 for the aggressive one.
		animal.roamingScale = 1;
		animal.aggressiveDistance = aggressiveDistance;
		return animal;
	}
}
