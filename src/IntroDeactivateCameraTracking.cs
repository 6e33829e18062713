/*
 * The first time a Player-tagged collider enters this trigger, the main camera's intro controller
 * stops following the ball; later entries do nothing.
 */
using UnityEngine;

public class IntroDeactivateCameraTracking : MonoBehaviour
{
    bool done;

    private void OnTriggerEnter(Collider col)
    {
        if (!done)
        {
            if (col.gameObject.CompareTag("Player"))
            {
                IntroCameraController introCameraController = Camera.main.gameObject.GetComponent<IntroCameraController>();
                introCameraController.DontTrackBall();
                done = true;
            }
        }
    }
}
