/*
 * Piston segment that extends extendLength along its forward axis and collapses back, pausing
 * extendDelay and collapseDelay at the ends. It rescales the child cylinder each step to span the
 * gap to the base. While extending it pushes the player with force; while collapsing it fails the
 * player when touchingBase, set from outside this class, is true. Without a button it starts after
 * startDelay; with one, ButtonTransfer (before Start) and ButtonPressed control it. stop only
 * requests a halt, while stopped freezes FixedUpdate and is set when the piston reaches its rest
 * end.
 */
using UnityEngine;

public class PusherController : MonoBehaviour
{

    public bool initialyExtended;
    public float extendLength = 1;
    public float force = 3.0f, extendSpeed = 1.5f, extendDelay = 2.0f;
    public float collapseSpeed = 0.5f, collapseDelay = 2.0f;
    public float startDelay;
    public AudioClip stopSound;
    public AudioClip movementSound;

    /// <summary>
    /// Means the button is off. The piston keeps moving until Move reaches its rest end and sets
    /// stopped.
    /// </summary>
    private bool stop = true;
    private bool collapse;
    private bool stopped = true;
    /// <summary>
    /// ButtonTransfer clears this after its first ButtonPressed call, so only later presses clear
    /// stopped.
    /// </summary>
    private bool firstPass = true;

    [HideInInspector]
    public bool touchingBase;

    private Vector3 initialPos, endPos;
    private float startTime, journeyLength;
    private Transform cylinder, cylinderBase;
    private AudioSource audioFX;
    private MeshRenderer indicator, glow;
    private Color colorOn, colorOff;
    private bool hasButton;

    // Use this for initialization
    private void Start()
    {
        initialPos = transform.position;
        // Both endpoints are fixed in world space at Start.
        endPos = initialPos + transform.forward * extendLength;
        journeyLength = Vector3.Distance(initialPos, endPos);

        cylinder = transform.GetChild(0);
        // The base is the parent's second child; the button indicator is the third and is hidden
        // when there is no button.
        cylinderBase = transform.parent.GetChild(1);
        audioFX = GetComponent<AudioSource>();

        if (!hasButton)
        {
            transform.parent.GetChild(2).gameObject.SetActive(false);
            Invoke("Activate", startDelay);
        }

        if (initialyExtended)
        {
            transform.position = endPos;
            Vector3 distance = cylinderBase.position - cylinder.position;
            // The cylinder's depth is three times the base-to-cylinder distance, the same rule
            // Move applies each step.
            cylinder.localScale = new Vector3(cylinder.localScale.x, cylinder.localScale.y, distance.magnitude * 3);
            // An initially extended piston collapses first, and the extended position is its rest
            // end.
            collapse = true;
        }
    }

    //Starts the whole cycle
    private void Activate()
    {
        startTime = Time.time;
        stop = false;
        stopped = false;
    }

    //Retrives the button's data
    public void ButtonTransfer(Transfer t)
    {
        audioFX = GetComponent<AudioSource>();
        indicator = transform.parent.GetChild(2).GetComponent<MeshRenderer>();
        indicator.material = t.symbolMaterial;
        glow = indicator.transform.GetChild(0).GetComponent<MeshRenderer>();
        glow.material.color = t.glowColor;
        colorOn = t.colorOn;
        colorOff = t.colorOff;

        ButtonPressed(t.activated);

        firstPass = false;
        // Sets stopped straight from the button state, so an off button leaves the piston frozen
        // where it is.
        stopped = !t.activated;

        hasButton = true;
    }

    //Updates the visual status of the button
    public void ButtonPressed(bool activated)
    {
        // Turning off only requests a halt.
        stop = !activated;

        if (!firstPass)
            stopped = false;

        if (activated)
        {
            indicator.material.color = colorOn;
            glow.enabled = true;

            // A piston that rests retracted always extends next after being switched on.
            if (!initialyExtended)
                collapse = false;

            // Move measures each leg from this time, starting from the leg's fixed start point.
            startTime = Time.time;

        }
        else
        {
            indicator.material.color = colorOff;
            glow.enabled = false;

            if (audioFX.isPlaying)
            {
                audioFX.pitch = 1;
                audioFX.loop = false;
                audioFX.clip = stopSound;
                audioFX.Play();
            }
        }
    }

