using System.Collections.Generic;
using UnityEngine;

namespace Lean
{
	/// <summary>This component holds the languages, the phrases with their translations, and the current language.
	/// The localized components read their translations from it.</summary>
	public class LeanLocalization : MonoBehaviour
	{
		public List<string> Languages = new List<string>();

		public List<LeanPhrase> Phrases = new List<LeanPhrase>();

		[LeanLanguageName]
		public string CurrentLanguage;

		/// <summary>
		/// Returns the scene's instance; when there is none, one is made on a new GameObject.
		/// </summary>
		public static LeanLocalization GetInstance()
		{
			var instance = FindObjectOfType<LeanLocalization>();

			if (instance == null)
			{
				instance = new GameObject("LeanLocalization").AddComponent<LeanLocalization>();
			}

			return instance;
		}

		/// <summary>
		/// Makes the language current and updates every active localized component.
		/// </summary>
		public void SetLanguage(string newLanguage)
		{
			CurrentLanguage = newLanguage;

			var behaviours = FindObjectsOfType(typeof(LeanLocalizedBehaviour)) as LeanLocalizedBehaviour[];

			foreach (var behaviour in behaviours)
			{
				behaviour.UpdateLocalization();
			}
		}
	}
}
