/*
 * Starts one intro AI when the player first enters this trigger. Hedrie or Ellie is hidden at
 * Start and then shown and given physics on entry. For Bots, a chain of Invoke calls runs instead:
 * the balls go in and the first tunnel starts after 2 s, the second tunnel starts 1 s later, and
 * the doors close 2 s after that.
 */
using UnityEngine;

public class IntroActivateAI : MonoBehaviour
{
    public AffectedAI affectedAI;

    public enum AffectedAI
    {
        Hedrie,
        Ellie,
        Bots
    }

    public Rigidbody hedrieRigidbody;
    public Rigidbody ellieRigidbody;

    public AITunnelController ballsTunnel;
    public AITunnelController ballsTunnel2;
    public AIBallsController[] aiBalls;
    public Animator ballsDoors;

    bool activated;

    /// <summary>
    /// For Bots, this does nothing, so those objects stay as the scene set them up.
    /// </summary>
    void Start()
    {
        switch (affectedAI)
        {
            case AffectedAI.Hedrie:
                hedrieRigidbody.gameObject.SetActive(false);
                break;

            case AffectedAI.Ellie:
                ellieRigidbody.gameObject.SetActive(false);
                break;
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        // The flag makes the trigger fire once; it is never cleared, so later entries are ignored.
        if (activated)
        {
            return;
        }

        if (other.gameObject.CompareTag("Player"))
        {
            activated = true;

            switch (affectedAI)
            {
                case AffectedAI.Hedrie:
                    hedrieRigidbody.gameObject.SetActive(true);
                    // The body needs isKinematic off so physics moves it; WakeUp makes sure it
                    // does not stay asleep after being reactivated.
                    hedrieRigidbody.isKinematic = false;
                    hedrieRigidbody.WakeUp();
                    break;

                case AffectedAI.Ellie:
                    ellieRigidbody.gameObject.SetActive(true);
                    ellieRigidbody.isKinematic = false;
                    ellieRigidbody.WakeUp();
                    break;

                default:
                    // Bots is the only value that reaches this branch. The delays chain, so
                    // CloseDoors runs about 5 s after the player entered.
                    Invoke("ActivateTunnels", 2);
                    break;
            }
        }
    }

    void ActivateTunnels()
    {
        foreach (AIBallsController ball in aiBalls)
        {
            ball.GoIn();
        }

        ballsTunnel.activated = true;

        Invoke("ActivateTunnel2", 1f);
    }

    void ActivateTunnel2()
    {
        ballsTunnel2.activated = true;
        Invoke("CloseDoors", 2);
    }

    void CloseDoors()
    {
        ballsDoors.SetTrigger("CloseDoors");
    }
}
