// Stand-in for UnityEngine's Transform: hierarchy and local/world position, rotation and scale with real math.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public partial class Transform : Component, IEnumerable {
		internal Transform parentTf;
		internal readonly List<Transform> children = new List<Transform>();
		internal Vector3 lp, ls = Vector3.one;
		internal Quaternion lr = Quaternion.identity;

		public Vector3 localPosition { get => lp; set => lp = value; }
		public Quaternion localRotation { get => lr; set => lr = Quaternion.Normalize(value); }
		public Vector3 localScale { get => ls; set => ls = value; }
		public Vector3 localEulerAngles { get => lr.eulerAngles; set => lr = Quaternion.Euler(value); }

		public Vector3 position {
			get => parentTf == null ? lp : parentTf.TransformPoint(lp);
			set => lp = parentTf == null ? value : parentTf.InverseTransformPoint(value);
		}
		public Quaternion rotation {
			get => parentTf == null ? lr : parentTf.rotation * lr;
			set => localRotation = parentTf == null ? value : Quaternion.Inverse(parentTf.rotation) * value;
		}
		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		// Ignores skew from rotated, non-uniformly scaled parents, as Unity's does.
		public Vector3 lossyScale => parentTf == null ? ls : Vector3.Scale(parentTf.lossyScale, ls);
		public Vector3 forward => rotation * Vector3.forward;
		public Vector3 up => rotation * Vector3.up;
		public Vector3 right => rotation * Vector3.right;

		public Vector3 TransformPoint(Vector3 p) {
			Vector3 r = lp + lr * Vector3.Scale(ls, p);
			return parentTf == null ? r : parentTf.TransformPoint(r);
		}
		public Vector3 InverseTransformPoint(Vector3 p) {
			if (parentTf != null) p = parentTf.InverseTransformPoint(p);
			return Unscale(Quaternion.Inverse(lr) * (p - lp));
		}
		public Vector3 TransformVector(Vector3 v) {
			Vector3 r = lr * Vector3.Scale(ls, v);
			return parentTf == null ? r : parentTf.TransformVector(r);
		}
		public Vector3 InverseTransformVector(Vector3 v) {
			if (parentTf != null) v = parentTf.InverseTransformVector(v);
			return Unscale(Quaternion.Inverse(lr) * v);
		}
		public Vector3 TransformDirection(Vector3 d) => rotation * d;
		public Vector3 InverseTransformDirection(Vector3 d) => Quaternion.Inverse(rotation) * d;
		Vector3 Unscale(Vector3 v) => Div(v, ls);
		static Vector3 Div(Vector3 v, Vector3 s) => new Vector3(s.x != 0 ? v.x / s.x : 0, s.y != 0 ? v.y / s.y : 0, s.z != 0 ? v.z / s.z : 0);

		public void Translate(Vector3 translation, Space relativeTo = Space.Self) =>
			position += relativeTo == Space.World ? translation : TransformDirection(translation);
		public void Translate(float x, float y, float z, Space relativeTo = Space.Self) => Translate(new Vector3(x, y, z), relativeTo);
		public void Translate(Vector3 translation, Transform relativeTo) =>
			position += relativeTo != null ? relativeTo.TransformDirection(translation) : translation;

		public void Rotate(Vector3 eulers, Space relativeTo = Space.Self) => Turn(Quaternion.Euler(eulers), relativeTo);
		public void Rotate(float x, float y, float z, Space relativeTo = Space.Self) => Turn(Quaternion.Euler(x, y, z), relativeTo);
		public void Rotate(Vector3 axis, float angle, Space relativeTo = Space.Self) => Turn(Quaternion.AngleAxis(angle, axis), relativeTo);
		void Turn(Quaternion q, Space relativeTo) {
			if (relativeTo == Space.Self) localRotation = lr * q;
			else rotation = q * rotation;
		}

		public void LookAt(Vector3 worldPosition, Vector3 worldUp) {
			Vector3 d = worldPosition - position;
			if (d != Vector3.zero) rotation = Quaternion.LookRotation(d, worldUp);
		}
		public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);
		public void LookAt(Transform target) => LookAt(target.position, Vector3.up);
		public void LookAt(Transform target, Vector3 worldUp) => LookAt(target.position, worldUp);

		public Transform parent { get => parentTf; set => SetParent(value, true); }
		public Transform root { get { var t = this; while (t.parentTf != null) t = t.parentTf; return t; } }
		public void SetParent(Transform p) => SetParent(p, true);
		public void SetParent(Transform p, bool worldPositionStays) {
			if (ReferenceEquals(p, parentTf)) return;
			for (var t = p; t != null; t = t.parentTf)
				if (t == this) { Debug.LogError("Cannot make a Transform a child of itself or of one of its children."); return; }
			Vector3 wp = position, wsc = lossyScale;
			Quaternion wr = rotation;
			bool was = Engine.Live(go);
			var oldScene = root.go.sceneInfo;
			parentTf?.children.Remove(this);
			parentTf = p;
			if (p != null) p.children.Add(this);
			else go.sceneInfo = oldScene;
			if (worldPositionStays) {
				position = wp;
				rotation = wr;
				ls = p == null ? wsc : Div(wsc, p.lossyScale);
			}
			if (was != Engine.Live(go)) Engine.RefreshTree(go);
		}

		public int childCount => children.Count;
		/// <summary>
		/// An index out of range throws the list's ArgumentOutOfRangeException here, while Unity
		/// throws a UnityException ("Transform child out of bounds").
		/// </summary>
		public Transform GetChild(int index) => children[index];
		/// <summary>
		/// A root transform always reports 0 here and ignores SetSiblingIndex, while Unity gives
		/// and changes its place among the scene's root objects.
		/// </summary>
		public int GetSiblingIndex() => parentTf == null ? 0 : parentTf.children.IndexOf(this);
		public void SetSiblingIndex(int index) {
			if (parentTf == null) return;
			var l = parentTf.children;
			l.Remove(this);
			l.Insert(Mathf.Clamp(index, 0, l.Count), this);
		}
		public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

		// A direct child by name, or a path "a/b" below this one; inactive children are found too.
		public Transform Find(string n) {
			var t = this;
			foreach (var part in n.Split('/')) {
				if (part.Length == 0) continue;
				t = t.children.Find(c => c.go.name == part);
				if (t == null) return null;
			}
			return t;
		}

		// Enumerates the children by index, as Unity does.
		public IEnumerator GetEnumerator() { for (int i = 0; i < children.Count; i++) yield return children[i]; }

		// Hands this transform's place, local values and children to its replacement.
		internal void MoveTo(Transform n) {
			n.lp = lp; n.lr = lr; n.ls = ls; n.parentTf = parentTf;
			if (parentTf != null) parentTf.children[parentTf.children.IndexOf(this)] = n;
			foreach (var c in children) { c.parentTf = n; n.children.Add(c); }
			children.Clear();
		}
	}
}
