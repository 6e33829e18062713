// Stand-in for the standard assets' on-screen joystick (small working replacement: a drag sets "Horizontal"/"Vertical" from the pointer's offset, pointer up sets them to 0)
using UnityEngine;
using UnityEngine.EventSystems;

namespace UnityStandardAssets.CrossPlatformInput
{
	public class Joystick : MonoBehaviour
	{
		// How far, in screen units, the pointer must move from the start for a full axis value.
		public int MovementRange = 100;

		Vector3 startPosition;

		void Start()
		{
			startPosition = transform.position;
		}

		public void OnDrag(PointerEventData eventData)
		{
			float x = Mathf.Clamp(eventData.position.x - startPosition.x, -MovementRange, MovementRange);
			float y = Mathf.Clamp(eventData.position.y - startPosition.y, -MovementRange, MovementRange);
			CrossPlatformInputManager.SetAxis("Horizontal", x / MovementRange);
			CrossPlatformInputManager.SetAxis("Vertical", y / MovementRange);
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			CrossPlatformInputManager.SetAxis("Horizontal", 0f);
			CrossPlatformInputManager.SetAxis("Vertical", 0f);
		}
	}
}
