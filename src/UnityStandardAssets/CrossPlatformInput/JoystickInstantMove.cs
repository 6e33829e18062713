/*
 * This object's pointer events are passed to the Joystick on its first child. A press is sent on
 * as a drag, and drags and releases pass straight through.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace UnityStandardAssets.CrossPlatformInput
{
	public class JoystickInstantMove : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
	{
		// The Joystick script component to reference.
		Joystick joy;

		void Start()
		{
			joy = transform.GetChild(0).GetComponent<Joystick>();
		}



		public void OnPointerDown(PointerEventData eventData)
		{
			// Sending the press as a drag lets the joystick respond on the first touch rather than
			// after the pointer moves.
			joy.OnDrag(eventData);
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			joy.OnPointerUp(eventData);
		}

		public void OnDrag(PointerEventData eventData)
		{
			joy.OnDrag(eventData);
		}
	}
}
