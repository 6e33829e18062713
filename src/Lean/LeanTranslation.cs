/*
 * A language entry holding text and an Object, which the localized components cast to AudioClip or
 * Sprite.
 */
using UnityEngine;

namespace Lean
{
	[System.Serializable]
	public class LeanTranslation
	{
		public string Language;

		public string Text;

		public Object Object;
	}
}
