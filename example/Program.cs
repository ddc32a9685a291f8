using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using static System.FormattableString;

/// <summary>
/// The host's part: loads the scene, runs the frames at a fixed rate and turns the typed commands
/// into the player's hands, printing one status line after each.
/// </summary>
public static class Program {
	public const float FRAME = 0.05f;
	private const string HELP = "commands: wait S | walk X Z | look X Z | click | press J|K|Q | objects";
	private static readonly string[] tags = { "Terrain", "Sun", "StatueLight", "Player", "MainCamera", "SpawnPoint", "Interactible", "Animal", "Lollipop" };

	public static void Main() {
		Console.WriteLine(HELP);
		Start();
		Console.WriteLine(Status());
		for (string line; (line = Console.ReadLine()) != null; ) {
			Execute(line);
			Console.WriteLine(Status());
		}
	}

	/// <summary>Loads the scene and runs its first frame, where every behaviour starts.</summary>
	public static void Start() {
		Scene.Build();
		Engine.Frame(FRAME);
	}

	public static void Execute(string line) {
		var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		var numbers = words.Skip(1).Select(w => float.TryParse(w, NumberStyles.Float, CultureInfo.InvariantCulture, out var n) ? n : float.NaN).ToArray();
		bool point = numbers.Length == 2 && !numbers.Any(float.IsNaN);
		switch (words.FirstOrDefault()) {
		case "wait" when numbers.Length == 1 && numbers[0] >= 0:
			Wait(numbers[0]);
			return;
		case "walk" when point:
			Walk(numbers[0], numbers[1]);
			return;
		case "look" when point:
			Look(numbers[0], numbers[1]);
			return;
		case "click":
			Press(KeyCode.Mouse0);
			return;
		case "press" when words.Length == 2 && "JKQ".Contains(words[1].ToUpperInvariant()):
			Press(Enum.Parse<KeyCode>(words[1].ToUpperInvariant()));
			return;
		case "objects":
			foreach (var go in tags.SelectMany(GameObject.FindGameObjectsWithTag)) {
				float distance = (go.transform.position - Scene.player.transform.position).magnitude;
				Console.WriteLine(Invariant($"{go.tag} {go.name} at {go.transform.position}, {distance:F1} away"));
			}
			return;
		}
		Console.WriteLine(HELP);
	}

	public static void Wait(float seconds) {
		for (int frames = (int)Math.Round(seconds / FRAME); frames > 0; frames--) {
			Engine.Frame(FRAME);
		}
	}

	/// <summary>Ends on arrival, or when the player can no longer move.</summary>
	public static void Walk(float x, float z) {
		var walker = Scene.player.GetComponent<FirstPersonController>();
		walker.target = new Vector3(x, 0, z);
		Vector3 before;
		do {
			before = Scene.player.transform.position;
			Engine.Frame(FRAME);
		} while (walker.target != null && (Scene.player.transform.position - before).magnitude > 0);
		walker.target = null;
	}

	public static void Look(float x, float z) {
		var from = Scene.player.transform.position;
		Camera.main.transform.forward = new Vector3(x - from.x, 0, z - from.z).normalized;
	}

	/// <summary>
	/// Holds the key or mouse button down for one frame, after one with it up, so that two presses in
	/// a row are two.
	/// </summary>
	public static void Press(KeyCode key) {
		Engine.Frame(FRAME);
		Input.keys.Add(key);
		Engine.Frame(FRAME);
	}

	public static string Status() {
		var p = Scene.player;
		var flags = new[] { p.Hungry ? "Hungry" : "", p.Scared ? "Scared" : "", p.Tired ? "Tired" : "" }.Where(f => f != "");
		var texts = UnityEngine.Object.FindObjectsOfType(typeof(GUIText)).Cast<GUIText>().Select(t => t.gameObject.name + " \"" + t.text?.Replace("\n", " ") + "\"");
		var images = UnityEngine.Object.FindObjectsOfType(typeof(GUITexture)).Cast<GUITexture>().Select(t => t.gameObject.name);
		string sun = Scene.sun.active ? Invariant($"{Scene.sun.intensity:F2} {Scene.sun.color}") : "off";
		return Invariant($"t={Time.time:F2} pos={p.transform.position} sleep={p.Sleep:F3} hunger={p.Hunger:F3} fear={p.Fear:F3} health={p.Health:F2} ")
			+ Invariant($"flags={string.Join(",", flags)} state={p.MostImportantState} goals={p.Goals} sky={RenderSettings.skybox} ")
			+ Invariant($"fog={RenderSettings.fogMode} {RenderSettings.fogDensity:F2} sun={sun} statue light={Scene.statueLight.intensity:F0} ")
			+ "screen: " + string.Join(", ", images.Concat(texts));
	}
}
