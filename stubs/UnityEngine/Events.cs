// Engine stand-in: UnityEngine.Events — UnityAction and UnityEvent listener lists (plain; draws nothing).
using System.Collections.Generic;

namespace UnityEngine.Events {
	public delegate void UnityAction();

	/// <summary>A list of listeners; Invoke calls each one in the order they were added.</summary>
	public class UnityEvent {
		readonly List<UnityAction> listeners = new List<UnityAction>();

		public void AddListener(UnityAction call) {
			if (call != null) {
				listeners.Add(call);
			}
		}

		public void RemoveListener(UnityAction call) {
			listeners.Remove(call);
		}

		public void RemoveAllListeners() {
			listeners.Clear();
		}

		public void Invoke() {
			// A copy, so a listener may add or remove listeners while the event runs.
			foreach (UnityAction call in listeners.ToArray()) {
				call();
			}
		}
	}
}
