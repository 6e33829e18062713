// Engine stand-in: MonoBehaviour with Invoke and coroutines, and the yield instructions they wait on.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public class MonoBehaviour : Behaviour {
		internal readonly List<Coroutine> coroutines = new List<Coroutine>();

		internal override void Attach (GameObject go) {
			coroutines.Clear();
			base.Attach(go);
		}

		public void Invoke (string method, float time) { PlayerLoop.invokes.Add(new PlayerLoop.Invocation { target = this, method = method, due = Time.time + time, rate = -1 }); }
		public void InvokeRepeating (string method, float time, float rate) {
			PlayerLoop.invokes.Add(new PlayerLoop.Invocation { target = this, method = method, due = Time.time + time, rate = rate });
		}
		public void CancelInvoke () { PlayerLoop.invokes.RemoveAll(i => i.target == this); }
		public void CancelInvoke (string method) { PlayerLoop.invokes.RemoveAll(i => i.target == this && i.method == method); }

		/// <summary>
		/// Starts and runs the first step even on an inactive object; Unity logs an error and
		/// starts nothing in that case.
		/// </summary>
		public Coroutine StartCoroutine (IEnumerator routine) {
			Coroutine c = new Coroutine(this, routine);
			coroutines.Add(c);
			c.Advance();
			return c;
		}
		public Coroutine StartCoroutine (string method) { return StartCoroutine(method, null); }
		public Coroutine StartCoroutine (string method, object value) {
			return StartCoroutine((IEnumerator)PlayerLoop.Invoke(this, method, value));
		}

	}

	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction {
		internal float seconds;
		public WaitForSeconds (float seconds) { this.seconds = seconds; }
	}
	public class WaitForSecondsRealtime : YieldInstruction {
		internal float seconds;
		public WaitForSecondsRealtime (float time) { seconds = time; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class Coroutine : YieldInstruction {
		readonly MonoBehaviour owner;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal string method;
		internal bool done, atEndOfFrame;
		int frame;
		float resumeAt = float.MinValue, resumeAtReal = float.MinValue;
		object waitingOn;

		internal Coroutine (MonoBehaviour owner, IEnumerator routine) {
			this.owner = owner;
			if (routine == null) done = true; else stack.Push(routine);
		}
		internal bool Runs (IEnumerator routine) { return stack.Contains(routine); }
		internal void Stop () { done = true; owner.coroutines.Remove(this); }

		internal bool Ready (bool endOfFrame) {
			if (done || endOfFrame != atEndOfFrame) return false;
			if (endOfFrame) return true;
			if (Time.frameCount <= frame || Time.time < resumeAt || Time.realtimeSinceStartup < resumeAtReal) return false;
			if (waitingOn is Coroutine) return ((Coroutine)waitingOn).done;
			if (waitingOn is AsyncOperation) return ((AsyncOperation)waitingOn).isDone;
			return true;
		}

		internal void Advance () {
			frame = Time.frameCount;
			resumeAt = resumeAtReal = float.MinValue;
			waitingOn = null;
			atEndOfFrame = false;
			while (!done) {
				IEnumerator top = stack.Peek();
				bool more;
				try {
					more = top.MoveNext();
				} catch (System.Exception e) {
					Debug.LogException(e);
					Stop();
					return;
				}
				if (!more) {
					stack.Pop();
					if (stack.Count == 0) Stop();
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator) { stack.Push((IEnumerator)y); continue; }
				if (y is WaitForSeconds) resumeAt = Time.time + ((WaitForSeconds)y).seconds;
				else if (y is WaitForSecondsRealtime) resumeAtReal = Time.realtimeSinceStartup + ((WaitForSecondsRealtime)y).seconds;
				else if (y is WaitForEndOfFrame) atEndOfFrame = true;
				else waitingOn = y;
				return;
			}
		}
	}
}
