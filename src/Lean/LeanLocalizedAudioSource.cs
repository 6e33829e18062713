using UnityEngine;

namespace Lean
{
	/// <summary>This component allows you to swap the AudioSource clip with a language specification value.
	/// This component works with the LeanTranslation class.</summary>
	[ExecuteInEditMode]
	[RequireComponent(typeof(AudioSource))]
	[AddComponentMenu("Lean/Localized Audio Source")]
	public class LeanLocalizedAudioSource : LeanLocalizedBehaviour
	{
		public bool AllowFallback;

		public AudioClip FallbackAudioClip;

		public override void UpdateTranslation(LeanTranslation translation)
		{
			var audioSource = GetComponent<AudioSource>();

			// With no translation and AllowFallback off, the current clip is left as it is.
			if (translation != null)
			{
				// If the translation's Object is not an AudioClip, clip becomes null rather than
				// the fallback.
				audioSource.clip = translation.Object as AudioClip;
			}
			else if (AllowFallback == true)
			{
				audioSource.clip = FallbackAudioClip;
			}
		}
	}
}
