// Stand-in for UnityEngine's MonoBehaviour: the game's scripts, with Invoke, coroutines and print (life cycle in Engine).
using System.Collections;

namespace UnityEngine {
	public partial class MonoBehaviour : Behaviour {
		internal bool awoken, live, started, deferred; // live: OnEnable called and OnDisable not since
		internal System.Action update, fixedUpdate, lateUpdate;

		public static void print(object message) => Debug.Log(message);

		public void Invoke(string methodName, float time) => Engine.AddInvoke(this, methodName, time, -1);
		public void InvokeRepeating(string methodName, float time, float repeatRate) => Engine.AddInvoke(this, methodName, time, repeatRate);
		public void CancelInvoke(string methodName = null) => Engine.CancelInvoke(this, methodName);
		public bool IsInvoking(string methodName = null) => Engine.IsInvoking(this, methodName);

		public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine, null);
		public Coroutine StartCoroutine(string methodName) {
			var m = Engine.Method(GetType(), methodName);
			// When no method is found this returns null silently, while Unity also logs an error
			// that the coroutine couldn't be started.
			return m == null ? null : Engine.StartCoroutine(this, Engine.Call(this, m) as IEnumerator, methodName);
		}
		public void StopCoroutine(Coroutine routine) => Engine.StopCoroutines(this, routine);
		public void StopCoroutine(IEnumerator routine) => Engine.StopCoroutines(this, routine);
		public void StopCoroutine(string methodName) => Engine.StopCoroutines(this, methodName);
		public void StopAllCoroutines() => Engine.StopCoroutines(this, null);
	}
}
