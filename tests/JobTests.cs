/*
 * Plays the game without a screen, through the same calls the typed commands use, and checks what
 * it shows and prints. The constructor builds a fresh scene and runs its first frame, then points
 * Console at a StringWriter, so every sound, animation and log line printed afterwards can be read
 * back and cleared by Printed. The helpers find items, animals and spawn points by tag, walk the
 * player into reach, click, and set the meters directly between frames. Because the engine, the
 * scene and Console are all static, the assembly runs no two tests at once.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One test a job of ../shared/JOBS.md, each on a fresh scene that the start builds and played
/// through the frame loop as the typed commands play it; then the rules that the jobs rest on.
/// </summary>
public class JobTests {
	/// <summary>
	/// The same writer keeps collecting after a test calls Program.Start again.
	/// </summary>
	private readonly StringWriter output = new StringWriter();

	public JobTests() {
		// xUnit makes a new instance for each test, so each test starts on a new scene at time
		// 0.05. SetOut comes after the first frame, so that frame's output is not captured.
		Program.Start();
		Console.SetOut(output);
	}

	private static Player player { get { return Scene.player; } }

	private void Play(params string[] commands) {
		foreach (var command in commands) {
			Program.Execute(command);
		}
	}

	/// <summary>What the game printed since the last call.</summary>
	private string Printed() {
		var text = output.ToString();
		// Clearing the builder, rather than swapping writers, keeps Console pointed at output.
		output.GetStringBuilder().Clear();
		return text;
	}

	/// <summary>Runs frames until the game prints the text, for at most that long; gives the time.</summary>
	private float WaitFor(string text, float seconds) {
		// Only text printed during this wait counts. The loop steps one frame at a time and stops
		// at the frame the text appears, so the time returned is at most one frame late. If time
		// runs out first, the assertion fails.
		Printed();
		for (float end = Time.time + seconds; !output.ToString().Contains(text) && Time.time < end; ) {
			Program.Wait(Program.FRAME);
		}
		Assert.Contains(text, output.ToString());
		return Time.time;
	}

	private static float Distance(GameObject go) {
		// Measured in three dimensions, so a difference in height counts too.
		return (go.transform.position - player.transform.position).magnitude;
	}

	/// <summary>The nearest item or animal whose name starts so.</summary>
	private static GameObject Find(string name) {
		// Only active objects are searched, so prefabs never match. StartsWith makes "Food" find
		// Food(Clone) but not EvilFood(Clone), and "Animal" find only the plain animal. Gives null
		// when nothing matches.
		return GameObject.FindGameObjectsWithTag("Interactible").Concat(GameObject.FindGameObjectsWithTag("Animal"))
			.Where(go => go.name.StartsWith(name)).OrderBy(Distance).FirstOrDefault();
	}

	private static SpawnPoint[] Points() {
		// Nearest first, so index 0 is the point that the spawning tests expect to stay empty.
		return GameObject.FindGameObjectsWithTag("SpawnPoint").OrderBy(Distance).Select(go => go.GetComponent<SpawnPoint>()).ToArray();
	}

	private static GameObject At(SpawnPoint point) {
		// An item counts as standing on a point when it lies within 0.01 of it; otherwise this
		// gives null.
		return GameObject.FindGameObjectsWithTag("Interactible").FirstOrDefault(go => (go.transform.position - point.transform.position).magnitude < 0.01f);
	}

	/// <summary>Walks toward the object until it is within reach, then looks at it.</summary>
	private static void Reach(GameObject target, float reach) {
		// Each pass aims at a stop reach − 0.5 short of the target on the straight line. For
		// example, from 30 away with reach 15 the player walks 15.5 and stops 14.5 short. Up to 20
		// passes are made, because Walk ends once the player stops moving and animals may move in
		// the meantime.
		for (int tries = 0; tries < 20 && Distance(target) > reach; tries++) {
			var way = target.transform.position - player.transform.position;
			var stop = player.transform.position + way * (1 - (reach - 0.5f) / way.magnitude);
			Program.Walk(stop.x, stop.z);
		}
		// Turns the camera level toward the target, so the next click's ray runs at it.
		Program.Look(target.transform.position.x, target.transform.position.z);
	}

	private static void AssertSky(string sky, FogMode fogMode, float fogDensity, float sunIntensity) {
		Assert.Equal(sky, RenderSettings.skybox.name);
		Assert.Equal(fogMode, RenderSettings.fogMode);
		Assert.Equal(fogDensity, RenderSettings.fogDensity);
		Assert.Equal(sunIntensity, Scene.sun.intensity);
	}

	private static void SetMeters(float sleep, float hunger, float fear) {
		player.sleep = sleep;
		player.hunger = hunger;
		player.fear = fear;
	}

	/// <summary>
	/// Waits through the game, with the meters set so, until such an item stands somewhere, then walks
	/// up to it and clicks it. Before each wait another state passes for a frame: points that hold an
	/// item are cleared in part then, and spawn anew.
	/// </summary>
	private static GameObject Use(string name, float sleep = 0, float hunger = 0, float fear = 0) {
		// inBase holds when every meter is below 0.5. For the one-frame change, a base target gets
		// hunger 0.6 and any other target gets all meters at 0, so the state differs either way.
		// For example, Use("Food", hunger: 0.6f) passes one base frame, then 3 s hungry.
		bool inBase = Math.Max(sleep, Math.Max(hunger, fear)) < 0.5f;
		for (int tries = 0; tries < 20 && !Find(name); tries++) {
			SetMeters(0, inBase ? 0.6f : 0, 0);
			Program.Wait(Program.FRAME);
			SetMeters(sleep, hunger, fear);
			Program.Wait(3);
		}
		var item = Find(name);
		Reach(item, 4);
		Program.Press(KeyCode.Mouse0);
		return item;
	}

	/// <summary>
	/// After Start the clock reads 0.05, so wait 2.9 ends at 2.95 with the intro still up, and wait
	/// 0.2 ends at 3.15 with it gone.
	/// </summary>
	[Fact]
	public void Start_ShowsTheIntroAndSetsTheScene() {
		Assert.Contains("IntroText \"Teleporting statues?", Program.Status());
		Assert.False(Screen.showCursor);
		AssertSky("DaySky", FogMode.Linear, 0.35f, 0.6f);
		Assert.All(Points(), point => Assert.Equal(0, point.transform.position.y));
		// Lifted 2 above the terrain, then pressed 1 down by the first move.
		Assert.All(GameObject.FindGameObjectsWithTag("Animal"), animal => Assert.Equal(1, animal.transform.position.y));
		Play("wait 2.9");
		Assert.Contains("IntroText", Program.Status());
		Play("wait 0.2");
		Assert.DoesNotContain("IntroText", Program.Status());
	}

	[Fact]
	public void Meters_RiseAndSetTheFlags() {
		// Round(10 / 0.05) gives 200 frames.
		Play("wait 10");
		Assert.Equal(0.028f, player.Sleep, 3);
		Assert.Equal(0, player.Hunger);
		// From the origin to (0, 30) is 30 units at 6 per second, about 5 s of walking.
		Play("walk 0 30");
		Assert.InRange(player.Hunger, 0.012f, 0.021f);
		float hunger = player.Hunger;
		player.health = 0.5f;
		Play("wait 5");
		Assert.Equal(0.51f, player.Health, 2);
		Assert.InRange(player.Hunger - hunger, 0.008f, 0.0125f);

		player.sleep = 0.6f;
		player.hunger = 0.55f;
		Printed();
		float start = Time.time;
		// With sleep at 0.6 the controller walks at half speed, 3 per second, so the 3 units back
		// to z 27 take about 1 s.
		Play("walk 0 27");
		Assert.InRange(Time.time - start, 0.95f, 1.1f);
		Assert.True(player.Tired && player.Hungry && !player.Scared);
		Assert.Equal(Player.States.Sleepy, player.MostImportantState);
		var printed = Printed();
		Assert.Contains("animation View: Tired\n", printed);
		Assert.Contains("sound ShortSounds: Stomach", printed);
		player.sleep = 0.75f;
		Play("wait 5.5");
		printed = Printed();
		Assert.Contains("animation View: Very_Tired", printed);
		Assert.Contains("sound ShortSounds: Stomach", printed);
	}

	[Fact]
	public void DayState_FollowsFear() {
		Play("wait 1");
		player.fear = 0.6f;
		Play("wait 0.1");
		AssertSky("MediumSky", FogMode.Linear, 0.5f, 0.3f);
		Assert.Contains("sound HeartBeats: HeartBeat1", Printed());
		player.fear = 0.8f;
		Play("wait 0.1");
		AssertSky("NightSky", FogMode.Exponential, 0.05f, 1);
		Assert.Contains("sound HeartBeats: HeartBeat2", Printed());
		player.fear = 0;
		player.health = 0.5f;
		Play("wait 0.1");
		AssertSky("DaySky", FogMode.Linear, 0.35f, 0.6f);
		Assert.False(player.heartBeatSource.isPlaying);
		Assert.Equal(0.25f, Scene.sun.color.g, 2);
	}

	[Fact]
	public void Click_InteractsWithWhatTheCameraFacesWithinTwentyUnits() {
		var animal = Find("Animal");
		// At reach 24 the player stops 23.5 away, beyond the 20 units a click reaches, so nothing
		// happens.
		Reach(animal, 24);
		Play("click");
		Assert.Equal(1, player.Health);
		Reach(animal, 15);
		// This mirrors the animal through the player, so Look turns the camera directly away from
		// it.
		var away = player.transform.position * 2 - animal.transform.position;
		Program.Look(away.x, away.z);
		Play("click");
		Assert.Equal(1, player.Health);
		Reach(animal, 15);
		Play("click");
		Assert.Equal(0.72f, player.Health, 3);
	}

	[Fact]
	public void Items_ActOnThePlayerThenGo() {
		var food = Use("Food", hunger: 0.6f);
		Assert.Equal(0, player.Hunger);
		Assert.Contains("sound ShortSounds: Eat", Printed());
		// The food is still there 0.6 s after use and gone by 0.8 s; the evil food below lasts
		// between 1.5 and 1.7 s.
		Play("wait 0.6");
		Assert.True(food);
		Play("wait 0.2");
		Assert.False(food);

		var evilFood = Use("EvilFood", hunger: 0.6f);
		Assert.True(player.Hunger > 0.6f);
		Assert.Contains("sound EvilFood(Clone): EvilFoodSound", Printed());
		Play("wait 1.5");
		Assert.True(evilFood);
		Play("wait 0.2");
		Assert.False(evilFood);

		// Each item gets a fresh scene, so meters and items from before do not carry over; output
		// keeps collecting.
		Program.Start();
		Use("Bench", sleep: 0.6f);
		Assert.Equal(0, player.Sleep, 3);
		var printed = Printed();
		Assert.Contains("animation View: ALittleTired", printed);
		Assert.Contains("sound ShortSounds: Snore", printed);

		Program.Start();
		Use("LightPost", fear: 0.6f);
		// A chasing animal may add its share in the same frame.
		Assert.Equal(0, player.Fear, 2);

		Program.Start();
		Use("Statue");
		Assert.Equal(1, player.Goals);
		Assert.Equal(7, Scene.statueLight.intensity);
		Assert.Contains("sound ShortSounds: Success", Printed());
		Play("wait 0.15");
		Assert.Equal(0, Scene.statueLight.intensity);
		Play("press Q");
		Assert.Equal(7, Scene.statueLight.intensity);
	}

	[Fact]
	public void FourthStatue_WinsAndStopsEverything() {
		player.Goals = 3;
		Use("Statue");
		Assert.Contains("sound ShortSounds: Victory", Printed());
		Play("wait 0.1");
		Assert.Contains("EndScreen, GameOverText \"You won!\", ReasonText \"Don't get too used to it\"", Program.Status());
		// FindObjectsOfType also returns disabled behaviours whose objects are active, so every
		// behaviour is checked.
		var behaviours = UnityEngine.Object.FindObjectsOfType(typeof(MonoBehaviour)).Cast<MonoBehaviour>();
		Assert.All(behaviours, behaviour => Assert.Equal(behaviour is Player, behaviour.enabled));
	}

	[Fact]
	public void Death_BySleep_ShowsTheEndScreenFourSecondsLater() {
		// 357.5 s is 7150 frames.
		Play("wait 357.5");
		Assert.Contains("sound ShortSounds: Death", Printed());
		Assert.DoesNotContain("EndScreen", Program.Status());
		Play("wait 4");
		var status = Program.Status();
		Assert.Contains("EndScreen, GameOverText \"You died\", ReasonText \"At least you were sleeping...\"", status);
		Assert.Contains("sun=off", status);
		Assert.Equal("NightSky", RenderSettings.skybox.name);
		Assert.False(player.GetComponent<SpawnController>().enabled);
	}

	[Fact]
	public void Death_ByHungerHealthOrKeyK() {
		player.hunger = 0.999f;
		// The walk ends short of z 10 because Walk stops as soon as the player no longer moves.
		Play("walk 0 10");
		Assert.Equal("Guess who forgot to eat?", player.deathReasonText.guiText.text);
		Assert.True(player.transform.position.z < 10);

		Program.Start();
		var animal = Find("Animal");
		Reach(animal, 15);
		// After the click provokes it, the animal has 6 s to bring health to 0.
		Play("click", "wait 6");
		Assert.True(player.Health <= 0);
		Assert.Equal("Pro tip of the day: claws hurt", player.deathReasonText.guiText.text);

		Program.Start();
		Play("press K");
		Assert.Equal("You died", player.gameOverText.guiText.text);
	}

	[Theory]
	[InlineData("hunger", "Food", "EvilFood")]
	[InlineData("fear", "LightPost", "BrokenLightPost")]
	[InlineData("sleep", "Bench", "BrokenBench")]
	public void Spawning_GivesEveryPointButTheNearestTheStatesItem(string meter, string good, string evil) {
		// GetField finds only public fields, so each meter name must be a public field of Player.
		typeof(Player).GetField(meter).SetValue(player, 0.6f);
		// The wait ends at 2.95 with no items; 0.2 s later, at 3.15, every point but the nearest
		// holds one.
		Play("wait 2.9");
		Assert.Empty(GameObject.FindGameObjectsWithTag("Interactible"));
		Play("wait 0.2");
		var points = Points();
		Assert.Null(At(points[0]));
		Assert.All(points.Skip(1), point => Assert.Contains(At(point).name, new[] { good + "(Clone)", evil + "(Clone)" }));
	}

	[Fact]
	public void Spawning_InTheBaseStateGivesStatuesNumberedByGoals() {
		player.Goals = 2;
		// With Goals at 2 the test expects Statue3 or the evil statue, never Statue1 or Statue2.
		Play("wait 15");
		var items = GameObject.FindGameObjectsWithTag("Interactible");
		Assert.NotEmpty(items);
		Assert.All(items, item => Assert.Contains(item.name, new[] { "Statue3(Clone)", "EvilStatue(Clone)" }));
	}

	[Fact]
	public void StateChange_ReplacesEachItemWithTheNewStatesKind() {
		player.hunger = 0.6f;
		Play("wait 3.1");
		var before = Points().Select(point => At(point)?.name).ToArray();
		player.hunger = 0;
		player.fear = 0.6f;
		Play("wait 0.1");
		var expected = before.Select(name => name == null ? null : name == "Food(Clone)" ? "LightPost(Clone)" : "BrokenLightPost(Clone)");
		Assert.Equal(expected, Points().Select(point => At(point)?.name));
		player.fear = 0;
		Play("wait 0.1");
		var after = Points().Select(point => At(point)?.name).ToArray();
		for (int i = 0; i < before.Length; i++) {
			// The two Replace calls map each hungry item to its base kind of the same goodness:
			// Food(Clone) becomes Statue1(Clone), and EvilFood(Clone) becomes EvilStatue1(Clone),
			// then EvilStatue(Clone).
			Assert.Contains(after[i], new[] { null, before[i]?.Replace("Food", "Statue1").Replace("EvilStatue1", "EvilStatue") });
		}
	}

	[Fact]
	public void PlainAnimal_ChasesAScaredPlayerAndFleesAHungryOne() {
		var animal = Find("Animal");
		Reach(animal, 15);
		Play("click");
		Assert.Equal(0.501f, player.Fear);
		float distance = Distance(animal);
		Play("wait 1");
		Assert.True(Distance(animal) < distance - 4);
		Assert.True(player.Fear > 0.51f);
		// Single frames are stepped until the animal is within 5, so the next 0.1 s covers its
		// hit.
		while (Distance(animal) >= 5) {
			Program.Wait(Program.FRAME);
		}
		Printed();
		Play("wait 0.1");
		Assert.Equal(0.44f, player.Health, 2);
		Assert.Contains("sound ShortSounds: Hit", Printed());
		Assert.Contains("HitOverlay", Program.Status());
		Play("wait 0.35");
		Assert.DoesNotContain("HitOverlay", Program.Status());

		player.fear = 0;
		player.hunger = 0.6f;
		distance = Distance(animal);
		Play("wait 1");
		Assert.True(Distance(animal) > distance + 3);
	}

	[Fact]
	public void AggressiveAnimal_ChasesWhateverThePlayerFeels() {
		var animal = Find("AggressiveAnimal");
		// The aggressive animal's distance is 20, so it stays calm at 22 and chases at 18 even
		// though the player is not scared.
		Reach(animal, 22);
		Assert.False(player.Scared);
		Assert.DoesNotContain("BeginChasing", Printed());
		Reach(animal, 18);
		var printed = Printed();
		Assert.Contains("BeginChasing", printed);
		Assert.Contains("sound AggressiveAnimal: Growl", printed);
	}

	[Fact]
	public void NeutralAnimal_IsAChickenForTheHungryAndAnEvilFoxWhileChasing() {
		var animal = Find("NeutralAnimal").GetComponent<NeutralEnemy>();
		Play("wait 0.1");
		Assert.True(animal.fox.activeSelf && !animal.chicken.activeSelf);
		player.hunger = 0.6f;
		Play("wait 0.1");
		Assert.True(animal.chicken.activeSelf && !animal.fox.activeSelf);
		player.hunger = 0;
		player.fear = 0.6f;
		Printed();
		Reach(animal.gameObject, 25);
		Assert.Equal("EvilFur", animal.fox.renderer.material.name);
		Assert.Contains("animation NeutralAnimal: Run", Printed());
		player.fear = 0;
		Play("wait 0.1");
		Assert.Equal("RegularFur", animal.fox.renderer.material.name);
		Assert.Contains("animation NeutralAnimal: Walk", Printed());
	}

	[Fact]
	public void JumpScares_ComeWhileScaredAndOnKeyJ() {
		Play("press J");
		Assert.Matches("JumpScare\\d\\(Clone\\)", Program.Status());
		Assert.Contains("sound Player: Scream", Printed());
		Play("wait 0.35");
		Assert.DoesNotContain("JumpScare", Program.Status());

		player.fear = 0.6f;
		Play("wait 0.1");
		float scared = Time.time;
		// Each upper bound has 0.1 added to allow for the frame steps, e.g. 30.1 for a scare due
		// by 30 s.
		float first = WaitFor("JumpScare", 31) - scared;
		Assert.InRange(first, 10, 30.1f);
		Assert.Matches("JumpScare\\d\\(Clone\\)", Program.Status());
		Assert.InRange(WaitFor("JumpScare", 111) - scared - first, 50, 110.1f);
	}

	[Fact]
	public void Lollipops_GatherAroundThePlayerAndShowOnlyWhileHungry() {
		Play("wait 3.1");
		Assert.Empty(GameObject.FindGameObjectsWithTag("Lollipop"));
		player.hunger = 0.6f;
		Play("wait 0.1");
		Assert.Single(GameObject.FindGameObjectsWithTag("Lollipop"));
		// After 30 s, eight lollipops stand between 20 and 40 from the player.
		Play("wait 30");
		var lollipops = GameObject.FindGameObjectsWithTag("Lollipop");
		Assert.Equal(8, lollipops.Length);
		Assert.All(lollipops, pop => Assert.InRange(Distance(pop), 20, 40));
		player.hunger = 0;
		Play("wait 0.1");
		Assert.Empty(GameObject.FindGameObjectsWithTag("Lollipop"));
	}

	[Fact]
	public void AmbientSounds_ChirpOrCreakWhileScared() {
		// Made after Start, so its TreeController first gets Start in the next frame; it stands at
		// the origin with its own AudioSource.
		var tree = new GameObject("Tree");
		tree.AddComponent<AudioSource>();
		tree.AddComponent<TreeController>().creek = new AudioClip("Creak");
		// Each 10 s tick comes a frame late at most.
		Assert.InRange(WaitFor("sound Player: Chirp", 150) % 10, 0, 1);
		player.fear = 0.6f;
		Assert.InRange(WaitFor("sound Player: Creak", 150) % 10, 0, 1);
		Assert.DoesNotContain("Chirp", Printed());
		// A tree of its own creaks for the player's fear too.
		WaitFor("sound Tree: Creak", 150);
	}

	/// <summary>
	/// The rows show sleep outranking hunger and fear, fear outranking hunger, and 0.5 already
	/// counting while 0.49 does not.
	/// </summary>
	[Theory]
	[InlineData(0.6f, 0.6f, 0.6f, Player.States.Sleepy)]
	[InlineData(0f, 0.6f, 0.6f, Player.States.Scared)]
	[InlineData(0.6f, 0.6f, 0f, Player.States.Sleepy)]
	[InlineData(0.6f, 0f, 0.6f, Player.States.Sleepy)]
	[InlineData(0.5f, 0.5f, 0.5f, Player.States.Sleepy)]
	[InlineData(0.4f, 0.49f, 0f, Player.States.Base)]
	public void MostImportantState_FollowsTheTieRules(float sleep, float hunger, float fear, Player.States expected) {
		Play("wait 0.1");
		SetMeters(sleep, hunger, fear);
		// The state is read one frame after the meters are set.
		Program.Wait(Program.FRAME);
		Assert.Equal(expected, player.MostImportantState);
	}

	/// <summary>
	/// The skies change just above 0.5 and just above 0.75: 0.5 keeps the day, 0.51 and 0.75 give
	/// the medium sky, and 0.76 gives the night.
	/// </summary>
	[Theory]
	[InlineData(0.5f, "DaySky")]
	[InlineData(0.51f, "MediumSky")]
	[InlineData(0.75f, "MediumSky")]
	[InlineData(0.76f, "NightSky")]
	public void DayState_Thresholds(float fear, string sky) {
		Play("wait 0.1");
		player.fear = fear;
		Program.Wait(Program.FRAME);
		Assert.Equal(sky, RenderSettings.skybox.name);
	}

	[Fact]
	public void Animal_HitsAtMostOnceASecond() {
		var animal = Find("Animal");
		Reach(animal, 15);
		// Each click takes two frames, 0.1 s. The first hits at time t, the second comes at t +
		// 0.1 and the third at t + 0.8, both within the same second. The fourth, at t + 1.2, hits
		// again.
		Play("click", "click", "wait 0.6", "click");
		Assert.Equal(0.72f, player.Health, 2);
		Play("wait 0.3", "click");
		Assert.Equal(0.44f, player.Health, 2);
	}

	[Fact]
	public void UsedItem_IgnoresASecondClick() {
		Use("Food", hunger: 0.6f);
		// Hunger goes back to 0.6, so a second meal would show as a drop.
		player.hunger = 0.6f;
		Play("click");
		Assert.Equal(0.6f, player.Hunger, 2);
	}

	[Fact]
	public void Spawning_SkipsTheLastThreeVisitedPoints() {
		Play("wait 0.1");
		var points = Points();
		// Points 1 to 4 are visited in order, so the last three visited are 2, 3 and 4. Point 1
		// has dropped out of those and gets an item, as does point 5, which was never visited.
		foreach (var point in points.Skip(1).Take(4)) {
			point.Visit();
		}
		player.hunger = 0.6f;
		Play("wait 3");
		Assert.NotNull(At(points[1]));
		Assert.All(points.Skip(2).Take(3), point => Assert.Null(At(point)));
		Assert.NotNull(At(points[5]));
	}
}
