// Stand-in for Unity's serializer as Instantiate, AddComponent and JsonUtility see it: which fields are kept, empty defaults, deep copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	internal static class Serial {
		static readonly Assembly stubs = typeof(Serial).Assembly;
		static readonly Dictionary<(Type, bool), FieldInfo[]> cache = new Dictionary<(Type, bool), FieldInfo[]>();

		internal static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

		// Unity's rules for a field's declared type.
		internal static bool Serializable(Type t) {
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			Type e = t.IsArray && t.GetArrayRank() == 1 ? t.GetElementType() : IsList(t) ? t.GetGenericArguments()[0] : null;
			if (e != null) return !e.IsArray && !IsList(e) && Serializable(e);
			if (t.IsArray || t.IsAbstract || t.IsInterface || typeof(Delegate).IsAssignableFrom(t) || (t.Namespace ?? "").StartsWith("System")) return false;
			// Any struct from this stub assembly counts as serializable here without
			// [Serializable], while Unity grants that only to the structs it knows, such as
			// Vector3 and Color.
			return t.IsDefined(typeof(SerializableAttribute), false) || t.IsValueType && t.Assembly == stubs;
		}

		// The serialized fields (public or [SerializeField], not [NonSerialized] or readonly), base class first.
		// With copy set, a stand-in type keeps all its fields that are not [NonSerialized]: it stands in for Unity's native state.
		internal static FieldInfo[] Fields(Type type, bool copy) {
			if (cache.TryGetValue((type, copy), out var fs)) return fs;
			var list = new List<FieldInfo>();
			for (var t = type; t != null && !Engine.Core(t) && t != typeof(Transform) && t != typeof(ValueType); t = t.BaseType) {
				bool all = copy && t.Assembly == stubs;
				list.InsertRange(0, t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(f => !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute))
						&& (all || (f.IsPublic || f.IsDefined(typeof(SerializeField))) && Serializable(f.FieldType))));
			}
			return cache[(type, copy)] = list.ToArray();
		}

		// Null strings, arrays, lists and serializable classes become empty, as Unity's serializer leaves them.
		internal static void FillNulls(object o, int depth = 0) {
			if (depth > 7) return;
			foreach (var f in Fields(o.GetType(), false)) {
				Type t = f.FieldType;
				if (t.IsValueType || typeof(Object).IsAssignableFrom(t)) continue;
				object v = f.GetValue(o);
				if (v == null) {
					v = t == typeof(string) ? "" : t.IsArray ? Array.CreateInstance(t.GetElementType(), 0) : Engine.New(t);
					f.SetValue(o, v);
				}
				if (!(v is string) && !(v is IList)) FillNulls(v, depth + 1);
			}
		}

		internal static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth) {
			foreach (var f in Fields(from.GetType(), true)) {
				var v = Copy(f.GetValue(from), map, depth, out bool ok);
				if (ok) f.SetValue(to, v);
			}
		}

		// Objects inside the cloned tree map to their clones; lists, arrays and serializable classes are copied deep.
		static object Copy(object v, Dictionary<Object, Object> map, int depth, out bool ok) {
			ok = true;
			if (v == null || v is string) return v;
			if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
			Type t = v.GetType();
			if (t.IsValueType) return v;
			if (depth <= 7) {
				if (v is Array a) {
					var r = Array.CreateInstance(t.GetElementType(), a.Length);
					for (int i = 0; i < a.Length; i++) r.SetValue(Copy(a.GetValue(i), map, depth + 1, out _), i);
					return r;
				}
				if (IsList(t)) {
					var r = (IList)Activator.CreateInstance(t);
					foreach (var x in (IList)v) r.Add(Copy(x, map, depth + 1, out _));
					return r;
				}
				if (Serializable(t)) {
					var r = Engine.New(t);
					CopyFields(v, r, map, depth + 1);
					return r;
				}
			}
			ok = false;
			return null;
		}
	}

	internal static partial class Engine {
		internal static Object Clone(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion rotation) {
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			var src = original as GameObject ?? (original as Component)?.go;
			if (src == null) return CloneAsset(original);
			var map = new Dictionary<Object, Object>();
			var sources = new List<Component>();
			BeginDefer();
			try {
				var root = CopyTree(src, map, sources);
				root.name = src.name + "(Clone)";
				Transform st = src.tf, rt = root.tf;
				if (parent != null) {
					rt.SetParent(parent, false);
					if (worldStays) { rt.position = st.position; rt.rotation = st.rotation; }
				} else {
					rt.lp = st.position;
					rt.lr = st.rotation;
				}
				if (position.HasValue) { rt.position = position.Value; rt.rotation = rotation; }
				foreach (var c in sources) {
					var n = map[c];
					Serial.CopyFields(c, n, map, 0);
					Serial.FillNulls(n);
				}
				foreach (var c in sources) if (!(c is Transform)) Enlist((Component)map[c]);
			} finally { EndDefer(); }
			return map[original];
		}

		// New objects and components (their field initializers run); fields are copied once the whole tree exists.
		static GameObject CopyTree(GameObject s, Dictionary<Object, Object> map, List<Component> sources) {
			var g = new GameObject(s.name) { tag = s.tag, layer = s.layer, isStatic = s.isStatic, active = s.active };
			if (s.tf.GetType() != typeof(Transform)) g.ReplaceTransform(s.tf.GetType());
			g.tf.lp = s.tf.lp; g.tf.lr = s.tf.lr; g.tf.ls = s.tf.ls;
			map[s] = g;
			foreach (var c in s.components) {
				var n = c is Transform ? g.tf : (Component)New(c.GetType());
				if (n != g.tf) { n.go = g; g.components.Add(n); }
				if (c is Behaviour b) ((Behaviour)n).on = b.on;
				map[c] = n;
				sources.Add(c);
			}
			foreach (var ch in s.tf.children) {
				var cg = CopyTree(ch.go, map, sources);
				cg.tf.parentTf = g.tf;
				g.tf.children.Add(cg.tf);
			}
			return g;
		}

		static Object CloneAsset(Object o) {
			if (!(o is ScriptableObject)) return o.CloneRaw();
			var r = (Object)New(o.GetType());
			Serial.CopyFields(o, r, new Dictionary<Object, Object>(), 0);
			Serial.FillNulls(r);
			r.name = o.name + "(Clone)";
			Message(r, "Awake");
			Message(r, "OnEnable");
			return r;
		}
	}
}
