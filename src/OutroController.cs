/*
 * Trigger for the final area whose Phase, set per instance, picks what happens when the player
 * first enters: opening doors, starting AI tunnels, or stopping the ball and loading an ending
 * scene. Start counts saved friends for the two phases that need that number. OnTriggerEnter runs
 * the phase action once, because activated latches, and it also reacts to objects tagged Friend on
 * every entry. The ending phases schedule StopBallAndFinish and LoadEnding with Invoke, and both
 * methods use the rigidbody stored in r.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class OutroController : MonoBehaviour
{
    public enum Phase
    {
        OpenConveyorAccess,
        OpenFinalDoors,
        Ending1,
        Ending2,
        Ending2BotsLeave,
        CloseConveyorDoor
    }

    public Phase phase;
    public AITunnelController[] affectedAITunnels;
    public Animator megaDoor;
    public ButtonController doorButton;
    public AIBallsController aiBall;
    public GameObject[] lasers;
    /// <summary>
    /// Only filled for OpenFinalDoors and Ending2BotsLeave; in every other phase it stays 0.
    /// </summary>
    private int friendCount = 0;
    public Button endingButton;

    private bool activated;
    private Rigidbody r;

    /// <summary>
    /// Counts Friend entries in the Ending2BotsLeave phase and is never reset.
    /// </summary>
    private int botsLeft;

    private void Start()
    {
        if (phase == Phase.OpenFinalDoors || phase == Phase.Ending2BotsLeave)
        {
            if (SaveController.saveController == null)
                return;

            // Reads the first five worlds of the save data; with no SaveController the early
            // return leaves the count at 0.
            for (int i = 0; i < 5; i++)
            {
                if (SaveController.saveController.saveData.worlds[i].friendSaved)
                    friendCount++;
            }
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (!activated && other.tag == "Player")
        {
            switch (phase)
            {
                case Phase.OpenConveyorAccess:
                    doorButton.activated = true;
                    doorButton.Activated();
                    foreach (AITunnelController t in affectedAITunnels)
                        t.activated = true;
                    break;
                case Phase.OpenFinalDoors:
                    megaDoor.SetTrigger("OpenDoors");
                    doorButton.activated = true;
                    doorButton.Activated();
                    // With 0 to 2 saved friends, this also starts the first tunnel and calls
                    // ActivateLasers(true) on every listed fence; with three or more it skips
                    // both.
                    if (friendCount < 3)
                    {
                        affectedAITunnels[0].activated = true;
                        foreach (GameObject l in lasers)
                            l.GetComponent<LaserFenceController>().ActivateLasers(true);
                    }
                    break;
                case Phase.Ending1:
                    // With no tunnels listed, this trigger ends the game: the ball stops after 0.1
                    // s and "Ending 1" starts loading at 2 s. Otherwise it only starts the first
                    // tunnel.
                    if (affectedAITunnels == null || affectedAITunnels.Length == 0)
                    {
                        r = other.attachedRigidbody;
                        Invoke("StopBallAndFinish", 0.1f);
                        Invoke("LoadEnding", 2.0f);
                    }
                    else
                    {
                        affectedAITunnels[0].activated = true;
                    }
                    break;
                case Phase.Ending2:
                    for (int i = 0; i < affectedAITunnels.Length; i++)
                        affectedAITunnels[i].activated = true;
                    aiBall.GoIn();
                    // Requires the main camera to carry an IntroCameraController.
                    Camera.main.GetComponent<IntroCameraController>().DontTrackBall();
                    r = other.attachedRigidbody;
                    // The ball stops at 2 s and the ending scene starts loading at 3 s.
                    Invoke("StopBallAndFinish", 2.0f);
                    Invoke("LoadEnding", 3.0f);
                    break;
                case Phase.Ending2BotsLeave:
                    break;
                case Phase.CloseConveyorDoor:
                    doorButton.activated = false;
                    doorButton.Activated();
                    break;
            }
            activated = true;
        }

        // This check sits outside the activated latch, so Friend entries are handled even after
        // the phase action has run.
        if (other.tag == "Friend")
        {
            if(phase == Phase.Ending1)
                if (affectedAITunnels == null || affectedAITunnels.Length == 0)
                    Destroy(other.gameObject);

            if(phase == Phase.Ending2BotsLeave )
            {
                botsLeft++;
                // Example: with friendCount 3, the third Friend entry makes botsLeft 3 and closes
                // the door, and each later entry calls Activated with false again. With
                // friendCount 0, the first Friend closes it.
                if (botsLeft >= friendCount)
                {
                    doorButton.activated = false;
                    doorButton.Activated();
                }
            }
        }
    }

    /// <summary>
    /// Uses the rigidbody stored on the player's entry; it freezes the ball before the ending
    /// button's click handlers run.
    /// </summary>
    private void StopBallAndFinish()
    {
        r.isKinematic = true;
        r.velocity = Vector3.zero;
        endingButton.onClick.Invoke();
    }

    private void LoadEnding()
    {
        // Ending1 loads "Ending 1"; every other phase loads "Ending 2".
        if (phase == Phase.Ending1)
            SceneManager.LoadSceneAsync("Ending 1");
        else
            SceneManager.LoadSceneAsync("Ending 2");
    }
}
