// Engine stand-in: legacy Animation (a played clip is playing for its length) and Animator (its
// triggers, bools and played states kept readable). Nothing moves.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {

	public class AnimationClip : Object {
		public float length;
		public AnimationClip () { }
		/// <summary>Host-facing: a clip of the given name and length in seconds.</summary>
		public AnimationClip (string name, float length) { this.name = name; this.length = length; }
	}

	public class AnimationState {
		public string name;
		public AnimationClip clip;
		/// <summary>
		/// time never advances in this stub, unlike Unity, where it follows the clip's playback.
		/// </summary>
		public float speed = 1, time;
		public float length { get { return clip.length; } }
		internal float endsAt = float.MinValue;
		internal bool Playing { get { return Time.time < endsAt; } }
	}

	public class Animation : Behaviour {
		public AnimationClip clip;
		public bool playAutomatically = true;
		readonly List<AnimationState> states = new List<AnimationState>();

		void Awake () {
			if (clip != null && this[clip.name] == null) AddClip(clip, clip.name);
			if (playAutomatically && clip != null) Play();
		}
		public AnimationState this[string name] { get { return states.FirstOrDefault(s => s.name == name); } }
		public void AddClip (AnimationClip newClip, string newName) {
			RemoveClip(newName);
			states.Add(new AnimationState { name = newName, clip = newClip });
		}
		public void RemoveClip (string clipName) { states.RemoveAll(s => s.name == clipName); }
		public void RemoveClip (AnimationClip oldClip) { states.RemoveAll(s => s.clip == oldClip); }
		public int GetClipCount () { return states.Count; }
		public bool isPlaying { get { return states.Any(s => s.Playing); } }
		public bool IsPlaying (string name) { AnimationState s = this[name]; return s != null && s.Playing; }
		public bool Play () { return clip != null && Play(clip.name); }
		/// <summary>Plays the named clip for its length (scaled by its speed); others stop.</summary>
		public bool Play (string name) {
			if (this[name] == null && clip != null && clip.name == name) AddClip(clip, name);
			AnimationState state = this[name];
			if (state == null) return false;
			foreach (AnimationState s in states) s.endsAt = float.MinValue;
			state.endsAt = Time.time + state.length / Mathf.Max(Mathf.Abs(state.speed), 1e-4f);
			return true;
		}
		public void Stop () { foreach (AnimationState s in states) s.endsAt = float.MinValue; }
		public void Stop (string name) { AnimationState s = this[name]; if (s != null) s.endsAt = float.MinValue; }
	}

	public class Animator : Behaviour {
		public float speed = 1;
		/// <summary>Triggers set, bools and the states played, for the host to read.</summary>
		public readonly List<string> Triggers = new List<string>();
		public readonly Dictionary<string, bool> Bools = new Dictionary<string, bool>();
		public readonly List<string> PlayedStates = new List<string>();
		/// <summary>
		/// A trigger here is only appended to Triggers and never cleared, unlike Unity, where a
		/// transition that uses it resets it.
		/// </summary>
		public void SetTrigger (string name) { Triggers.Add(name); }
		public void SetBool (string name, bool value) { Bools[name] = value; }
		public bool GetBool (string name) { bool v; return Bools.TryGetValue(name, out v) && v; }
		public void Play (string stateName) { PlayedStates.Add(stateName); }
		public void Play (string stateName, int layer) { PlayedStates.Add(stateName); }
		/// <summary>
		/// Layer and normalizedTime are ignored in this stub; Unity starts the state on that layer
		/// at that point.
		/// </summary>
		public void Play (string stateName, int layer, float normalizedTime) { PlayedStates.Add(stateName); }
	}
}
