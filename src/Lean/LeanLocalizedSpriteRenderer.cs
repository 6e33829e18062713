using UnityEngine;
using UnityEngine.UI;

namespace Lean
{
	/// <summary>This component allows you to swap the SpriteRenderer sprite with a language specification value.
	/// This component works with the LeanTranslation class.</summary>
	[ExecuteInEditMode]
	[RequireComponent(typeof(SpriteRenderer))]
	[AddComponentMenu("Lean/Localized Sprite Renderer")]
	public class LeanLocalizedSpriteRenderer : LeanLocalizedBehaviour
	{
		public bool AllowFallback;

		public Sprite FallbackSprite;

		public override void UpdateTranslation(LeanTranslation translation)
		{
			var spriteRenderer = GetComponent<SpriteRenderer>();

			// With no translation and AllowFallback off, the renderer keeps its current sprite.
			if (translation != null)
			{
				// If the translation's Object is not a Sprite, sprite becomes null; FallbackSprite
				// is not used in that case.
				spriteRenderer.sprite = translation.Object as Sprite;
			}
			else if (AllowFallback == true)
			{
				spriteRenderer.sprite = FallbackSprite;
			}
		}
	}
}
