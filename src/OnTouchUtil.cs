/*
 * Turns each touch into pointer messages sent to whatever collider the main camera's ray under
 * that finger hits: OnPointerDown when a touch begins, and OnPointerUp when it ends, plus
 * OnPointerUpAsButton if the same object also got the down.
 */
using UnityEngine;

public class OnTouchUtil : MonoBehaviour
{
    private GameObject lastHitObject = null;

    void Update()
    {

        for (int i = 0; i < Input.touchCount; i++)
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.GetTouch(i).position);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit))
            { //hit
                GameObject hitObj = hit.transform.gameObject;

                if (Input.GetTouch(i).phase == TouchPhase.Began)
                {
                    lastHitObject = hitObj;
                    hitObj.SendMessage("OnPointerDown");
                }

                if (Input.GetTouch(i).phase == TouchPhase.Ended)
                {
                    // One field serves every touch, so a second finger beginning elsewhere
                    // replaces the remembered object, and a release on a different object sends no
                    // button message.
                    if (lastHitObject == hitObj)
                        hitObj.SendMessage("OnPointerUpAsButton");
                    hitObj.SendMessage("OnPointerUp");
                    lastHitObject = null;
                }
            }
        }
    }
}
