// Stand-in for UnityEngine.SceneManagement: scenes are code (builders the host registers by name); LoadScene runs one at the end of the frame.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement {
	public enum LoadSceneMode { Single, Additive }

	internal sealed class SceneInfo {
		public string name;
		public int buildIndex = -1;
		public bool loaded = true;
	}

	public struct Scene {
		internal SceneInfo info;
		public string name => info?.name;
		public int buildIndex => info?.buildIndex ?? -1;
		public static bool operator ==(Scene a, Scene b) => a.info == b.info;
		public static bool operator !=(Scene a, Scene b) => a.info != b.info;
		public override bool Equals(object o) => o is Scene s && s.info == info;
		public override int GetHashCode() => info?.GetHashCode() ?? 0;
	}

	public static class SceneManager {
		internal static readonly List<(string name, Action build)> registered = new List<(string, Action)>(); // build index = position
		static readonly List<SceneInfo> loaded = new List<SceneInfo>();
		static readonly List<(int index, LoadSceneMode mode)> queue = new List<(int, LoadSceneMode)>();
		static SceneInfo active = Boot(), building;
		static bool loading;
		internal static SceneInfo ddol = new SceneInfo { name = "DontDestroyOnLoad" };
		// Where new objects go: the scene being built, else the active one.
		internal static SceneInfo target => building ?? active;

		static SceneInfo Boot() { var s = new SceneInfo { name = "" }; loaded.Add(s); return s; }
		internal static void Reset() {
			registered.Clear(); loaded.Clear(); queue.Clear();
			active = Boot(); building = null; loading = false;
			ddol = new SceneInfo { name = "DontDestroyOnLoad" };
		}

		public static Scene GetActiveScene() => new Scene { info = active };

		// For Addressables: the newest loaded scene of that name, and the unload of one scene's objects.
		internal static SceneInfo Loaded(string name) => loaded.FindLast(s => s.name == name);
		internal static void Unload(SceneInfo s) {
			foreach (var g in Engine.objects.ToArray())
				if (!g.destroyed && g.tf.parentTf == null && g.sceneInfo == s) Engine.DestroyNow(g);
			s.loaded = false;
			loaded.Remove(s);
			if (active == s && loaded.Count > 0) active = loaded[0];
		}

		public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) =>
			Request(registered.FindIndex(r => r.name == sceneName), mode, sceneName);
		public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) =>
			Request(sceneBuildIndex, mode, "with build index " + sceneBuildIndex);

		// During a frame the load waits for the frame's end; between frames it is done at once.
		static void Request(int index, LoadSceneMode mode, string what) {
			if (index < 0 || index >= registered.Count) {
				Debug.LogError("Scene '" + what + "' couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			queue.Add((index, mode));
			if (!Engine.inFrame) ProcessLoads();
		}

		internal static void ProcessLoads() {
			if (loading) return;
			loading = true;
			try {
				while (queue.Count > 0) {
					var (index, mode) = queue[0];
					queue.RemoveAt(0);
					Load(index, mode);
				}
			} finally { loading = false; }
		}

		// Single: every object not kept with DontDestroyOnLoad is destroyed first. Awake/OnEnable of the new objects come after the builder.
		static void Load(int index, LoadSceneMode mode) {
			var info = new SceneInfo { name = registered[index].name, buildIndex = index };
			if (mode == LoadSceneMode.Single) {
				foreach (var g in Engine.objects.ToArray())
					if (!g.destroyed && g.tf.parentTf == null && g.sceneInfo != null && g.sceneInfo != ddol) Engine.DestroyNow(g);
				foreach (var s in loaded) s.loaded = false;
				loaded.Clear();
				active = info;
			}
			loaded.Add(info);
			var outer = building;
			building = info;
			Engine.BeginDefer();
			try { registered[index].build?.Invoke(); }
			finally { building = outer; Engine.EndDefer(); }
		}
	}
}
