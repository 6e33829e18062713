/*
 * Pushes whatever rests on the pipe along the pipe's negative right axis with force 5, at most
 * once every 0.2 s while contact lasts.
 */
using UnityEngine;

public class PipeController : MonoBehaviour
{

    private Rigidbody r;
    private bool move;

    private void OnCollisionStay(Collision collision)
    {
        // Only the latest touching body is kept, and that body alone gets the next push.
        r = collision.gameObject.GetComponent<Rigidbody>();

        if (!move)
        {
            Invoke("MoveObject", 0.2f);
            move = true;
        }
    }

    private void MoveObject()
    {
        if (r != null)
        {
            r.AddForce(transform.right * -5);
        }
        move = false;
    }
}
