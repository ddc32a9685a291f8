// Stand-in for the Unity engine: physics queries over sphere colliders, the character controller and
// a flat terrain.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	/// <summary>Every collider here is a sphere around its object's position.</summary>
	public class Collider : Component {
		public float radius = 0.5f;
	}

	public class CharacterController : Collider {
		/// <summary>Moves the object, never below the terrain.</summary>
		public void Move(Vector3 motion) {
			var position = transform.position + motion;
			position.y = Math.Max(position.y, Terrain.activeTerrain.SampleHeight(position));
			transform.position = position;
		}
	}

	public class Terrain : Component {
		public static Terrain activeTerrain { get { return (Terrain)Object.FindObjectsOfType(typeof(Terrain)).FirstOrDefault(); } }

		/// <summary>The terrain is flat, at its object's height.</summary>
		public float SampleHeight(Vector3 worldPosition) { return transform.position.y; }
	}

	public struct RaycastHit {
		public Collider collider;
	}

	public static class Physics {
		private static IEnumerable<Collider> Colliders() {
			return Object.FindObjectsOfType(typeof(Collider)).Cast<Collider>();
		}

		/// <summary>
		/// The nearest collider that the ray meets within the distance, leaving out any that holds
		/// the ray's origin.
		/// </summary>
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance) {
			hitInfo = new RaycastHit();
			direction = direction.normalized;
			foreach (var collider in Colliders()) {
				var toCentre = collider.transform.position - origin;
				float along = Vector3.Dot(toCentre, direction);
				float missSquared = Vector3.Dot(toCentre, toCentre) - along * along;
				float radiusSquared = collider.radius * collider.radius;
				if (toCentre.magnitude <= collider.radius || along < 0 || missSquared > radiusSquared) {
					continue;
				}
				float entry = along - (float)Math.Sqrt(radiusSquared - missSquared);
				if (entry <= distance) {
					distance = entry;
					hitInfo.collider = collider;
				}
			}
			return hitInfo.collider != null;
		}

		/// <summary>Every collider that touches the sphere.</summary>
		public static Collider[] OverlapSphere(Vector3 position, float radius) {
			return Colliders().Where(c => (c.transform.position - position).magnitude <= radius + c.radius).ToArray();
		}
	}
}