    //Pushes the player towards a direction when it's extending
    private void OnCollisionStay(Collision collision)
    {
        if (stop)
            return;

        // Only the extending leg pushes, and only while the button is on.
        if (!collapse && collision.gameObject.tag.Equals("Player"))
        {
            collision.gameObject.GetComponent<Rigidbody>().AddForce(transform.forward * force);
        }
    }

    //Fails the player when it's falling and something else is colliding with the trigger at the base
    private void OnTriggerStay(Collider collider)
    {
        // A fail needs all four conditions: collapsing, not frozen, touchingBase set and the
        // player in the trigger. A finished ball is left alone.
        if (collapse && !stopped && touchingBase && collider.gameObject.tag.Equals("Player"))
        {
            BallController ballController = collider.gameObject.GetComponent<BallController>();

            if (ballController.finished)
                return;

            ballController.fail = true;
        }
    }

    private void FixedUpdate()
    {
        if (!stopped && Time.time > startTime)
        {
            Move();
        }
    }

    //Moves and collapses/extends the segment
    private void Move()
    {
        float distCovered = 0;

        if (collapse) //Collapsing
        {
            if (!audioFX.isPlaying || audioFX.clip == stopSound)
            {
                audioFX.clip = movementSound;
                // Pitch example: collapseSpeed 0.5 gives -(-0.1 + 1) = -0.9, so the clip plays
                // backwards; extendSpeed 1.5 gives exactly 1 going out.
                audioFX.pitch = -((collapseSpeed - 1.5f) * 0.1f + 1);
                audioFX.loop = true;
                audioFX.Play();
            }

            // The Lerp runs between the fixed ends, so motion is linear. For example,
            // collapseSpeed 0.5 with extendLength 1 makes the leg take 2 s.
            distCovered = (Time.time - startTime) * collapseSpeed;
            float fracJourney = distCovered / journeyLength;
            transform.position = Vector3.Lerp(endPos, initialPos, fracJourney);

            if (Vector3.Distance(transform.position, initialPos) < 0.01f)
            {
                audioFX.loop = false;
                audioFX.clip = stopSound;
                audioFX.pitch = 1;
                audioFX.Play();
                collapse = false;

                // A piston that rests retracted halts here once its button is off; otherwise the
                // next extension waits extendDelay.
                if (!initialyExtended && stop)
                {
                    stopped = true;
                    return;
                }

                startTime = Time.time + extendDelay;
            }

        }
        else //Extending
        {
            if (!audioFX.isPlaying || audioFX.clip == stopSound)
            {
                audioFX.loop = true;
                audioFX.clip = movementSound;
                audioFX.pitch = ((extendSpeed - 1.5f) * 0.1f + 1);
                audioFX.Play();
            }

            distCovered = (Time.time - startTime) * extendSpeed;
            float fracJourney = distCovered / journeyLength;
            transform.position = Vector3.Lerp(initialPos, endPos, fracJourney);

            if (Vector3.Distance(transform.position, endPos) < 0.01f)
            {
                audioFX.loop = false;
                audioFX.clip = stopSound;
                audioFX.pitch = 1;
                audioFX.Play();
                collapse = true;

                // An initially extended piston does the mirror check and halts at full extension
                // when its button is off.
                if (initialyExtended && stop)
                {
                    stopped = true;
                    return;
                }

                startTime = Time.time + collapseDelay;
            }
        }

        //Gets the distance between the base and the culinder, in order to scale it.
        Vector3 difference = cylinderBase.position - cylinder.position;
        // This runs on every moving step, including the step on which a leg ends.
        cylinder.localScale = new Vector3(cylinder.localScale.x, cylinder.localScale.y, difference.magnitude * 3);
    }
}
