/*
 * SetPrevious stores a Selectable. If a controller is attached, SelectPrevious selects it again
 * half a second later through Invoke.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ElementSelected : MonoBehaviour
{
    [HideInInspector]
    public Selectable previousSelected;

    public void SetPrevious(Selectable element)
    {
        previousSelected = element;
    }

    public void SelectPrevious()
    {
        if (SaveController.saveController != null && SaveController.saveController.controllerAttached)
        {
            // The string must match SelectPrev's method name, or the delayed call never runs.
            Invoke("SelectPrev", 0.5f);
        }
    }

    void SelectPrev()
    {
        previousSelected.Select();
    }
}
