/*
 * Moves a piston along its forward axis between its start position and a point extendLength away.
 * It stretches cylinder child 0 toward the base at the parent's child 1 and fails the ball on
 * contact. Without a button it starts by itself after startDelay; with one, ButtonTransfer must
 * run before Start so that hasButton suppresses the automatic start. FixedUpdate calls Move
 * whenever the piston is not stopped and the current wait has passed. Move alternates direction,
 * sounds and waits.
 */
using UnityEngine;

public class SmasherController : MonoBehaviour
{
    public bool initialyExtended;
    public float startDelay;

    public AudioClip stopSound;
    public AudioClip movementSound;

    [HideInInspector]
    public bool touchingBase;

    public float extendSpeed = 1.5f;
    public float extendDelay = 2f;
    public float collapseSpeed = 0.5f;
    public float collapseDelay = 2f;
    public float extendLength = 1f;

    private bool collapse = false;
    private Vector3 initialPos, endPos;
    private float startTime, journeyLength;

    private Transform cylinder, cylinderBase;
    private AudioSource audioFX;

    private MeshRenderer indicator, glow;
    private Color colorOn, colorOff;

    private bool stop = true, stopped = true, firstPass = true, hasButton = false;

    void Start()
    {
        initialPos = transform.position;
        endPos = initialPos + transform.forward * extendLength;
        journeyLength = Vector3.Distance(initialPos, endPos);

        cylinder = transform.GetChild(0);
        cylinderBase = transform.parent.GetChild(1);

        audioFX = GetComponent<AudioSource>();

        // The parent's child 2 is the button indicator, hidden when no button controls this
        // piston.
        if(!hasButton)
        {
            transform.parent.GetChild(2).gameObject.SetActive(false);
            Invoke("Activate", startDelay);
        }

        if(initialyExtended)
        {
            transform.position = endPos;
            Vector3 dirCylinder = cylinderBase.position - cylinder.position;
            // The cylinder's z scale is kept at three times its distance to the base, here and
            // after every Move.
            cylinder.localScale = new Vector3(1, 1, dirCylinder.magnitude * 3f);
            collapse = true;
        }
    }

    void Activate()
    {
        startTime = Time.time;

        stop = false;
        stopped = false;
    }

    void OnCollisionStay(Collision collision)
    {
        // Crushing requires the piston to be retracting and moving while touchingBase, which is
        // set outside this class, is true.
        if(collapse && !stopped && touchingBase && collision.gameObject.tag.Equals("Player"))
        {
            BallController ball = collision.gameObject.GetComponent<BallController>();

            if(ball.finished)
                return;

            ball.fail = true;
        }
    }

    void OnTriggerEnter(Collider collider)
    {
        if(collider.gameObject.tag.Equals("Player"))
        {
            BallController ball = collider.gameObject.GetComponent<BallController>();

            if(ball.finished)
                return;

            ball.fail = true;
        }
    }

    public void ButtonTransfer(Transfer t)
    {
        // Fetches its own references because this can run before Start.
        audioFX = GetComponent<AudioSource>();
        indicator = transform.parent.GetChild(2).GetComponent<MeshRenderer>();

        indicator.material = t.symbolMaterial;
        glow = indicator.transform.GetChild(0).GetComponent<MeshRenderer>();
        glow.material.color = t.glowColor;
        colorOn = t.colorOn;
        colorOff = t.colorOff;

        ButtonPressed(t.activated);

        firstPass = false;
        stopped = !t.activated;
        hasButton = true;
    }

    public void ButtonPressed(bool activated)
    {
        // stop only decides whether the piston halts the next time it reaches its rest position:
        // the start position, or the end position when initially extended. It never freezes the
        // piston mid-path. During ButtonTransfer, firstPass leaves stopped alone, and the caller
        // sets it afterwards.
        stop = !activated;

        if(!firstPass)
            stopped = false;

        if(activated)
        {
            indicator.material.color = colorOn;
            glow.enabled = true;
            if(!initialyExtended)
                collapse = false;
            startTime = Time.time;
        }
        else
        {
            indicator.material.color = colorOff;
            glow.enabled = false;

            if(audioFX.isPlaying)
            {
                audioFX.pitch = 1f;
                audioFX.loop = false;
                audioFX.clip = stopSound;
                audioFX.Play();
            }
        }
    }

    void FixedUpdate()
    {
        if(!stopped && Time.time > startTime)
            Move();
    }

    void Move()
    {
        float distCovered = 0f;

        if(collapse)
        {
            if(!audioFX.isPlaying || audioFX.clip == stopSound)
            {
                audioFX.loop = true;
                audioFX.clip = movementSound;
                // A negative pitch plays the movement clip backwards while retracting;
                // collapseSpeed 0.5 gives -0.9.
                audioFX.pitch = -((collapseSpeed - 1.5f) * 0.1f + 1f); 
                audioFX.Play();
            }

            distCovered = (Time.time - startTime) * collapseSpeed;
            float fracJourney = distCovered / journeyLength;
            transform.position = Vector3.Lerp(endPos, initialPos, fracJourney);
            if(Vector3.Distance(transform.position, initialPos) < 0.01f)
            {
                audioFX.pitch = 1f;
                audioFX.loop = false;
                audioFX.clip = stopSound;
                audioFX.Play();

                collapse = false;

                if(!initialyExtended && stop)
                {
                    stopped = true;
                    return;
                }

                // Pushing startTime into the future pauses FixedUpdate for the delay. The next leg
                // then starts its fraction from zero.
                startTime = Time.time + extendDelay;
            }
        }
        else
        {
            if(!audioFX.isPlaying || audioFX.clip == stopSound)
            {
                audioFX.loop = true;
                audioFX.clip = movementSound;
                // extendSpeed 1.5 gives pitch 1.0, and each extra unit of speed adds 0.1.
                audioFX.pitch = (extendSpeed - 1.5f) * 0.1f + 1f; 
                audioFX.Play();
            }

            // The fraction is elapsed time times speed over the path length. Lerp clamps it at 1,
            // so the position rests on the target until the distance check fires. With
            // extendLength 1 and extendSpeed 1.5, extension takes about 0.67 s.
            distCovered = (Time.time - startTime) * extendSpeed;
            float fracJourney = distCovered / journeyLength;
            transform.position = Vector3.Lerp(initialPos, endPos, fracJourney);
            if(Vector3.Distance(transform.position, endPos) < 0.01f)
            {
                audioFX.pitch = 1f;
                audioFX.loop = false;
                audioFX.clip = stopSound;
                audioFX.Play();

                collapse = true;

                if(initialyExtended && stop)
                {
                    stopped = true;
                    return;
                }

                startTime = Time.time + collapseDelay;
            }
        }

        Vector3 dir = cylinderBase.position - cylinder.position;
        cylinder.localScale = new Vector3(1, 1, dir.magnitude * 3f);
    }
}
