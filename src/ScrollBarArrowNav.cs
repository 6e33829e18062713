using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// When using a controller to scroll between levels, this component moves the item selector indicator to the selected level item.
/// Must be attached to the same gameobject containing the scroll rect component.
/// </summary>
public class ScrollBarArrowNav : MonoBehaviour {

    /// <summary>
    /// Private scrollbar.
    /// </summary>
    private Scrollbar itemScrollbar;

    /// <summary>
    /// Scrollbar start value.
    /// </summary>
    private float startValue;

    /// <summary>
    /// Scrollbar target value.
    /// </summary>
    private float targetValue;

    /// <summary>
    /// How much the next item will appear off center.
    /// </summary>
    [Range(0f,1f)]
    public float offset = 0.1f;

    /// <summary>
    /// How fast to move the indicator.
    /// </summary>
    private float transitionSpeed = 3f;

    /// <summary>
    /// Starting value.
    /// </summary>
    private float startTime = 1f;

    /// <summary>
    /// Get reference of the scroll rect component.
    /// </summary>
    void Start () {
        // The ScrollRect must have a horizontal scrollbar, because Update and Move read its value.
        itemScrollbar = GetComponent<ScrollRect>().horizontalScrollbar;
    }

    /// <summary>
    /// Moves the indicator.
    /// </summary>
    /// <param name="target"></param>
    public void Move(float target)
    {
        startValue = itemScrollbar.value;
        // Offset scales the target outward. For example, with target 0.5 and offset 0.1 the result
        // is 0.55, so later items sit further off center. Targets above about 0.91 exceed the
        // scrollbar's 0 to 1 range and are clamped by the scrollbar.
        targetValue = target + (target * offset);
        startTime = Time.time;
    }


    /// <summary>
    /// Every frame the controller will change if needed.
    /// </summary>
    void Update () {

        // Run behavior if a controller is being used and front end is enabled.
        if (SaveController.saveController == null || !SaveController.saveController.controllerAttached)
        {
            // Scrolling is only animated while a controller is attached.
            return;
        }

        //If current item is not the target value
        if (itemScrollbar.value != targetValue)
        {
            //Change the value over time
            float newValue = Mathf.Lerp(startValue, targetValue, (Time.time - startTime) * transitionSpeed);
            //If the speed change is small enough, match the value to draw the final position
            if (Mathf.Abs(newValue - targetValue) < 0.001f)
            {
                // The value snaps to the target near the end, so the exact float comparison above
                // can stop the animation.
                newValue = targetValue;
            }
            //Replace the indicator position
            itemScrollbar.value = newValue;
        }
    }
}
