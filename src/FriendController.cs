/*
 * Animates a friend that chirps and hops at random intervals of three to six seconds after it
 * starts. Touching a floor-tagged object sends it back to its spawn point. Once scanned is true,
 * the chirp and hop loops stop rescheduling themselves and floor contact no longer resets it.
 * FriendBye plays a farewell clip and works even before Start has run.
 */
using UnityEngine;

public class FriendController : MonoBehaviour {

    public AudioClip[] chirps;
    public AudioClip friendReset;
    public AudioClip friendBye;
    public float chirpPitch = 1f;

    [HideInInspector]
    public bool scanned;

    Vector3 spawnPosition;
    Rigidbody rigidBody;
    AudioSource audioFX;

    void Start () {
        spawnPosition = this.transform.position;
        rigidBody = this.GetComponent<Rigidbody>();
        audioFX = GetComponent<AudioSource>();
        audioFX.pitch = chirpPitch;
        // The first chirp comes after 3 s and the first hop after 6 s; each then reschedules
        // itself.
        Invoke("Chirp", 3f);
        Invoke("Jump", 6f);
    }

    void OnCollisionEnter(Collision col)
    {
        if(!scanned && col.gameObject.CompareTag("Floor"))
        {
            ResetFriend();
        }

    }

    public void ResetFriend()
    {
        audioFX.Stop();
        audioFX.clip = friendReset;
        audioFX.Play();
        // Clears velocity and spin so the friend does not keep the motion from its fall.
        rigidBody.velocity = Vector3.zero;
        rigidBody.angularVelocity = Vector3.zero;
        this.transform.position = spawnPosition;
    }

    void Chirp()
    {
        if(!scanned)
        {
            if (audioFX.isActiveAndEnabled && !audioFX.isPlaying)
            {
                audioFX.clip = chirps[Random.Range(0, chirps.Length)];
                audioFX.Play();
            }
            // With floats, Random.Range includes both ends, so the next chirp comes 3 to 6 s
            // later. A chirp skipped because audio was busy still reschedules.
            Invoke("Chirp", Random.Range(3f,6f));
        }
    }

    void Jump()
    {
        if (!scanned)
        {
            // A small upward impulse plus a spin about the (1,1,1) axis.
            rigidBody.AddForce(Vector3.up * 0.02f, ForceMode.Impulse);
            rigidBody.AddTorque(Vector3.one, ForceMode.Impulse);
            if (audioFX.isActiveAndEnabled && !audioFX.isPlaying)
            {
                audioFX.clip = chirps[Random.Range(0, chirps.Length)];
                audioFX.Play();
            }
            Invoke("Jump", Random.Range(3f, 6f));
        }
    }

    public void FriendBye()
    {
        // Fetches the AudioSource here too, in case Start has not yet set it.
        if(audioFX == null)
        {
            audioFX = GetComponent<AudioSource>();
        }

        audioFX.Stop();
        audioFX.clip = friendBye;
        audioFX.Play();
    }
}
