// Stand-in for UnityEngine's Renderer, MeshRenderer, Material and Shader: renderers hold their materials (an own copy on first .material access, as Unity makes), materials hold their values; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public class Renderer : Component {
		Material[] mats = new Material[0];
		[NonSerialized] readonly HashSet<Material> own = new HashSet<Material>(); // copies this renderer made

		public bool enabled { get; set; } = true;
		public Material sharedMaterial {
			get => mats.Length > 0 ? mats[0] : null;
			set { if (mats.Length > 0) mats[0] = value; else mats = new[] { value }; }
		}
		public Material[] sharedMaterials { get => (Material[])mats.Clone(); set => mats = (Material[])value.Clone(); }
		public Material material { get => Own(0); set => sharedMaterial = value; }
		public Material[] materials { get { for (int i = 0; i < mats.Length; i++) Own(i); return sharedMaterials; } }

		Material Own(int i) {
			if (i >= mats.Length || mats[i] == null) return null;
			if (!own.Contains(mats[i])) { mats[i] = new Material(mats[i]) { name = mats[i].name + " (Instance)" }; own.Add(mats[i]); }
			return mats[i];
		}
	}

	public class MeshRenderer : Renderer { }

	public class Material : Object {
		readonly Dictionary<int, float> floats = new Dictionary<int, float>();

		public Shader shader { get; set; }
		public Color color { get; set; } = Color.white;
		public Texture mainTexture { get; set; }

		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source) { shader = source.shader; name = source.name; CopyPropertiesFromMaterial(source); }

		public void CopyPropertiesFromMaterial(Material mat) {
			color = mat.color;
			mainTexture = mat.mainTexture;
			floats.Clear();
			foreach (var p in mat.floats) floats[p.Key] = p.Value;
		}
		public void SetFloat(int nameID, float value) => floats[nameID] = value;
		public float GetFloat(int nameID) => floats.TryGetValue(nameID, out float v) ? v : 0;
	}

	// Any name is found; one Shader per name. Property ids last for the whole run, as Unity's do (scripts keep them in statics).
	public sealed class Shader : Object {
		Shader() { }
		static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
		static readonly Dictionary<string, int> ids = new Dictionary<string, int>();

		public static Shader Find(string name) {
			if (!shaders.TryGetValue(name, out var s)) shaders[name] = s = new Shader { name = name };
			return s;
		}
		public static int PropertyToID(string name) {
			if (!ids.TryGetValue(name, out int id)) ids[name] = id = ids.Count + 1;
			return id;
		}
	}
}
