/*
 * An empty PropertyAttribute marker that carries no data or behaviour.
 */
using UnityEngine;

namespace Lean
{
	public class LeanPhraseNameAttribute : PropertyAttribute
	{
	}
}
