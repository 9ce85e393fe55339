// Stand-in for Unity's player loop: the object registry, message calls by reflection, life cycle, coroutines, Invoke and Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine {
	internal static partial class Engine {
		internal static readonly List<GameObject> objects = new List<GameObject>(); // prefab assets too
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>(); // awoken, in awake order
		static readonly List<MonoBehaviour> toStart = new List<MonoBehaviour>();
		static List<MonoBehaviour> pending = new List<MonoBehaviour>(); // added while Awake is deferred
		static int deferDepth, tick;
		static bool dirty;
		internal static bool inFrame;

		internal static void Reset() {
			foreach (var g in objects) { g.destroyed = true; foreach (var c in g.components) c.destroyed = true; }
			objects.Clear(); behaviours.Clear(); toStart.Clear(); pending.Clear();
			routines.Clear(); invokes.Clear(); doomed.Clear();
			deferDepth = 0; inFrame = false;
		}

		internal static void Register(GameObject g) {
			objects.Add(g);
			g.sceneInfo = SceneManager.target;
		}

		internal static object New(Type t) {
			try { return Activator.CreateInstance(t, true); }
			catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(t); }
		}

		// ---- messages: public or private methods of the type or its base types, found once per type

		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		internal static bool Core(Type t) => t == typeof(object) || t == typeof(Object) || t == typeof(Component)
			|| t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject);

		// A method without parameters if there is one, else with one parameter.
		internal static MethodInfo Method(Type type, string name) {
			if (methods.TryGetValue((type, name), out var found)) return found;
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (var t = type; found == null && !Core(t); t = t.BaseType)
				found = t.GetMethods(flags).Where(m => m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1)
					.OrderBy(m => m.GetParameters().Length).FirstOrDefault();
			return methods[(type, name)] = found;
		}

		// Exceptions from game code are printed, as Unity's console does, and the loop goes on.
		internal static object Call(object target, MethodInfo m, object arg = null) {
			try { return m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg }); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
			catch (Exception e) { Debug.LogException(e); }
			return null;
		}
		internal static object Message(object target, string name) {
			var m = Method(target.GetType(), name);
			return m != null && m.GetParameters().Length == 0 ? Call(target, m) : null;
		}
		static Action Bind(MonoBehaviour b, string name) {
			var m = Method(b.GetType(), name);
			return m != null && m.GetParameters().Length == 0 && m.ReturnType == typeof(void) ? (Action)Delegate.CreateDelegate(typeof(Action), b, m) : null;
		}
		static void Run(Action a) {
			try { a(); } catch (Exception e) { Debug.LogException(e); }
		}

		internal static void Send(GameObject g, string name, object arg, SendMessageOptions options, bool broadcast) {
			bool received = false;
			foreach (var x in broadcast ? g.Subtree(false).ToList() : g.activeInHierarchy ? new List<GameObject> { g } : new List<GameObject>())
				foreach (var c in x.components.ToArray()) {
					var m = c is MonoBehaviour && !c.destroyed ? Method(c.GetType(), name) : null;
					if (m == null) continue;
					received = true;
					Call(c, m, arg);
				}
			if (!received && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + name + " has no receiver!");
		}

		// ---- life cycle

		// In a loaded scene (not a prefab asset) and active with all its parents.
		internal static bool Live(GameObject g) {
			if (g.destroyed) return false;
			for (var t = g.tf; ; t = t.parentTf) {
				if (!t.go.active) return false;
				if (t.parentTf == null) return t.go.sceneInfo != null;
			}
		}

		// Brings a behaviour's messages up to date with its object's state: Awake on first activation, then OnEnable/OnDisable.
		internal static void Refresh(Component c) {
			if (!(c is MonoBehaviour b) || b.destroyed || b.deferred || b.go == null) return;
			bool active = Live(b.go);
			if (active && !b.awoken) {
				b.awoken = true;
				behaviours.Add(b);
				b.update = Bind(b, "Update"); b.fixedUpdate = Bind(b, "FixedUpdate"); b.lateUpdate = Bind(b, "LateUpdate");
				Message(b, "Awake");
				if (b.destroyed) return;
				active = Live(b.go);
			}
			bool want = active && b.on && b.awoken;
			if (want != b.live) {
				b.live = want;
				if (want && !b.started) toStart.Add(b);
				Message(b, want ? "OnEnable" : "OnDisable");
			}
			if (!active && b.awoken) StopCoroutines(b, null);
		}

		internal static void RefreshTree(GameObject g) {
			foreach (var c in g.components.ToArray()) Refresh(c);
			foreach (var t in g.tf.children.ToArray()) RefreshTree(t.go);
		}

		// While a scene or prefab builder runs (or a clone is made), Awake/OnEnable wait until it returns, then come in creation order.
		internal static void BeginDefer() => deferDepth++;
		internal static void EndDefer() {
			if (--deferDepth > 0) return;
			var list = pending;
			pending = new List<MonoBehaviour>();
			foreach (var b in list) { b.deferred = false; Refresh(b); }
		}

		internal static Component AddComponent(GameObject g, Type type) {
			if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract) {
				Debug.LogError("AddComponent: " + type + " is not a component type that can be added.");
				return null;
			}
			if (typeof(Transform).IsAssignableFrom(type)) return g.ReplaceTransform(type);
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (var t in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
					if (t != null && !t.IsAbstract && g.GetComponent(t) == null) AddComponent(g, t);
			Component c;
			try { c = (Component)Activator.CreateInstance(type, true); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
			Serial.FillNulls(c);
			c.go = g;
			g.components.Add(c);
			Enlist(c);
			return c;
		}
		static void Enlist(Component c) {
			c.Attached();
			if (!(c is MonoBehaviour b)) return;
			if (deferDepth > 0) { b.deferred = true; pending.Add(b); }
			else Refresh(b);
		}

		// ---- lookups

		internal static IEnumerable<Object> Find(Type type, bool includeInactive) {
			for (int i = 0; i < objects.Count; i++) {
				var g = objects[i];
				if (g.destroyed || g.tf.root.go.sceneInfo == null || !includeInactive && !g.activeInHierarchy) continue;
				if (type == typeof(GameObject)) yield return g;
				else foreach (var c in g.components) if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
			}
		}

		// ---- the frame

		internal static void Step() {
			if (inFrame) throw new InvalidOperationException("Host.Step was called during a frame.");
			inFrame = true;
			try {
				Time.BeginFrame();
				while (Time.BeginFixedStep()) {
					RunStarts();
					Each(b => b.fixedUpdate);
					Host.Physics();
					Resume(Wait.FixedUpdate);
					Time.inFixed = false;
				}
				RunStarts();
				MouseEvents();
				Each(b => b.update);
				Resume(Wait.Frame);
				RunInvokes();
				RunStarts();
				Each(b => b.lateUpdate);
				LateFrame();
				Resume(Wait.EndOfFrame);
				// A pending Destroy takes effect here, after the end-of-frame coroutines have
				// resumed; Unity finishes it before rendering, so before WaitForEndOfFrame
				// resumes.
				ProcessDestroys();
				SceneManager.ProcessLoads();
			} finally {
				Time.inFixed = false;
				inFrame = false;
				Input.EndFrame();
				if (dirty) { dirty = false; objects.RemoveAll(g => g.destroyed); behaviours.RemoveAll(b => b.destroyed); }
			}
		}

		// The render/audio/AI stand-ins' step after LateUpdate: agents move, OnGUI runs (Render/Frame.cs).
		static partial void LateFrame();
		// The mouse messages to colliders before Update (Physics/MouseEvents.cs).
		static partial void MouseEvents();

		static void RunStarts() {
			while (toStart.Count > 0) {
				var list = toStart.ToArray();
				toStart.Clear();
				foreach (var b in list) {
					if (b.started || !b.live) continue; // a disabled one is queued again when enabled
					b.started = true;
					if (Message(b, "Start") is IEnumerator e) StartCoroutine(b, e, "Start");
				}
			}
		}

		/// <summary>
		/// Behaviours are called in the order they first woke; no Script Execution Order setting is
		/// applied, as Unity would apply one.
		/// </summary>
		static void Each(Func<MonoBehaviour, Action> pick) {
			for (int i = 0, n = behaviours.Count; i < n; i++) {
				var b = behaviours[i];
				if (!b.live || !b.started) continue;
				var a = pick(b);
				if (a != null) Run(a);
			}
		}

		// ---- coroutines

		static readonly List<Coroutine> routines = new List<Coroutine>();

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name) {
			if (routine == null) { Debug.LogError("StartCoroutine: the routine is null."); return null; }
			if (owner.destroyed || !owner.go.activeInHierarchy) {
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { owner = owner, name = name, root = routine };
			c.stack.Push(routine);
			routines.Add(c);
			Advance(c);
			return c;
		}

		// Runs the coroutine to its next wait; a yielded enumerator runs nested and the outer one goes on when it ends.
		static void Advance(Coroutine c) {
			while (!c.done) {
				var e = c.stack.Peek();
				bool more;
				try { more = e.MoveNext(); }
				catch (Exception ex) { Debug.LogException(ex); c.done = true; return; }
				if (c.done) return;
				if (!more) {
					c.stack.Pop();
					if (c.stack.Count > 0) continue;
					c.done = true;
					// a coroutine that waits for this one goes on now
					foreach (var r in routines.ToArray()) if (r.wait == c && !r.done) Advance(r);
					return;
				}
				object y = e.Current;
				if (y is IEnumerator inner && !(y is YieldInstruction) && !(y is CustomYieldInstruction)) { c.stack.Push(inner); continue; }
				c.wait = y; c.tick = tick; c.frame = Time.frameCount;
				c.kind = y is WaitForSeconds ? Wait.Seconds : y is WaitForFixedUpdate ? Wait.FixedUpdate : y is WaitForEndOfFrame ? Wait.EndOfFrame
					: y is CustomYieldInstruction || y is AsyncOperation || y is Coroutine ? Wait.Poll : Wait.Frame;
				if (y is WaitForSeconds w) c.until = Time.timeD + w.seconds;
				return;
			}
		}

		static void Resume(Wait phase) {
			tick++;
			for (int i = 0, n = routines.Count; i < n; i++) {
				var c = routines[i];
				if (c.done || c.tick >= tick) continue;
				bool ready;
				try {
					ready = phase != Wait.Frame ? c.kind == phase
						: c.kind == Wait.Frame ? c.frame < Time.frameCount
						: c.kind == Wait.Seconds ? c.frame < Time.frameCount && Time.timeD >= c.until - 1e-9
						: c.kind == Wait.Poll && (c.wait is CustomYieldInstruction cy ? !cy.keepWaiting
							: c.wait is AsyncOperation op ? op.isDone : ((Coroutine)c.wait).done);
				} catch (Exception e) { Debug.LogException(e); c.done = true; continue; }
				if (ready) Advance(c);
			}
			routines.RemoveAll(c => c.done);
		}

		// which: null for all of them, or a Coroutine, the IEnumerator it was started with, or its method name.
		internal static void StopCoroutines(MonoBehaviour b, object which) {
			foreach (var c in routines)
				if (c.owner == (object)b && (which == null || which == c || which == c.root || which is string s && s == c.name)) c.done = true;
		}

		// ---- Invoke

		sealed class Invocation { public MonoBehaviour b; public MethodInfo m; public double at; public float rate; public bool dead; }
		static readonly List<Invocation> invokes = new List<Invocation>();

		internal static void AddInvoke(MonoBehaviour b, string name, float time, float rate) {
			var m = Method(b.GetType(), name);
			if (m == null || m.GetParameters().Length > 0) { Debug.LogError("Trying to Invoke method: " + b.GetType().Name + "." + name + " couldn't be called."); return; }
			invokes.Add(new Invocation { b = b, m = m, at = Time.timeD + time, rate = rate });
		}
		internal static void CancelInvoke(MonoBehaviour b, string name) {
			foreach (var v in invokes) if (v.b == (object)b && (name == null || v.m.Name == name)) v.dead = true;
		}
		internal static bool IsInvoking(MonoBehaviour b, string name) => invokes.Any(v => !v.dead && v.b == (object)b && (name == null || v.m.Name == name));

		// Invokes go on while the behaviour is disabled or inactive, and stop when it is destroyed.
		static void RunInvokes() {
			for (int i = 0, n = invokes.Count; i < n; i++) {
				var v = invokes[i];
				if (v.dead || Time.timeD < v.at - 1e-9) continue;
				if (v.rate > 0) v.at += v.rate; else v.dead = true;
				Call(v.b, v.m);
			}
			invokes.RemoveAll(v => v.dead);
		}

		// ---- Destroy

		static readonly List<(Object obj, double at)> doomed = new List<(Object, double)>();

		internal static void Destroy(Object o, float t) { if (!ReferenceEquals(o, null)) doomed.Add((o, Time.timeD + t)); }

		static void ProcessDestroys() {
			for (int i = 0; i < doomed.Count; i++)
				if (doomed[i].at <= Time.timeD + 1e-9) { var o = doomed[i].obj; doomed.RemoveAt(i--); DestroyNow(o); }
		}

		internal static void DestroyNow(Object o) {
			if (ReferenceEquals(o, null) || o.destroyed) return;
			dirty = true;
			switch (o) {
				case GameObject g:
					foreach (var x in g.Subtree(true).ToList()) {
						foreach (var c in x.components.ToArray()) Kill(c);
						x.destroyed = true;
					}
					g.tf.parentTf?.children.Remove(g.tf);
					break;
				case Transform _:
					Debug.LogError("Destroying the transform component is not allowed; destroy the GameObject instead.");
					break;
				case Component c:
					Kill(c);
					c.go.components.Remove(c);
					break;
				default:
					if (o is ScriptableObject) { Message(o, "OnDisable"); Message(o, "OnDestroy"); }
					o.destroyed = true;
					break;
			}
		}

		// OnDisable if enabled, OnDestroy if it was ever awake; its coroutines and invokes end.
		static void Kill(Component c) {
			if (c.destroyed) return;
			if (c is MonoBehaviour b) {
				if (b.live) { b.live = false; Message(b, "OnDisable"); }
				if (b.awoken) Message(b, "OnDestroy");
				StopCoroutines(b, null);
				CancelInvoke(b, null);
			}
			c.destroyed = true;
			c.Detached();
		}

		internal static void KeepOnLoad(Object o) {
			var g = o as GameObject ?? (o as Component)?.go;
			if (g == null) return;
			if (g.tf.parentTf != null) { Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects."); return; }
			if (g.sceneInfo != null) g.sceneInfo = SceneManager.ddol;
		}
	}
}
