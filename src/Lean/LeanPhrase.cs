using System.Collections.Generic;

namespace Lean
{
	/// <summary>This class stores a phrase name together with its translations.
	/// Each phrase can have multiple translations, which are stored in the LeanTranslation class.</summary>
	[System.Serializable]
	public class LeanPhrase
	{
		public string Name;

		public List<LeanTranslation> Translations = new List<LeanTranslation>();

		public LeanTranslation FindTranslation(string language)
		{
			// Returns null when nothing matches. The match is exact and case-sensitive, and the
			// first match wins.
			return Translations.Find(t => t.Language == language);
		}

		/// <summary>
		/// Never adds a second entry for a language; an existing translation is returned unchanged.
		/// </summary>
		public LeanTranslation AddTranslation(string language)
		{
			var translation = FindTranslation(language);

			if (translation == null)
			{
				translation        = new LeanTranslation();
				translation.Language = language;

				Translations.Add(translation);
			}

			return translation;
		}
	}
}
