// Stand-in for the Unity engine: box colliders and the character controller as boxes in world space
// (position plus center, size times scale, rotation left out), moves that stop at solid boxes, and the
// trigger messages between trigger boxes and character controllers.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	[Flags]
	public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

	public class Collider : Component {
		public bool enabled = true;
		public bool isTrigger;
		/// <summary>False where the collider has no shape.</summary>
		internal virtual bool Box(out Vector3 min, out Vector3 max) { min = max = Vector3.zero; return false; }
		internal bool Live { get { return enabled && !destroyed && gameObject.InScene; } }
		/// <summary>Given to Destroy, itself or an object above it: it is gone before the next physics step.</summary>
		bool Doomed {
			get {
				for (Transform t = transform; t != null; t = t.parent) { if (Scene.pendingDestroy.Contains(t.gameObject)) { return true; } }
				return Scene.pendingDestroy.Contains(this);
			}
		}
		internal static bool Box(Transform t, Vector3 center, Vector3 size, out Vector3 min, out Vector3 max) {
			Vector3 s = t.lossyScale;
			s = new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z));
			Vector3 c = t.position + Vector3.Scale(s, center);
			Vector3 half = Vector3.Scale(s, size) / 2;
			min = c - half;
			max = c + half;
			return true;
		}
		internal static bool Overlap(Vector3 amin, Vector3 amax, Vector3 bmin, Vector3 bmax) {
			const float e = 1e-4f;
			return amin.x < bmax.x - e && amax.x > bmin.x + e && amin.y < bmax.y - e && amax.y > bmin.y + e && amin.z < bmax.z - e && amax.z > bmin.z + e;
		}
		internal bool Overlaps(Collider other) {
			Vector3 amin, amax, bmin, bmax;
			return Box(out amin, out amax) && other.Box(out bmin, out bmax) && Overlap(amin, amax, bmin, bmax);
		}

		static HashSet<KeyValuePair<Collider, Collider>> touching = new HashSet<KeyValuePair<Collider, Collider>>();
		/// <summary>Enter on the first frame a trigger overlaps a character controller, Stay after, Exit when they part;
		/// a collider waiting for its destruction takes no part.</summary>
		internal static void SendTriggers() {
			List<Collider> triggers = new List<Collider>();
			List<CharacterController> controllers = new List<CharacterController>();
			foreach (GameObject go in Scene.Objects()) {
				foreach (Component c in go.components) {
					Collider col = c as Collider;
					if (col == null || !col.Live || col.Doomed) { continue; }
					if (col is CharacterController) { controllers.Add((CharacterController)col); } else if (col.isTrigger) { triggers.Add(col); }
				}
			}
			HashSet<KeyValuePair<Collider, Collider>> now = new HashSet<KeyValuePair<Collider, Collider>>();
			foreach (Collider trigger in triggers) {
				foreach (CharacterController cc in controllers) {
					if (trigger.gameObject != cc.gameObject && trigger.Overlaps(cc)) { now.Add(new KeyValuePair<Collider, Collider>(trigger, cc)); }
				}
			}
			foreach (KeyValuePair<Collider, Collider> pair in now) { Send(pair, touching.Contains(pair) ? "OnTriggerStay" : "OnTriggerEnter"); }
			foreach (KeyValuePair<Collider, Collider> pair in touching) {
				if (!now.Contains(pair) && pair.Key.Live && pair.Value.Live && !pair.Key.Doomed && !pair.Value.Doomed) { Send(pair, "OnTriggerExit"); }
			}
			touching = now;
		}
		static void Send(KeyValuePair<Collider, Collider> pair, string message) {
			pair.Key.gameObject.SendMessage(message, pair.Value, SendMessageOptions.DontRequireReceiver);
			if (pair.Value.Live && pair.Key.Live) { pair.Value.gameObject.SendMessage(message, pair.Key, SendMessageOptions.DontRequireReceiver); }
		}
	}

	public class BoxCollider : Collider {
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;
		internal override bool Box(out Vector3 min, out Vector3 max) { return Box(transform, center, size, out min, out max); }
	}

	/// <summary>Has no shape here.</summary>
	public class MeshCollider : Collider { }

	public class CharacterController : Collider {
		public float height = 2;
		public float radius = 0.5f;
		public Vector3 center = Vector3.zero;
		public bool isGrounded { get; private set; }
		internal override bool Box(out Vector3 min, out Vector3 max) {
			return Box(transform, center, new Vector3(radius * 2, Math.Max(height, radius * 2), radius * 2), out min, out max);
		}

		/// <summary>Moves along x, then y, then z, each stopping at the first solid box in the way.</summary>
		public CollisionFlags Move(Vector3 motion) {
			List<Collider> solids = new List<Collider>();
			foreach (GameObject go in Scene.Objects()) {
				Transform t = go.transform;
				while (t != null && t != transform) { t = t.parent; }
				if (t == transform) { continue; }
				foreach (Component c in go.components) {
					Collider col = c as Collider;
					if (col != null && col.Live && !col.isTrigger && !(col is CharacterController)) { solids.Add(col); }
				}
			}
			// Feet that stand inside the upper half of a solid box are lifted onto it.
			foreach (Collider solid in solids) {
				Vector3 min, max, smin, smax;
				if (Box(out min, out max) && solid.Box(out smin, out smax) && Overlap(min, max, smin, smax) && min.y >= (smin.y + smax.y) / 2) {
					transform.position = transform.position + new Vector3(0, smax.y - min.y, 0);
				}
			}
			CollisionFlags flags = CollisionFlags.None;
			float[] m = { motion.x, motion.y, motion.z };
			for (int axis = 0; axis < 3; axis++) {
				float delta = m[axis];
				if (delta == 0) { continue; }
				Vector3 min, max, step = Axis(axis, delta);
				Box(out min, out max);
				bool blocked = false;
				foreach (Collider solid in solids) {
					Vector3 smin, smax;
					if (!solid.Box(out smin, out smax) || Overlap(min, max, smin, smax) || !Overlap(min + step, max + step, smin, smax)) { continue; }
					blocked = true;
					delta = delta > 0 ? Math.Min(delta, Get(smin, axis) - Get(max, axis)) : Math.Max(delta, Get(smax, axis) - Get(min, axis));
					step = Axis(axis, delta);
				}
				transform.position = transform.position + step;
				if (blocked) { flags |= axis == 1 ? (m[1] < 0 ? CollisionFlags.Below : CollisionFlags.Above) : CollisionFlags.Sides; }
			}
			isGrounded = (flags & CollisionFlags.Below) != 0;
			return flags;
		}
		static Vector3 Axis(int axis, float d) { return axis == 0 ? new Vector3(d, 0, 0) : axis == 1 ? new Vector3(0, d, 0) : new Vector3(0, 0, d); }
		static float Get(Vector3 v, int axis) { return axis == 0 ? v.x : axis == 1 ? v.y : v.z; }
	}
}
