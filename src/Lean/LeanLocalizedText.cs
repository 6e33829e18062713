using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

namespace Lean
{
	/// <summary>This component allows you to swap the Text.Text value with a language specification value.
	/// This component works with the LeanTranslation class.</summary>
	[ExecuteInEditMode]
	[RequireComponent(typeof(Text))]
	[AddComponentMenu("Lean/Localized Text")]
	public class LeanLocalizedText : LeanLocalizedBehaviour
	{
		public bool AllowFallback;

		public string FallbackText;

		/// <summary>Use this variable to set how the final output of this text component should be displayed (important for stylized text).</summary>
		public enum Case
		{
			NoConversion,       ///< Don't change input when creating output text
			UpperCase,          ///< Change the translation text to uppercase
			LowerCase,          ///< Change the translation text to lowercase
			SentenceCase,       ///< Change the translation text to uppercase on the first letter after a sentence end (.,!,?,¡,¿)
			TitleCase           ///< Change the translation text to uppercase on the first letter after a space
		}

		public Case textCase = Case.NoConversion;

		public override void UpdateTranslation(LeanTranslation translation)
		{
			var text = GetComponent<Text>();
	
			if (translation != null)
			{
				text.text = translation.Text;
			}
			else if (AllowFallback == true)
			{
				text.text = FallbackText;
			}

			// Casing applies to whatever text now holds, so with no translation and no fallback
			// the existing text is re-cased.
			string output = text.text;
			switch(textCase)
			{
			case Case.UpperCase:
				output = output.ToUpper();
				break;
			case Case.LowerCase:
				output = output.ToLower();
				break;
			case Case.SentenceCase:
				// Lowered first so that only sentence starts end up uppercase, e.g. "hELLO. wORLD"
				// becomes "Hello. World".
				output = StringToSentanceCase(output.ToLower());
				break;
			case Case.TitleCase:
				// Uses fixed en-US rules whatever the device culture is; ToTitleCase leaves words
				// that are entirely uppercase unchanged.
				TextInfo textInfo = new CultureInfo("en-US", false).TextInfo;
				output = textInfo.ToTitleCase(output);
				break;
			default:
				break;
			}
			text.text = output;
		}

		/// <summary>
		/// Uppercases the first letter of the string and the first letter after each . ! ? ¡ ¿.
		/// Spaces and digits in between keep the wait going.
		/// </summary>
		string StringToSentanceCase(string s)
		{
			char[] letters = new char[s.Length];
			bool useNextLetter = true;
			for (int i = 0; i < s.Length; ++i)
			{
				char letter = s[i];
				if (useNextLetter && char.IsLetter(letter))
				{
					letter = char.ToUpper(letter);
					useNextLetter = false;
				}
				else if (letter.Equals('.') || letter.Equals('!') || letter.Equals('?') || letter.Equals('¡') || letter.Equals('¿'))
				{
					useNextLetter = true;
				}
				letters[i] = letter;
			}

			return new string(letters);
		}
	}
}
