using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Component for the the level items that will trigger the item selector movement.
/// </summary>
public class ScrollRectArrowNav : MonoBehaviour, ISelectHandler {

    /// <summary>
    /// Reference for the scrollbar navigation component.
    /// </summary>
    private ScrollBarArrowNav scrollBarNav;

    /// <summary>
    /// Total amount of items.
    /// </summary>
    private float totalItems;

    /// <summary>
    /// Final value for the scrollbar.
    /// </summary>
    private float targetValue;

    /// <summary>
    /// Initialize the value based on the visible item.
    /// </summary>
    void Awake()
    {
        // The item must be a grandchild of the ScrollBarArrowNav object, with the item list as its
        // parent.
        scrollBarNav = transform.parent.parent.GetComponent<ScrollBarArrowNav>();
        totalItems = transform.parent.childCount;
        // Each item's GameObject name must be a number. For example, item "2" in a list of 5 gives
        // a target of 0.4.
        float value = float.Parse(gameObject.name);
        targetValue = value / totalItems; //World's id / Total worlds
    }

    /// <summary>
    /// Execute script when component is selected via controller or keyboard.
    /// </summary>
    /// <param name="eventData">Base component data. Not used.</param>
    public void OnSelect(BaseEventData eventData)
    {
        scrollBarNav.Move(targetValue);
    }
}
