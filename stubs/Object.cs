// Stand-in for the Unity engine: objects, components and the scene that holds them. It has only the
// members that the game's scripts call, and what a host program needs to build a scene in code.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public class Object {
		public string name;
		internal bool destroyed;

		// A destroyed object compares equal to null and tests false, as in Unity.
		public static bool operator ==(Object a, Object b) {
			bool aGone = a is null || a.destroyed, bGone = b is null || b.destroyed;
			return aGone || bGone ? aGone && bGone : ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return o != null; }
		public override bool Equals(object o) { return ReferenceEquals(this, o); }
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return name; }

		/// <summary>Clones a game object with copies of its components, named "...(Clone)".</summary>
		public static Object Instantiate(Object original) {
			// Only a GameObject can be cloned here, and its children are not copied; Unity also
			// clones a component's object and the whole hierarchy.
			var source = (GameObject)original;
			var copy = new GameObject(source.name + "(Clone)") { tag = source.tag };
			copy.SetActive(source.activeSelf);
			copy.transform.position = source.transform.position;
			foreach (var component in source.components) {
				copy.Attach(component.Copy());
			}
			return copy;
		}

		/// <summary>Takes effect at the end of the frame.</summary>
		public static void Destroy(Object obj) {
			// A component passed here throws, unlike Unity, which removes just that component.
			Engine.doomed.Add((GameObject)obj);
		}

		/// <summary>Every component of that type on an active object, in an array of that very type.</summary>
		public static Object[] FindObjectsOfType(Type type) {
			var found = Engine.Active().SelectMany(go => go.components).Where(type.IsInstanceOfType).ToArray();
			var array = (Object[])Array.CreateInstance(type, found.Length);
			found.CopyTo(array, 0);
			return array;
		}
	}

	public class GameObject : Object {
		public string tag = "Untagged";
		public readonly Transform transform = new Transform();
		internal readonly List<Component> components = new List<Component>();

		public GameObject(string name) {
			this.name = name;
			transform.gameObject = this;
			Engine.objects.Add(this);
		}

		public bool activeSelf { get; private set; } = true;
		public bool activeInHierarchy { get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
		public void SetActive(bool value) { activeSelf = value; }

		public T AddComponent<T>() where T : Component, new() {
			var component = new T();
			Attach(component);
			return component;
		}

		internal void Attach(Component component) {
			component.gameObject = this;
			components.Add(component);
		}

		public Component GetComponent(Type type) { return components.FirstOrDefault(type.IsInstanceOfType); }
		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }
		public Component GetComponent(string type) { return components.FirstOrDefault(c => c.GetType().Name == type); }

		/// <summary>Calls the method on every component of the object that has it.</summary>
		public void SendMessage(string methodName, object value) {
			// A message that no component takes is ignored here; Unity by default logs an error
			// when there is no receiver.
			foreach (var component in components.ToArray()) {
				var method = Engine.Method(component.GetType(), methodName);
				method?.Invoke(component, method.GetParameters().Length == 0 ? null : new[] { value });
			}
		}

		public static GameObject FindGameObjectWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }
		/// <summary>
		/// An undefined tag gives an empty result here, unlike Unity, which throws.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag) { return Engine.Active().Where(go => go.tag == tag).ToArray(); }

		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Light light { get { return GetComponent<Light>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public GUIText guiText { get { return GetComponent<GUIText>(); } }
		public GUITexture guiTexture { get { return GetComponent<GUITexture>(); } }
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
		public Component GetComponent(string type) { return gameObject.GetComponent(type); }
		public bool active { get { return gameObject.activeSelf; } set { gameObject.SetActive(value); } }
		public AudioSource audio { get { return gameObject.audio; } }
		public Animation animation { get { return gameObject.animation; } }

		internal Component Copy() {
			var copy = (Component)MemberwiseClone();
			if (copy is MonoBehaviour behaviour) {
				behaviour.started = false;
			}
			return copy;
		}
	}

	public class Transform : Component {
		public Vector3 localPosition;
		public Vector3 forward = new Vector3(0, 0, 1);
		private Transform _parent;
		private readonly List<Transform> children = new List<Transform>();

		public Transform parent {
			get { return _parent; }
			set {
				_parent?.children.Remove(this);
				// The local position is kept, so the world position shifts, unlike Unity, whose
				// parent setter keeps the world position.
				_parent = value;
				value?.children.Add(this);
			}
		}

		public Vector3 position {
			get { return parent == null ? localPosition : parent.position + localPosition; }
			set { localPosition = parent == null ? value : value - parent.position; }
		}

		public Transform GetChild(int index) { return children[index]; }
		public void LookAt(Vector3 worldPosition) { forward = (worldPosition - position).normalized; }
	}

	public class Behaviour : Component {
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour {
		internal bool started;
	}
}
