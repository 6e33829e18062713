using UnityEngine;

namespace Lean
{
	/// <summary>The base of the localized components: it holds the phrase name and hands the current
	/// language's translation of that phrase to UpdateTranslation, when enabled and when the language changes.</summary>
	public abstract class LeanLocalizedBehaviour : MonoBehaviour
	{
		[LeanPhraseName]
		public string PhraseName;

		/// <summary>
		/// Some callers only set the name (MainMenuController.SelectBall), so the new phrase is shown at once.
		/// </summary>
		public void SetPhraseName(string newPhraseName)
		{
			PhraseName = newPhraseName;

			UpdateLocalization();
		}

		/// <summary>
		/// Without a LeanLocalization in the scene, or with no translation of PhraseName in the current
		/// language, UpdateTranslation gets null and the subclass's fallback applies.
		/// </summary>
		public void UpdateLocalization()
		{
			LeanTranslation translation = null;
			var localization = FindObjectOfType<LeanLocalization>();

			if (localization != null)
			{
				var phrase = localization.Phrases.Find(p => p.Name == PhraseName);

				if (phrase != null)
				{
					translation = phrase.FindTranslation(localization.CurrentLanguage);
				}
			}

			UpdateTranslation(translation);
		}

		public abstract void UpdateTranslation(LeanTranslation translation);

		protected virtual void OnEnable()
		{
			UpdateLocalization();
		}
	}
}
