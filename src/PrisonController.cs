/*
 * Prison that opens on the player's first touch: it plays its animation and sound, calls
 * ActivateLasers(false) on the fence and starts the listed AI tunnels. If the save data shows the
 * current world's friend already saved, Start opens it at load without sound or tunnels. activated
 * makes either path run only once.
 */
using UnityEngine;

public class PrisonController : MonoBehaviour
{
    public LaserFenceController lasers;
    public AITunnelController[] aiTunnels;

    private bool activated;
    private AudioSource audioFX;
    private Animation anim;

    // Use this for initialization
    private void Start()
    {
        audioFX = GetComponent<AudioSource>();
        anim = GetComponent<Animation>();

        if (SaveController.saveController != null && SaveController.saveController.saveData.worlds[SettingsData.worldID].friendSaved)
        {
            anim.Play();
            lasers.ActivateLasers(false);
            activated = true;
        }
    }

    private void OnCollisionEnter(Collision col)
    {
        if (!activated && col.gameObject.CompareTag("Player"))
        {
            audioFX.Play();
            anim.Play();
            lasers.ActivateLasers(false);
            foreach (AITunnelController t in aiTunnels)
                t.activated = true;

            activated = true;
        }
    }
}
