// Engine stand-in: UnityEngine.EventSystems — EventSystem selection, event data, handler interfaces and ExecuteEvents (plain; draws nothing).

namespace UnityEngine.EventSystems {
	/// <summary>
	/// Keeps which GameObject is selected. Current is the most recently enabled EventSystem among the
	/// enabled ones in the world, so a fresh world has none.
	/// </summary>
	public class EventSystem : MonoBehaviour {
		static int enableCount;

		int enabledOrder;
		GameObject selected;

		public static EventSystem current {
			get {
				EventSystem newest = null;
				foreach (EventSystem eventSystem in FindObjectsOfType<EventSystem>()) {
					if (eventSystem.enabled && (newest == null || eventSystem.enabledOrder > newest.enabledOrder)) {
						newest = eventSystem;
					}
				}
				return newest;
			}
			set {
				if (value != null) {
					value.enabledOrder = ++enableCount;
				}
			}
		}

		/// <summary>Stored only: nothing here moves the selection by keys or axes.</summary>
		public bool sendNavigationEvents { get; set; } = true;

		public GameObject currentSelectedGameObject {
			get { return selected; }
		}

		/// <summary>
		/// Selects the object (null clears the selection) and calls OnSelect on its ISelectHandlers.
		/// Selecting the object already selected does nothing.
		/// </summary>
		public void SetSelectedGameObject(GameObject selected) {
			if (selected == this.selected) {
				return;
			}
			this.selected = selected;
			if (selected != null) {
				ExecuteEvents.Execute(selected, new BaseEventData(this), ExecuteEvents.selectHandler);
			}
		}

		void OnEnable() {
			current = this;
		}
	}

	public class BaseEventData {
		public BaseEventData(EventSystem eventSystem) {
		}
	}

	public class PointerEventData : BaseEventData {
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) {
		}

		/// <summary>Screen position of the pointer, in pixels.</summary>
		public Vector2 position { get; set; }
	}

	public interface IEventSystemHandler {
	}

	public interface ISelectHandler : IEventSystemHandler {
		void OnSelect(BaseEventData eventData);
	}

	public interface IPointerDownHandler : IEventSystemHandler {
		void OnPointerDown(PointerEventData eventData);
	}

	public interface IPointerUpHandler : IEventSystemHandler {
		void OnPointerUp(PointerEventData eventData);
	}

	public interface IDragHandler : IEventSystemHandler {
		void OnDrag(PointerEventData eventData);
	}

	public static class ExecuteEvents {
		public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

		public static EventFunction<ISelectHandler> selectHandler { get; } =
			(handler, eventData) => handler.OnSelect(eventData);

		public static EventFunction<IPointerDownHandler> pointerDownHandler { get; } =
			(handler, eventData) => handler.OnPointerDown((PointerEventData)eventData);

		public static EventFunction<IPointerUpHandler> pointerUpHandler { get; } =
			(handler, eventData) => handler.OnPointerUp((PointerEventData)eventData);

		public static EventFunction<IDragHandler> dragHandler { get; } =
			(handler, eventData) => handler.OnDrag((PointerEventData)eventData);

		/// <summary>
		/// Calls the function on every component of the target that implements T, skipping disabled
		/// behaviours; an inactive target gets nothing. Returns whether any component handled it.
		/// </summary>
		public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler {
			if (target == null || !target.activeInHierarchy) {
				return false;
			}
			bool handled = false;
			foreach (Component component in target.GetComponents<Component>()) {
				if (!(component is T handler)) {
					continue;
				}
				Behaviour behaviour = component as Behaviour;
				if (behaviour != null && !behaviour.enabled) {
					continue;
				}
				functor(handler, eventData);
				handled = true;
			}
			return handled;
		}
	}
}
