// Stand-in for UnityEngine.AI: the navmesh is the top of the static solid colliders (no Rigidbody), and every point where there is no ground; an agent moves straight toward the navmesh point nearest its destination at its speed.
using System;
using System.Collections.Generic;

namespace UnityEngine.AI {
	public class NavMeshAgent : Behaviour {
		static readonly List<NavMeshAgent> agents = new List<NavMeshAgent>();
		[NonSerialized] Vector3 target;
		[NonSerialized] bool hasPath;

		public float speed { get; set; } = 3.5f;
		public float stoppingDistance { get; set; }
		// Without a destination, the agent's own position.
		public Vector3 destination { get => hasPath ? target : transform.position; set => SetDestination(value); }

		public bool SetDestination(Vector3 target) { NavMesh.SamplePosition(target, out var hit, Mathf.Infinity, NavMesh.AllAreas); this.target = hit.position; hasPath = true; return true; }
		// Moves the agent there and drops its destination.
		public bool Warp(Vector3 newPosition) { transform.position = newPosition; hasPath = false; return true; }

		internal override void Attached() => agents.Add(this);
		internal override void Detached() => agents.Remove(this);
		internal static void Reset() => agents.Clear();

		// Once a frame: enabled agents on active objects step toward the destination, stop at stoppingDistance, and face where they go (about the up axis).
		internal static void MoveAll(float dt) {
			foreach (var a in agents.ToArray()) {
				if (!a.hasPath || !a.on || !Engine.Live(a.go)) continue;
				Transform t = a.transform;
				Vector3 d = a.target - t.position;
				float left = d.magnitude - a.stoppingDistance;
				if (left <= 0) continue;
				t.position += d.normalized * Math.Min(a.speed * dt, left);
				if (d.x * d.x + d.z * d.z > 1e-8f) t.rotation = Quaternion.LookRotation(new Vector3(d.x, 0, d.z));
			}
		}
	}

	public struct NavMeshHit {
		public Vector3 position { get; set; }
	}

	public static class NavMesh {
		public const int AllAreas = -1;
		// The nearest navmesh point: at the point's x and z, the static top nearest in height within maxDistance, else the point itself.
		public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask) {
			Vector3 p = sourcePosition;
			float best = maxDistance;
			hit = new NavMeshHit { position = p };
			foreach (var c in Physics.colliders) {
				if (!c.enabled || c.isTrigger || c is WheelCollider || !Engine.Live(c.go) || c.attachedRigidbody != null) continue;
				Bounds b = c.bounds;
				if (p.x >= b.min.x && p.x <= b.max.x && p.z >= b.min.z && p.z <= b.max.z && Math.Abs(b.max.y - p.y) <= best) {
					best = Math.Abs(b.max.y - p.y);
					hit = new NavMeshHit { position = new Vector3(p.x, b.max.y, p.z) };
				}
			}
			return true;
		}
	}
}
