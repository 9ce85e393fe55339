// Stand-in for UnityEngine's LayerMask: layer names (Unity's built-in ones; others get free layers from 8 when first asked for) and masks.
using System;

namespace UnityEngine {
	public struct LayerMask {
		static readonly string[] builtIn = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };
		static string[] names = New();
		static string[] New() { var n = new string[32]; builtIn.CopyTo(n, 0); return n; }
		internal static void Reset() => names = New();

		int mask;
		public int value { get => mask; set => mask = value; }
		public static implicit operator int(LayerMask m) => m.mask;
		public static implicit operator LayerMask(int v) => new LayerMask { mask = v };

		// The project's own layers are not known here, so a new name takes the next free user layer (-1 when all are taken).
		public static int NameToLayer(string layerName) {
			if (string.IsNullOrEmpty(layerName)) return -1;
			int i = Array.IndexOf(names, layerName);
			if (i >= 0) return i;
			for (i = 8; i < 32; i++) if (names[i] == null) { names[i] = layerName; return i; }
			return -1;
		}
	}
}
