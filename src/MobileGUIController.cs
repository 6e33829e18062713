using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class MobileGUIController : MonoBehaviour
{
    public enum Arrow
    {
        ArrowUp,
        ArrowDown,
        ArrowLeft,
        ArrowRight
    }
    public Arrow arrow;
    public bool jumpKey;

    Button button;

    /// <summary>
    /// Tracks whether this control is held, for the touch failsafe in Update.
    /// </summary>
    bool currentState;

    public void OnPress(bool state)
    {
        currentState = state;

        // A jump button ignores its arrow setting.
        if (jumpKey)
        {
            BallController.jump = state;
        }
        else
        {


        switch (arrow)
        {
            case Arrow.ArrowUp:
                    BallController.up = state;
                break;
            case Arrow.ArrowDown:
                    BallController.down = state;
                break;
            case Arrow.ArrowLeft:
                    BallController.left = state;
                break;
            case Arrow.ArrowRight:
                    BallController.right = state;
                break;
        }
        }
    }

    void Start()
    {
        button = GetComponent<Button>();
    }

    /// <summary>
    /// Entering the button counts as a press, so a finger sliding onto it presses it without
    /// lifting.
    /// </summary>
    public void PointerEnter()
    {
        // Sends pointer-down straight to the Button so it also shows its pressed state.
        ExecuteEvents.pointerDownHandler.Invoke(button, new PointerEventData(EventSystem.current));
        OnPress(true);
    }

    public void PointerExit()
    {
        ExecuteEvents.pointerUpHandler.Invoke(button, new PointerEventData(EventSystem.current));
        OnPress(false);
    }

    private void Update()
    {
        // Make sure that the button is not active after we stop touching the button.
        // This is a failsafe.
        // ( Dragging from a button and releasing while not on that button would not trigger the Up event because it is only checking IF we're CURRENTLY touching )
        if (!Application.isEditor)
        { 
            // Skipped in the editor, where touchCount stays zero while the mouse is used and would
            // release every press at once.
            if (currentState && Input.touchCount == 0)
            {
                PointerExit();
            }
        }
    }
}
