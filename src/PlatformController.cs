/*
 * Moving platform that travels between its start position and a marker among its parent's
 * children, pausing activationDelay at each end. It plays a looping movement sound pitched by
 * speed and a stop sound at each halt. It runs on its own unless ButtonTransfer is called before
 * Start, in which case a button's Transfer drives it through ButtonPressed. With pressureActivated
 * set, it waits for the player to land on it before the first trip. FixedUpdate calls Move once
 * stop is cleared and startTime has passed.
 */
using UnityEngine;

public class PlatformController : MonoBehaviour
{

    public bool pressureActivated;
    public float activationDelay = 2.0f;
    public float platformSpeed = 2.0f;
    public AudioClip stopSound;
    public AudioClip movementSound;

    /// <summary>
    /// FixedUpdate moves the platform only while this is false.
    /// </summary>
    private bool stop = true;
    /// <summary>
    /// True means heading back to initialPos; false means heading to endPos.
    /// </summary>
    private bool down;

    private Vector3 initialPos, endPos;
    private float startTime, journeyLength;
    private AudioSource audioFX;
    private MeshRenderer indicator, glow;
    private Color colorOn, colorOff;
    private bool hasButton, activated;

    // Use this for initialization
    private void Start()
    {
        initialPos = transform.position;
        // The end marker is the first child of the parent's fourth child; the parent's third child
        // is the button indicator.
        endPos = transform.parent.GetChild(3).GetChild(0).position;
        startTime = Time.time;
        journeyLength = Vector3.Distance(initialPos, endPos);

        // hasButton is only true if ButtonTransfer ran first; otherwise Activate hides the
        // indicator and the platform runs by itself.
        if (!hasButton)
            Activate();
    }

    //Sets the starting properties of the platform
    private void Activate()
    {
        transform.parent.GetChild(2).gameObject.SetActive(false);
        audioFX = GetComponent<AudioSource>();
        // Without pressure the platform starts at once; with pressure it stays stopped until
        // OnCollisionEnter schedules StartMoving.
        stop = pressureActivated;
        activated = true;
    }

    //Takes the Transfer, and changes the button show of the platform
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

        hasButton = true;
    }

    //Called to change between the on and off state of the button
    public void ButtonPressed(bool activated)
    {
        this.activated = activated;

        if (activated)
        {
            indicator.material.color = colorOn;
            glow.enabled = true;
            // Pressure platforms aren't started here; they still wait for the player to land.
            if (!pressureActivated)
                Invoke("StartMoving", activationDelay);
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

            // Cancelling a pending StartMoving stops a quick off after an on from restarting the
            // platform.
            CancelInvoke("StartMoving");
            stop = true;
        }
    }
    
    private void OnCollisionEnter(Collision collision)
    {
        if (!pressureActivated)
            return;

        if (activated && collision.gameObject.tag.Equals("Player"))
        {
            audioFX.pitch = 1;
            audioFX.loop = false;
            audioFX.clip = stopSound;
            audioFX.Play();
            Invoke("StartMoving", activationDelay);
            // Clearing the flag makes the pressure start a one-time event; later landings return
            // early.
            pressureActivated = false;
        }
    }

    //Starts the movement of the platform
    private void StartMoving()
    {
        startTime = Time.time;
        stop = false;
    }

    private void FixedUpdate()
    {
        if (!stop && Time.time >= startTime)
        {
            Move();
        }
    }

    //Moves the platform between two positions. Changing directions if needed
    private void Move()
    {
        if (down) //Going down
        {
            if (!audioFX.isPlaying || audioFX.clip == stopSound)
            {
                audioFX.loop = true;
                audioFX.clip = movementSound;
                // A negative pitch plays the movement clip backwards on the way down. For example,
                // platformSpeed 2 gives -1.1 here and 1.1 going up.
                audioFX.pitch = -((platformSpeed - 1) * 0.1f + 1);
                audioFX.Play();
            }

            // Lerping from the current position by a fraction that grows with time gives an eased
            // approach. For example, with speed 2 and a 4-unit trip, after 1 s the fraction is
            // 0.005 of the remaining gap per step.
            float distCovered = (Time.time - startTime) * platformSpeed / 100;
            float fracJourney = distCovered / journeyLength;
            transform.position = Vector3.Lerp(transform.position, initialPos, fracJourney);

            // Within 0.05 units counts as arrived. startTime is pushed activationDelay ahead, and
            // FixedUpdate's time check turns that into the pause before the return trip.
            if (Vector3.Distance(transform.position, initialPos) < 0.05f)
            {
                down = false;
                startTime = Time.time + activationDelay;
                audioFX.pitch = 1;
                audioFX.loop = false;
                audioFX.clip = stopSound;
                audioFX.Play();
            }
        }
        else //Going up
        {
            if (!audioFX.isPlaying || audioFX.clip == stopSound)
            {
                audioFX.loop = true;
                audioFX.clip = movementSound;
                audioFX.pitch = ((platformSpeed - 1) * 0.1f + 1);
                audioFX.Play();
            }

            float distCovered = (Time.time - startTime) * platformSpeed / 100;
            float fracJourney = distCovered / journeyLength;
            transform.position = Vector3.Lerp(transform.position, endPos, fracJourney);

            if (Vector3.Distance(transform.position, endPos) < 0.05f)
            {
                down = true;
                startTime = Time.time + activationDelay;
                audioFX.pitch = 1;
                audioFX.loop = false;
                audioFX.clip = stopSound;
                audioFX.Play();
            }
        }
    }
}
