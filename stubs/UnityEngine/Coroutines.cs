// Stand-in for UnityEngine's yield instructions: Coroutine, WaitForSeconds, WaitForFixedUpdate, WaitForEndOfFrame, WaitUntil/WaitWhile, AsyncOperation.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction {
		internal MonoBehaviour owner;
		internal string name;
		internal IEnumerator root;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool done;
		internal Wait kind;
		internal object wait;
		internal double until;
		internal int tick, frame;
	}
	internal enum Wait { Frame, Seconds, FixedUpdate, EndOfFrame, Poll }

	public sealed class WaitForSeconds : YieldInstruction {
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class WaitForFixedUpdate : YieldInstruction { }
	public sealed class WaitForEndOfFrame : YieldInstruction { }

	// Extension point: a yielded instruction is polled once a frame until keepWaiting is false.
	public abstract class CustomYieldInstruction {
		public abstract bool keepWaiting { get; }
	}
	public sealed class WaitUntil : CustomYieldInstruction {
		readonly Func<bool> predicate;
		public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
		public override bool keepWaiting => !predicate();
	}
	public sealed class WaitWhile : CustomYieldInstruction {
		readonly Func<bool> predicate;
		public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
		public override bool keepWaiting => predicate();
	}

	// Extension point: a yielded operation is polled once a frame until isDone (subclasses set or override it).
	public class AsyncOperation : YieldInstruction {
		public virtual bool isDone { get; protected set; }
	}
}
