/*
 * Plays the checkpoint effect on the parent's Animator and AudioSource when something enters the
 * trigger. When the player-tagged ball leaves the trigger, it registers this object as the ball's
 * checkpoint. Both do nothing once the ball has finished.
 */
using UnityEngine;

public class CheckpointController : MonoBehaviour{

    Animator checkpointAnimator;
    BallController ballController;
    AudioSource audioSource;

    void Start(){
        checkpointAnimator = transform.parent.GetComponent<Animator>();
        // Takes the first active BallController found, so the scene is expected to hold one ball.
        ballController = FindObjectOfType<BallController>();
        audioSource = transform.parent.GetComponent<AudioSource>();
    }

    void OnTriggerEnter(Collider col)
    {
        // No check on tag, so any collider entering plays the effect; only the ball sets the
        // checkpoint.
        if(!ballController.finished)
        {
            checkpointAnimator.SetTrigger("Activate");
            audioSource.Play();
        }
    }

    void OnTriggerExit(Collider col)
    {
        if(!ballController.finished && col.gameObject.tag.Equals("Player"))
        {
            checkpointAnimator.SetTrigger("Active");
            // The checkpoint is recorded on exit, once the ball has passed through, not on entry.
            ballController.SetCheckpoint(transform.gameObject);
        }
    }
}
