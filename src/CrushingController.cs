/*
 * Tells a pusher or smasher, found among the parent's children, whether the player is inside this
 * trigger. It sets that mechanism's touchingBase flag on enter and clears it on exit. The
 * mechanism field chooses which of the two is looked up in Start and written afterwards.
 */
using UnityEngine;

public class CrushingController : MonoBehaviour {

    public enum Mechanism { Pusher, Smasher }
    public Mechanism mechanism;
    PusherController pusher;
    SmasherController smasher;


	void Start () {
        switch (mechanism)
        {
            case Mechanism.Pusher:
                // GetComponentInChildren searches the parent itself and all its descendants,
                // including this object's siblings, and uses the first match.
                pusher = transform.parent.GetComponentInChildren<PusherController>();
                break;
            case Mechanism.Smasher:
                smasher = transform.parent.GetComponentInChildren<SmasherController>();
                break;
        }
    }

    /// <summary>
    /// pusher or smasher is null for the mechanism not chosen, so mechanism must not change after
    /// Start.
    /// </summary>
    void OnTriggerEnter(Collider collider)
    {
        if (collider.gameObject.tag.Equals("Player"))
        {
            switch (mechanism)
            {
                case Mechanism.Pusher:
                    // Entries and exits are not counted, so one player-tagged collider leaving
                    // clears the flag even if another is still inside.
                    pusher.touchingBase = true;
                    break;
                case Mechanism.Smasher:
                    smasher.touchingBase = true;
                    break;
            }
        }
    }

    void OnTriggerExit(Collider collider)
    {
        if (collider.gameObject.tag.Equals("Player"))
        {
            switch (mechanism)
            {
                case Mechanism.Pusher:
                    pusher.touchingBase = false;
                    break;
                case Mechanism.Smasher:
                    smasher.touchingBase = false;
                    break;
            }
        }
    }
}
