/*
 * Collectible that spins and bobs, reports itself once to the player's BallController when
 * touched, then fades out and destroys itself after its sound ends. Start caches the player, the
 * audio source, the renderer's material and the child projector shadow, and FixedUpdate uses all
 * of them afterwards.
 */
using UnityEngine;
using UnityEngine.Audio;

public class PickupController : MonoBehaviour
{

    public int rotationSpeed = 50;

    public enum PickupType{
        Gem,
        PuzzlePiece
    }

    public PickupType pickupType;

    /// <summary>
    /// +1 moves the pickup along its local forward and -1 moves it back.
    /// </summary>
    private int multiplier = 1;
    private BallController ballController;
    private Vector3 initialPos;
    private AudioSource audioFX;
    private Material material;
    private bool pickedUP;
    private float timeLeft;
    public ParticleSystem particleEffect;
    private Projector shadow;

    // Use this for initialization
    private void Start()
    {
        ballController = GameObject.FindGameObjectWithTag("Player").GetComponent<BallController>();
        audioFX = GetComponent<AudioSource>();
        material = GetComponent<Renderer>().material;
        shadow = GetComponentInChildren<Projector>();
        initialPos = transform.position;
    }

    //When the player gets into the pickup, it turns transparent, and activates the particle effect
    private void OnTriggerEnter(Collider other)
    {
        // pickedUP latches so the pickup counts once; nothing is collected after the ball has
        // finished.
        if (!pickedUP && !ballController.finished && other.tag == "Player")
        {
            if (pickupType == PickupType.Gem)
                ballController.GemCollected();
            else
                ballController.PuzzlePieceCollected();

            audioFX.Play();
            particleEffect.transform.position = transform.position;
            particleEffect.Play();
            pickedUP = true;
        }
    }

    //Handles the movement / rotation of the pickup object
    private void FixedUpdate()
    {

        transform.Rotate(Vector3.forward * Time.deltaTime * rotationSpeed);

        // Each step moves 0.1 × deltaTime, so the pickup drifts out until it is more than 0.5 from
        // its start, then comes back until it is within 0.05.
        if (multiplier == 1 && Vector3.Distance(transform.position, initialPos) > 0.5f)
            multiplier = -1;

        if (multiplier == -1 && Vector3.Distance(transform.position, initialPos) <= 0.05f)
            multiplier = 1;

        transform.Translate(Vector3.forward * Time.deltaTime * multiplier * .1f);

        if (pickedUP)
        {
            if (material != null)
            {
                Color color = material.color;
                float startAlpha = color.a;

                // timeLeft is both the elapsed time and the Lerp fraction, and startAlpha is
                // re-read every step. Example: at timeLeft 0.5 an alpha of 1 becomes 0.5, and the
                // next step lerps down from there. Lerp clamps once timeLeft reaches 1, so alpha
                // hits 0 after about a second even though this branch runs until 2.
                if (timeLeft <= 2)
                {
                    color.a = Mathf.Lerp(startAlpha, 0.0f, timeLeft);
                    material.color = color;
                    timeLeft += Time.deltaTime;
                    shadow.farClipPlane = Mathf.Lerp(shadow.farClipPlane, 0, timeLeft);
                }
            }

            // Destruction waits for alpha to be exactly 0 and for the pickup sound to stop, so the
            // sound isn't cut off.
            if (material.color.a == 0 && !audioFX.isPlaying)
            {
                Destroy(gameObject);
            }
        }

    }
}
