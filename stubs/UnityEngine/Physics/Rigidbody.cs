// Stand-in for UnityEngine's Rigidbody and its enums (ForceMode, RigidbodyConstraints, RigidbodyInterpolation): velocity, mass, drag and forces, moved each fixed step.
using System;

namespace UnityEngine {
	public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }
	[Flags]
	public enum RigidbodyConstraints {
		None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
		FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
	}
	public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }

	public class Rigidbody : Component {
		float m = 1;
		[NonSerialized] Vector3 dv, dw; // velocity changes from forces, applied at the next fixed step as Unity does

		[field: NonSerialized] public Vector3 velocity { get; set; }
		[field: NonSerialized] public Vector3 angularVelocity { get; set; } // radians per second, world axes
		public float mass { get => m; set => m = Math.Max(value, 1e-7f); }
		public float drag { get; set; }
		public float angularDrag { get; set; } = 0.05f;
		public float maxAngularVelocity { get; set; } = 7;
		public bool useGravity { get; set; } = true;
		public bool isKinematic { get; set; }
		public Vector3 centerOfMass { get; set; } // local; the body turns about it
		public RigidbodyConstraints constraints { get; set; }
		public RigidbodyInterpolation interpolation { get; set; }
		public Vector3 position { get => transform.position; set => transform.position = value; }
		public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }

		// Torque acts on a unit inertia per mass: the angular velocity changes by torque / mass per second.
		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) { if (!isKinematic) dv += Change(force, mode); }
		public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) { if (!isKinematic) dw += Change(torque, mode); }
		public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force) => AddTorque(transform.TransformDirection(torque), mode);
		Vector3 Change(Vector3 f, ForceMode mode) => mode == ForceMode.Force ? f * (Time.fixedDeltaTime / m)
			: mode == ForceMode.Acceleration ? f * Time.fixedDeltaTime : mode == ForceMode.Impulse ? f / m : f;

		internal override void Attached() => Physics.bodies.Add(this);
		internal override void Detached() => Physics.bodies.Remove(this);

		// Forces, gravity, drag, the angular speed limit and the freeze constraints, then position and rotation (about the centre of mass).
		internal void Step(float dt) {
			Vector3 v = velocity + dv, w = angularVelocity + dw;
			dv = dw = Vector3.zero;
			if (isKinematic) return;
			if (useGravity) v += Physics.gravity * dt;
			v *= Mathf.Clamp01(1 - dt * drag);
			w *= Mathf.Clamp01(1 - dt * angularDrag);
			if (w.magnitude > maxAngularVelocity) w = w.normalized * maxAngularVelocity;
			int c = (int)constraints;
			velocity = v = Lock(v, c >> 1);
			angularVelocity = w = Lock(w, c >> 4);
			Transform t = transform;
			Vector3 p = t.position, np = p + v * dt;
			float angle = w.magnitude * dt * Mathf.Rad2Deg;
			if (angle > 0) {
				Quaternion q = Quaternion.AngleAxis(angle, w);
				Vector3 com = t.TransformPoint(centerOfMass);
				t.rotation = q * t.rotation;
				np += com + q * (p - com) - p;
			}
			t.position = p + Lock(np - p, c >> 1);
		}
		static Vector3 Lock(Vector3 v, int bits) => new Vector3((bits & 1) != 0 ? 0 : v.x, (bits & 2) != 0 ? 0 : v.y, (bits & 4) != 0 ? 0 : v.z);
	}
}
