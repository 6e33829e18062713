using UnityEngine;
using UnityEngine.UI;

namespace Lean
{
	/// <summary>This component allows you to swap the Image sprite with a language specification value.
	/// This component works with the LeanTranslation class.</summary>
	[ExecuteInEditMode]
	[RequireComponent(typeof(Image))]
	[AddComponentMenu("Lean/Localized Image")]
	public class LeanLocalizedImage : LeanLocalizedBehaviour
	{
		public bool AllowFallback;

		public Sprite FallbackSprite;

		public override void UpdateTranslation(LeanTranslation translation)
		{
			var image = GetComponent<Image>();

			// With no translation and AllowFallback off, the current sprite is kept.
			if (translation != null)
			{
				// If the translation's Object is not a Sprite, sprite becomes null rather than the
				// fallback.
				image.sprite = translation.Object as Sprite;
			}
			else if (AllowFallback == true)
			{
				image.sprite = FallbackSprite;
			}
		}
	}
}
