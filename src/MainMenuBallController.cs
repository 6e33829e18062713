/*
 * Makes the main-menu ball chirp and hop when tapped, but only while the PanelManager has no panel
 * on its stack and no dialog shown.
 */
using UnityEngine;

public class MainMenuBallController : MonoBehaviour {

    public AudioClip[] chirps;
    public float chirpPitch = 1.0f;
    public float upwardForce = 5.0f;
    public PanelManager pm;

    private AudioSource audioFX;
    private Rigidbody rigidBody;

    private void Start (){
        rigidBody = GetComponent<Rigidbody>();
        audioFX = GetComponent<AudioSource>();
        audioFX.pitch = chirpPitch;
    }

    private void OnPointerUpAsButton() {
        if (pm.panelStack.Count > 0 || pm.dialogShown) return;

        Chirp();
        Jump();

    }

    private void Chirp() {
        if (audioFX.isActiveAndEnabled && !audioFX.isPlaying) {

            // Integer Random.Range excludes the maximum, so any index from 0 to Length-1 can be
            // picked; an empty array would throw.
            audioFX.clip = chirps[UnityEngine.Random.Range(0, chirps.Length)];
            audioFX.Play();

        }
    }

    private void Jump() {
        rigidBody.AddForce(Vector3.up * upwardForce, ForceMode.Impulse);
        // Torque on all three axes makes the ball tumble as it rises.
        rigidBody.AddTorque(Vector3.one, ForceMode.Impulse);

        if (audioFX.isActiveAndEnabled && !audioFX.isPlaying) {

            audioFX.clip = chirps[UnityEngine.Random.Range(0, chirps.Length)];
            audioFX.Play();

        }
    }

}
