// Stand-in for UnityEngine's Collider, BoxCollider, SphereCollider, CapsuleCollider and WheelCollider: world-space axis-aligned boxes and spheres taken from the transform.
using System;

namespace UnityEngine {
	public abstract class Collider : Component {
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
		public Bounds bounds { get { var s = World(); return new Bounds(s.c, s.e * 2); } }
		// The Rigidbody on this object or the nearest parent.
		public Rigidbody attachedRigidbody {
			get {
				for (var t = transform; t != null; t = t.parentTf)
					foreach (var c in t.go.components) if (c is Rigidbody r && !r.destroyed) return r;
				return null;
			}
		}
		internal abstract Physics.Shape World();
		internal override void Attached() => Physics.colliders.Add(this);
		internal override void Detached() => Physics.colliders.Remove(this);
	}

	public class BoxCollider : Collider {
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
		internal override Physics.Shape World() => Physics.Box(transform, center, size * 0.5f);
	}

	public class SphereCollider : Collider {
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		internal override Physics.Shape World() => Physics.Ball(transform, center, radius);
	}

	// Its box: radius across, height along the direction axis (0 = X, 1 = Y, 2 = Z).
	public class CapsuleCollider : Collider {
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2;
		public int direction { get; set; } = 1;
		internal override Physics.Shape World() {
			float r = Math.Abs(radius), h = Math.Max(Math.Abs(height) * 0.5f, r);
			return Physics.Box(transform, center, new Vector3(direction == 0 ? h : r, direction == 1 ? h : r, direction == 2 ? h : r));
		}
	}

	// Grounded when a ray from its centre down the object's -up over radius + suspensionDistance meets a solid collider
	// that is not on its own Rigidbody. Torques and steering are held for the game to read; casts and contacts ignore wheels.
	public class WheelCollider : Collider {
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		public float suspensionDistance { get; set; } = 0.3f;
		[field: NonSerialized] public float motorTorque { get; set; }
		[field: NonSerialized] public float steerAngle { get; set; }
		internal override Physics.Shape World() => Physics.Ball(transform, center, radius);

		public bool isGrounded {
			get {
				Transform t = transform;
				return Physics.Cast(t.TransformPoint(center), -t.up, 0, (radius + suspensionDistance) * Math.Abs(t.lossyScale.y),
					Physics.AllLayers, false, attachedRigidbody, true, out _);
			}
		}
		// Rolling speed from the body's velocity along the steered wheel's forward; 0 off the ground.
		public float rpm {
			get {
				var b = attachedRigidbody;
				if (b == null || !isGrounded) return 0;
				Vector3 f = transform.rotation * Quaternion.Euler(0, steerAngle, 0) * Vector3.forward;
				return Vector3.Dot(b.velocity, f) * 60 / (2 * Mathf.PI * Math.Max(radius * Math.Abs(transform.lossyScale.y), 1e-5f));
			}
		}
	}
}
