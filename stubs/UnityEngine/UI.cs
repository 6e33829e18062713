// Engine stand-in: UnityEngine.UI widgets (Text, Image, Selectable, Button, Toggle, Slider, Scrollbar, ScrollRect) and UnityEngine.CanvasGroup (plain; draws nothing).
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
	/// <summary>Base of the drawn widgets: holds their tint.</summary>
	public class Graphic : MonoBehaviour {
		public Color color { get; set; } = Color.white;
	}

	public class Text : Graphic {
		public string text { get; set; } = "";
	}

	public class Image : Graphic {
		public Sprite sprite { get; set; }
	}

	/// <summary>How a selectable is reached by keyboard or gamepad navigation. Stored only.</summary>
	public struct Navigation {
		public enum Mode {
			None,
			Horizontal,
			Vertical,
			Automatic,
			Explicit
		}

		public Mode mode { get; set; }
	}

	/// <summary>
	/// A widget that can be selected and pressed. It keeps interactable and navigation as given, and
	/// whether a pointer is held down on it.
	/// </summary>
	public class Selectable : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {
		public bool interactable { get; set; } = true;

		public Navigation navigation { get; set; } = new Navigation { mode = Navigation.Mode.Automatic };

		/// <summary>True between a pointer down (while interactable) and the next pointer up.</summary>
		public bool isPointerDown { get; private set; }

		/// <summary>Makes this the current EventSystem's selected object; without an EventSystem nothing happens.</summary>
		public void Select() {
			EventSystem eventSystem = EventSystem.current;
			if (eventSystem != null) {
				eventSystem.SetSelectedGameObject(gameObject);
			}
		}

		public void OnPointerDown(PointerEventData eventData) {
			if (interactable) {
				isPointerDown = true;
			}
		}

		public void OnPointerUp(PointerEventData eventData) {
			isPointerDown = false;
		}
	}

	public class Button : Selectable {
		public class ButtonClickedEvent : UnityEvent {
		}

		/// <summary>Listeners run only when something calls onClick.Invoke().</summary>
		public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
	}

	public class Toggle : Selectable {
		public bool isOn { get; set; } = true;
	}

	public class Slider : Selectable {
		public float value { get; set; }
	}

	public class Scrollbar : Selectable {
		float current;

		/// <summary>Kept within 0..1: values outside are clamped.</summary>
		public float value {
			get { return current; }
			set { current = value < 0f ? 0f : (value > 1f ? 1f : value); }
		}
	}

	public class ScrollRect : MonoBehaviour {
		public Scrollbar horizontalScrollbar { get; set; }
	}
}

namespace UnityEngine {
	/// <summary>Fade and interactable switch for a group of widgets. Stored only.</summary>
	public class CanvasGroup : Behaviour {
		public float alpha { get; set; } = 1f;

		public bool interactable { get; set; } = true;
	}
}
