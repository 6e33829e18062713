// Engine stand-in: UnityEngine.Analytics — Analytics.CustomEvent, which logs the event (plain; draws nothing).
using System.Collections.Generic;
using System.Text;

namespace UnityEngine.Analytics {
	public static class Analytics {
		/// <summary>Sends nothing anywhere: the event and its data are written to the log.</summary>
		public static void CustomEvent(string customEventName, IDictionary<string, object> eventData = null) {
			StringBuilder line = new StringBuilder("Analytics.CustomEvent: ").Append(customEventName);
			if (eventData != null) {
				foreach (KeyValuePair<string, object> entry in eventData) {
					line.Append(' ').Append(entry.Key).Append('=').Append(entry.Value);
				}
			}
			Debug.Log(line.ToString());
		}
	}
}
