// Stand-in for the engine's own part (no Unity counterpart): scenes and prefabs by name, the frame loop, input, and a full reset for tests.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine {
	public static class Host {
		static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

		// Filled by the physics stand-in: moves bodies and sends trigger/collision messages, once per fixed step after FixedUpdate.
		public static event Action PhysicsStep;
		// Other stand-ins reset their statics here.
		public static event Action OnReset;

		internal static void Physics() {
			try { PhysicsStep?.Invoke(); } catch (Exception e) { Debug.LogException(e); }
		}

		// ---- scenes and prefabs

		// The build index is the order of registration. The builder creates the scene's objects and sets their fields;
		// Awake and OnEnable come after it returns.
		public static void RegisterScene(string name, Action build) {
			int i = SceneManager.registered.FindIndex(r => r.name == name);
			if (i >= 0) SceneManager.registered[i] = (name, build);
			else SceneManager.registered.Add((name, build));
		}
		public static void LoadScene(string name) => SceneManager.LoadScene(name);

		// An asset: in no scene, no life cycle, kept across scene loads; its clones are scene objects with a life cycle.
		public static GameObject Prefab(string name, Action<GameObject> build) {
			GameObject root;
			Engine.BeginDefer();
			try {
				root = new GameObject(name) { sceneInfo = null };
				build?.Invoke(root);
			} finally { Engine.EndDefer(); }
			return prefabs[name] = root;
		}
		public static GameObject GetPrefab(string name) => name != null && prefabs.TryGetValue(name, out var p) ? p : null;

		// Scene objects of type T (a component type or GameObject), inactive ones too.
		public static List<T> FindAll<T>() where T : Object => Engine.Find(typeof(T), true).Cast<T>().ToList();

		// ---- frames

		// Set by the start: each frame waits for its turn by the wall clock, Application.targetFrameRate of them a second when
		// the game names a rate, as Unity runs them; else frames run as fast as they go.
		public static bool Paced;
		static readonly Stopwatch clock = Stopwatch.StartNew();
		static double nextFrame;
		public static void Step() {
			if (Paced && Application.targetFrameRate > 0) {
				double now = clock.Elapsed.TotalSeconds;
				if (nextFrame > now) Thread.Sleep(TimeSpan.FromSeconds(nextFrame - now));
				nextFrame = Math.Max(now, nextFrame) + 1.0 / Application.targetFrameRate;
			}
			Engine.Step();
		}
		public static void Run(int frames) { for (int i = 0; i < frames; i++) Step(); }
		public static bool RunUntil(Func<bool> condition, int maxFrames) {
			for (int i = 0; i < maxFrames; i++) {
				if (condition()) return true;
				Step();
			}
			return condition();
		}

		// ---- input, for the next frame: a key by KeyCode or by name ("a", "left shift", "return", or a KeyCode name)

		static KeyCode Key(string name) => Enum.TryParse(name, true, out KeyCode k) && !char.IsDigit(name[0]) ? k : Input.Key(name.ToLowerInvariant());
		// Down for the next frame, released after it.
		public static void Press(KeyCode key) => Input.Press(key, true);
		public static void Press(string key) => Press(Key(key));
		public static void Hold(KeyCode key) => Input.Press(key, false);
		public static void Hold(string key) => Hold(Key(key));
		public static void Release(KeyCode key) => Input.Release(key);
		public static void Release(string key) => Release(Key(key));
		public static void SetMouse(float x, float y) {
			var p = new Vector3(x, y, 0);
			Input.mouseMove += p - Input.mouse;
			Input.mouse = p;
		}
		public static void Click(float x, float y, int button = 0) { SetMouse(x, y); Press(KeyCode.Mouse0 + button); }
		public static void Scroll(float y) => Input.scroll += new Vector2(0, y);
		public static void Type(string text) => Input.typed += text;

		// ---- what the game asked of the application

		public static string ProductName { get => Application.productName; set => Application.productName = value; }
		public static IReadOnlyList<string> OpenedURLs => Application.openedURLs;
		public static bool QuitRequested => Application.quitRequested;
		// The texture of the last Cursor.SetCursor (null: the default cursor).
		public static Texture2D CursorTexture => Cursor.texture;

		// Everything goes (without OnDisable/OnDestroy): objects, prefabs, scenes, input, time, PlayerPrefs in memory, the random seed, settings.
		public static void Reset() {
			Engine.Reset();
			prefabs.Clear();
			SceneManager.Reset();
			Input.Reset();
			Time.Reset();
			PlayerPrefs.Reset();
			Random.InitState(0);
			LayerMask.Reset();
			Application.Reset();
			Screen.Reset();
			Cursor.Reset();
			QualitySettings.Reset();
			RenderSettings.fog = false;
			OnReset?.Invoke();
		}
	}
}
