/*
 * When no controller is attached, Awake sets navigation to None on every child Selectable,
 * inactive ones included. SelectElement stores the element in lastSelected. When a controller is
 * attached, it clears the EventSystem selection and starts Select. Select waits until that element
 * is active and enabled, then selects it at the end of the frame. Setting dontUse blocks every
 * call to SelectElement.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ElementSelect : MonoBehaviour
{
    [HideInInspector]
    public Selectable lastSelected;

    private void Awake()
    {
        if (SaveController.saveController != null && !SaveController.saveController.controllerAttached)
        {
            Navigation n = new Navigation();

            n.mode = Navigation.Mode.None;

            Selectable[] selectables = GetComponentsInChildren<Selectable>(true);

            foreach (Selectable s in selectables)
            {
                s.navigation = n;
            }
        }
    }

    public void SelectElement(Selectable element)
    {
        if (dontUse)
            return;

        // A null element keeps the earlier lastSelected, so the coroutine selects that one again.
        if (element != null)
        {
            lastSelected = element;
        }

        if (SaveController.saveController != null && SaveController.saveController.controllerAttached)
        {
            EventSystem.current.SetSelectedGameObject(null);
            StartCoroutine(Select());
        }
    }

    IEnumerator Select()
    {
        // This polls once per frame, so an element whose menu is still being switched on is
        // selected once it turns on.
        while (!lastSelected.isActiveAndEnabled)
        {
            yield return null;
        }

        yield return new WaitForEndOfFrame();
        EventSystem.current.SetSelectedGameObject(lastSelected.gameObject);
    }

    public bool dontUse;
}
