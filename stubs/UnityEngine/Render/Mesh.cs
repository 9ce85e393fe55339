// Stand-in for UnityEngine's Mesh, MeshFilter and Rendering.IndexFormat: vertex data with real RecalculateNormals/RecalculateBounds, and the meshes and renderer that CreatePrimitive gives.
using System.Collections.Generic;

namespace UnityEngine {
	public sealed class Mesh : Object {
		Vector3[] verts = new Vector3[0], norms = new Vector3[0];
		Vector2[] uvs = new Vector2[0];
		Vector4[] tans = new Vector4[0];
		int[] tris = new int[0];

		public Rendering.IndexFormat indexFormat { get; set; }

		// Arrays are copied in and out, as Unity does; with 16-bit indices more than 65535 vertices are refused, as Unity does.
		public Vector3[] vertices {
			get => (Vector3[])verts.Clone();
			set {
				if (value.Length > 65535 && indexFormat == Rendering.IndexFormat.UInt16) Debug.LogError("Mesh.vertices is too large for 16-bit indices.");
				else verts = (Vector3[])value.Clone();
			}
		}
		public Vector3[] normals { get => (Vector3[])norms.Clone(); set => norms = (Vector3[])value.Clone(); }
		public Vector2[] uv { get => (Vector2[])uvs.Clone(); set => uvs = (Vector2[])value.Clone(); }
		public Vector4[] tangents { get => (Vector4[])tans.Clone(); set => tans = (Vector4[])value.Clone(); }
		public int[] triangles { get => (int[])tris.Clone(); set => tris = (int[])value.Clone(); }
		public Bounds bounds { get; set; }

		// Each vertex gets the normalized sum of the normals of the triangles that use it (clockwise is the front, as in Unity).
		public void RecalculateNormals() {
			var n = new Vector3[verts.Length];
			for (int i = 0; i + 2 < tris.Length; i += 3) {
				Vector3 a = verts[tris[i]], f = Vector3.Cross(verts[tris[i + 1]] - a, verts[tris[i + 2]] - a).normalized;
				for (int k = 0; k < 3; k++) n[tris[i + k]] += f;
			}
			for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
			norms = n;
		}
		public void RecalculateBounds() {
			if (verts.Length == 0) { bounds = default; return; }
			Vector3 lo = verts[0], hi = verts[0];
			foreach (var v in verts) { lo = Vector3.Min(lo, v); hi = Vector3.Max(hi, v); }
			bounds = new Bounds((lo + hi) * 0.5f, hi - lo);
		}

		// ---- primitives: one shared mesh per shape; sphere, capsule and cylinder are boxes of their size

		static readonly Dictionary<PrimitiveType, Mesh> shapes = new Dictionary<PrimitiveType, Mesh>();
		static Material defaultMaterial;

		internal static void AddPrimitive(GameObject g, PrimitiveType type) {
			g.AddComponent<MeshFilter>().sharedMesh = Shape(type);
			g.AddComponent<MeshRenderer>().sharedMaterial = defaultMaterial ??= new Material(Shader.Find("Standard")) { name = "Default-Material" };
		}
		internal static void Reset() { shapes.Clear(); defaultMaterial = null; }

		static Mesh Shape(PrimitiveType type) {
			if (shapes.TryGetValue(type, out var m)) return m;
			var v = new List<Vector3>(); var n = new List<Vector3>(); var uv = new List<Vector2>(); var t = new List<int>();
			// A face seen from its normal's side: corners bottom-left, top-left, top-right, bottom-right, two clockwise triangles.
			void Face(Vector3 centre, Vector3 normal, Vector3 up, Vector3 half) {
				Vector3 r = Vector3.Scale(Vector3.Cross(normal, up), half), u = Vector3.Scale(up, half);
				int b = v.Count;
				v.AddRange(new[] { centre - r - u, centre - r + u, centre + r + u, centre + r - u });
				uv.AddRange(new[] { new Vector2(0, 0), new Vector2(0, 1), new Vector2(1, 1), new Vector2(1, 0) });
				for (int i = 0; i < 4; i++) n.Add(normal);
				t.AddRange(new[] { b, b + 1, b + 2, b, b + 2, b + 3 });
			}
			if (type == PrimitiveType.Quad) Face(Vector3.zero, Vector3.back, Vector3.up, new Vector3(0.5f, 0.5f, 0.5f));
			else if (type == PrimitiveType.Plane) Face(Vector3.zero, Vector3.up, Vector3.forward, new Vector3(5, 5, 5));
			else {
				var half = new Vector3(0.5f, type == PrimitiveType.Cube || type == PrimitiveType.Sphere ? 0.5f : 1f, 0.5f);
				foreach (var d in new[] { Vector3.right, Vector3.left, Vector3.up, Vector3.down, Vector3.forward, Vector3.back })
					Face(Vector3.Scale(d, half), d, d.y != 0 ? Vector3.forward : Vector3.up, half);
			}
			m = new Mesh { name = type.ToString(), verts = v.ToArray(), norms = n.ToArray(), uvs = uv.ToArray(), tris = t.ToArray() };
			m.RecalculateBounds();
			return shapes[type] = m;
		}
	}

	public class MeshFilter : Component {
		public Mesh sharedMesh { get; set; }
	}
}

namespace UnityEngine.Rendering {
	public enum IndexFormat { UInt16, UInt32 }
}
