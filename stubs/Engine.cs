// Stand-in for the Unity engine: the frame loop that the host calls, time, input, the log, the
// screen and the render settings, all plain state.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	/// <summary>
	/// The host's side of the engine: Frame runs one frame, Clear empties the scene for a new one.
	/// </summary>
	public static class Engine {
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<GameObject> doomed = new List<GameObject>();
		private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		internal static IEnumerable<GameObject> Active() {
			return objects.Where(go => go.activeInHierarchy);
		}

		/// <summary>The method of that name, whatever its access, declared on the type or a base of it.</summary>
		internal static MethodInfo Method(Type type, string name) {
			if (!methods.TryGetValue((type, name), out var method)) {
				const BindingFlags any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
				for (var t = type; method == null && t != null; t = t.BaseType) {
					method = t.GetMethod(name, any);
				}
				methods[(type, name)] = method;
			}
			return method;
		}

		/// <summary>
		/// Advances the time, gives each enabled behaviour on an active object Start once, before its
		/// first Update, then Update; objects destroyed in the frame go at its end, with the keys.
		/// </summary>
		public static void Frame(float deltaTime) {
			Time.deltaTime = deltaTime;
			Time.time += deltaTime;
			var behaviours = FindLive().ToArray();
			foreach (var behaviour in behaviours.Where(b => !b.started)) {
				behaviour.started = true;
				Call(behaviour, "Start");
			}
			foreach (var behaviour in behaviours) {
				if (behaviour.enabled && behaviour.gameObject.activeInHierarchy) {
					Call(behaviour, "Update");
				}
			}
			foreach (var go in doomed) {
				objects.Remove(go);
				go.destroyed = true;
				go.components.ForEach(c => c.destroyed = true);
			}
			doomed.Clear();
			Input.previous.Clear();
			Input.previous.UnionWith(Input.keys);
			Input.keys.Clear();
		}

		private static IEnumerable<MonoBehaviour> FindLive() {
			return Object.FindObjectsOfType(typeof(MonoBehaviour)).Cast<MonoBehaviour>().Where(b => b.enabled);
		}

		private static void Call(MonoBehaviour behaviour, string name) {
			Method(behaviour.GetType(), name)?.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, null, null);
		}

		/// <summary>Empties the scene and sets the clock, the keys, the cursor and the sky back.</summary>
		public static void Clear() {
			objects.Clear();
			doomed.Clear();
			Input.keys.Clear();
			Input.previous.Clear();
			Time.time = 0;
			Screen.showCursor = true;
			RenderSettings.skybox = null;
			RenderSettings.fog = false;
			RenderSettings.fogDensity = 0;
		}
	}

	public static class Time {
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
	}

	public enum KeyCode { J, K, Q, Mouse0 }

	public static class Input {
		/// <summary>The keys and mouse buttons that the host holds in this frame.</summary>
		public static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
		internal static readonly HashSet<KeyCode> previous = new HashSet<KeyCode>();

		public static bool GetKey(KeyCode key) { return keys.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return keys.Contains(key) && !previous.Contains(key); }
	}

	public static class Debug {
		public static void Log(object message) { Console.WriteLine(message); }
	}

	public static class Screen {
		public static bool showCursor = true;
		public static int width = 1024;
		public static int height = 768;
	}

	public enum FogMode { Linear, Exponential }

	public static class RenderSettings {
		public static Material skybox;
		public static bool fog;
		public static FogMode fogMode;
		public static float fogDensity;
		public static Color ambientLight;
	}
}
