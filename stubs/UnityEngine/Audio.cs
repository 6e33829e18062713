// Engine stand-in: audio. Clips have a length; a source is playing from Play until that length has passed
// (host clock) unless it loops; the mixer keeps its floats. Nothing is heard.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public class AudioClip : Object {
		public float length { get; private set; }
		public AudioClip () { }
		/// <summary>Host-facing: a clip of the given length in seconds.</summary>
		public AudioClip (string name, float length) { this.name = name; this.length = length; }
	}

	public class AudioSource : Behaviour {
		public AudioClip clip;
		public float volume = 1, pitch = 1, time;
		public bool loop, playOnAwake = true;
		public Audio.AudioMixerGroup outputAudioMixerGroup;
		float endsAt = float.MinValue;
		/// <summary>Every clip this source played, PlayOneShot included, for the host to read.</summary>
		public readonly List<AudioClip> Played = new List<AudioClip>();

		void Awake () { if (playOnAwake && clip != null) Play(); }
		public bool isPlaying { get { return endsAt > float.MinValue && (loop || Time.realtimeSinceStartup < endsAt); } }
		public void Play () {
			if (clip == null) return;
			Played.Add(clip);
			endsAt = Time.realtimeSinceStartup + clip.length;
		}
		public void Stop () { endsAt = float.MinValue; }
		public void Pause () { Stop(); }
		public void PlayOneShot (AudioClip oneShot) { PlayOneShot(oneShot, 1); }
		public void PlayOneShot (AudioClip oneShot, float volumeScale) { if (oneShot != null) Played.Add(oneShot); }
	}
}

namespace UnityEngine.Audio {
	public class AudioMixerGroup : Object {
		public AudioMixer audioMixer { get; internal set; }
	}

	public class AudioMixer : Object {
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		readonly List<AudioMixerGroup> groups = new List<AudioMixerGroup>();
		public AudioMixer () { name = "AudioMixer"; }
		public bool SetFloat (string parameter, float value) { floats[parameter] = value; return true; }
		public bool GetFloat (string parameter, out float value) { return floats.TryGetValue(parameter, out value); }
		/// <summary>The groups whose name contains the path; one of that name is made when none matches.</summary>
		public AudioMixerGroup[] FindMatchingGroups (string subPath) {
			if (!groups.Any(g => g.name.Contains(subPath))) groups.Add(new AudioMixerGroup { name = subPath, audioMixer = this });
			return groups.Where(g => g.name.Contains(subPath)).ToArray();
		}
	}
}
