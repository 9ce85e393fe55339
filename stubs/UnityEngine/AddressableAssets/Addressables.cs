// Stand-in for Unity Addressables' scene loading: a key names a scene registered with the host; it loads through SceneManager and the handle completes on a later frame.
using System;
using System.Collections.Generic;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceProviders;
using UnityEngine.SceneManagement;

namespace UnityEngine.AddressableAssets {
	[Serializable]
	public class AssetReference {
		[SerializeField] string m_AssetGUID = "";
		public AssetReference() { }
		public AssetReference(string guid) { m_AssetGUID = guid; }
		public virtual object RuntimeKey => m_AssetGUID;
	}

	public static class Addressables {
		static readonly List<Func<bool>> pending = new List<Func<bool>>(); // each returns true once its operation is finished

		// key: the scene's name, or an AssetReference that holds it. A key with no registered scene fails.
		public static AsyncOperationHandle<SceneInstance> LoadSceneAsync(object key, LoadSceneMode loadMode = LoadSceneMode.Single) {
			var op = new AsyncOp<SceneInstance>();
			string name = (key is AssetReference r ? r.RuntimeKey : key) as string;
			bool known = SceneManager.registered.Exists(s => s.name == name);
			SceneInfo before = known ? SceneManager.Loaded(name) : null;
			if (known) SceneManager.LoadScene(name, loadMode);
			pending.Add(() => {
				if (!known) {
					Debug.LogError("InvalidKeyException: No Location found for Key=" + name);
					return op.Finish(AsyncOperationStatus.Failed, default);
				}
				var s = SceneManager.Loaded(name);
				return s != before && op.Finish(AsyncOperationStatus.Succeeded, new SceneInstance { info = s });
			});
			return new AsyncOperationHandle<SceneInstance>(op);
		}

		// Destroys the objects of the scene that the handle loaded.
		public static AsyncOperationHandle<SceneInstance> UnloadSceneAsync(AsyncOperationHandle<SceneInstance> handle) {
			var op = new AsyncOp<SceneInstance>();
			SceneInfo info = handle.Result.info;
			pending.Add(() => {
				if (info == null || !info.loaded) {
					Debug.LogError("UnloadSceneAsync: the handle holds no loaded scene.");
					return op.Finish(AsyncOperationStatus.Failed, default);
				}
				SceneManager.Unload(info);
				return op.Finish(AsyncOperationStatus.Succeeded, handle.Result);
			});
			return new AsyncOperationHandle<SceneInstance>(op);
		}

		internal static void Poll() { foreach (var p in pending.ToArray()) if (p()) pending.Remove(p); }
		internal static void Reset() => pending.Clear();
	}
}

namespace UnityEngine.ResourceManagement.ResourceProviders {
	public struct SceneInstance {
		internal SceneInfo info;
		public Scene Scene => new Scene { info = info };
	}
}

namespace UnityEngine.ResourceManagement.AsyncOperations {
	public enum AsyncOperationStatus { None, Succeeded, Failed }

	internal sealed class AsyncOp<T> {
		internal AsyncOperationStatus status;
		internal T result;
		internal Action<AsyncOperationHandle<T>> completed;

		internal bool Finish(AsyncOperationStatus s, T r) {
			status = s; result = r;
			var c = completed;
			completed = null;
			try { c?.Invoke(new AsyncOperationHandle<T>(this)); } catch (Exception e) { Debug.LogException(e); }
			return true;
		}
	}

	public struct AsyncOperationHandle<TObject> {
		internal readonly AsyncOp<TObject> op;
		internal AsyncOperationHandle(AsyncOp<TObject> op) { this.op = op; }

		public AsyncOperationStatus Status => op?.status ?? AsyncOperationStatus.None;
		public TObject Result => op != null ? op.result : default;
		// Added to a finished operation, the handler runs at once.
		public event Action<AsyncOperationHandle<TObject>> Completed {
			add { if (op.status != AsyncOperationStatus.None) value(this); else op.completed += value; }
			remove { op.completed -= value; }
		}
	}
}
