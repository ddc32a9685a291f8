// Stand-in for the Unity engine: camera, lights, animation, sound, materials and GUI elements. They
// keep plain state; nothing is drawn or heard, so each sound or animation played prints one line.
using System;

namespace UnityEngine {
	public class Camera : Component {
		/// <summary>The camera of the active object tagged MainCamera.</summary>
		public static Camera main { get { return GameObject.FindGameObjectWithTag("MainCamera")?.GetComponent<Camera>(); } }
	}

	public class Light : Behaviour {
		public float intensity;
		public Color color = new Color(1, 1, 1);
	}

	public class Animation : Component {
		public void Play(string animation) {
			Console.WriteLine("animation " + gameObject.name + ": " + animation);
		}
	}

	public class AudioClip : Object {
		public AudioClip(string name) { this.name = name; }
	}

	public class AudioSource : Component {
		public AudioClip clip;
		public bool isPlaying;

		public void Play() {
			isPlaying = true;
			PlayOneShot(clip);
		}

		public void PlayOneShot(AudioClip clip) {
			Console.WriteLine("sound " + gameObject.name + ": " + clip);
		}

		public void Stop() { isPlaying = false; }
	}

	public class Material : Object {
		public Material(string name) { this.name = name; }
	}

	public class Renderer : Component {
		public Material material;
	}

	public class GUIText : Component {
		public string text;
	}

	public class GUITexture : Component {
		public Rect pixelInset;
	}
}
