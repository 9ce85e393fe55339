// Stand-in for UnityEngine's RaycastHit, Collision, ContactPoint and QueryTriggerInteraction: what casts and collision messages report.
namespace UnityEngine {
	public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

	public struct RaycastHit {
		internal Collider col;
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider => col;
		public Rigidbody rigidbody => col != null ? col.attachedRigidbody : null;
		// The body's transform if the collider has one, else the collider's.
		public Transform transform { get { var r = rigidbody; return r != null ? r.transform : col != null ? col.transform : null; } }
	}

	// The other side of a contact; gameObject and transform are its body's if it has one.
	public class Collision {
		internal Collider col;
		internal Rigidbody body;
		public Collider collider => col;
		public Rigidbody rigidbody => body;
		public GameObject gameObject => body != null ? body.gameObject : col.gameObject;
		public Transform transform => gameObject.transform;
		// The other body's velocity minus this one's.
		public Vector3 relativeVelocity { get; internal set; }
		public ContactPoint[] contacts { get; internal set; }
	}

	// The normal points from the other collider toward this one.
	public struct ContactPoint {
		public Vector3 point { get; internal set; }
		public Vector3 normal { get; internal set; }
	}
}
