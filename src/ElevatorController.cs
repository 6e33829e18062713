/*
 * Moves a platform back and forth between its start position and the position of the parent's
 * fourth child, pausing activationDelay seconds at each end. A looping movement sound plays while
 * it moves, and a stop sound plays at each stop. Without a linked button it runs from Start, or,
 * when pressureActivated is set, once the player lands on it. With a linked button it follows
 * ButtonPressed messages. A player entering its trigger while it returns toward the start sets the
 * ball's fail flag, and each step stretches the piston cylinder to reach its base.
 */
using UnityEngine;

public class ElevatorController : MonoBehaviour {
    
    public bool pressureActivated;
    public float activationDelay = 2;
    public float elevatorSpeed = 2;
    public AudioClip stopSound;
    public AudioClip movementSound;

    /// <summary>
    /// True while the platform travels back toward initialPos; the flag flips at each end.
    /// </summary>
    private bool down;
    bool stop = true;
    Vector3 initialPos;
    Vector3 endPos;
    float startTime;
    float journeyLength;
    AudioSource audioFX;
    MeshRenderer indicator;
    MeshRenderer glow;
    Color colorOn;
    Color colorOff;
    Transform cylinder;
    Transform cylinderBase;
    bool hasButton;

    // Use this for initialization
    void Start () {
        initialPos = this.transform.position;
        // The end point is the parent's child 3. Child 2 is the indicator and child 1 the cylinder
        // base.
        endPos = this.transform.parent.GetChild(3).position;
        startTime = Time.time;
        journeyLength = Vector3.Distance(initialPos, endPos);
        cylinder = this.transform.GetChild(0);
        cylinderBase = this.transform.parent.GetChild(1);

        if(!hasButton)
            Activate();
    }

    void Activate()
    {
        // An elevator without a button hides its indicator.
        transform.parent.GetChild(2).gameObject.SetActive(false);
        audioFX = GetComponent<AudioSource>();
        // A pressure-activated elevator stays stopped until the player lands on it. Otherwise it
        // moves at once, because Start set startTime to the current time.
        stop = pressureActivated;
    }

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

    public void ButtonPressed(bool activated)
    {
        if (activated)
        {
            indicator.material.color = colorOn;
            glow.enabled = true;
        }
        else
        {
            indicator.material.color = colorOff;
            glow.enabled = false;

            // Only interrupts a sound that is already playing, so switching off a parked elevator
            // stays silent.
            if(audioFX.isPlaying)
            {
                audioFX.pitch = 1f;
                audioFX.loop = false;
                audioFX.clip = stopSound;
                audioFX.Play();
            }
        }

        if(activated)
        {
            // Start waits activationDelay; switching off stops at once and drops a pending
            // StartMoving.
            Invoke("StartMoving", activationDelay);
        }
        else
        {
            CancelInvoke("StartMoving");
            stop = true;
        }
    }


    void OnCollisionEnter(Collision collision)
    {
        if (!pressureActivated)
            return;

        if (collision.gameObject.tag.Equals("Player"))
        {
            audioFX.pitch = 1f;
            audioFX.loop = false;
            audioFX.clip = stopSound;
            audioFX.Play();
            Invoke("StartMoving", activationDelay);
            // Clearing the flag makes landing a one-time trigger; later landings do nothing here.
            pressureActivated = false;
        }
    }

    void OnTriggerEnter(Collider collider)
    {
        if (down && collider.gameObject.tag.Equals("Player"))
        {
            collider.gameObject.GetComponent<BallController>().fail = true;
        }
    }

    void StartMoving()
    {
        startTime = Time.time;
        stop = false;
    }

    // Use FixedUpdate because the object that is being moved uses physics
	void FixedUpdate () {
        // At each end, startTime is pushed activationDelay seconds into the future, so this check
        // holds the platform there for the pause.
        if(!stop && Time.time >= startTime)
            Move();
    }

    void Move()
    {
        if (down)
        {
            // Restarts the loop when nothing is playing or the stop sound is current, so the loop
            // resumes as soon as motion does.
            if (!audioFX.isPlaying || audioFX.clip == stopSound)
            {
                audioFX.loop = true;
                audioFX.clip = movementSound;
                // A negative pitch plays the movement clip backwards on the return trip. With
                // elevatorSpeed 2 the pitch is -1.1 here and 1.1 going out.
                audioFX.pitch = -((elevatorSpeed - 1) * 0.1f + 1);
                audioFX.Play();
            }

            // Lerp from the current position by a growing fraction eases the platform in. With
            // elevatorSpeed 2 and journeyLength 4, after 1 s the fraction is 0.005, which covers
            // half a percent of the remaining gap that step.
            float distCovered = (Time.time - startTime) * elevatorSpeed / 100f;
            float fracJourney = distCovered / journeyLength;
            transform.position = Vector3.Lerp(transform.position, initialPos, fracJourney);
            // Arrival counts within 0.05 units, because a Lerp that starts from the current
            // position only approaches its target.
            if (Vector3.Distance(transform.position, initialPos) < 0.05f)
            {
                down = false;
                // Starts the end pause and restarts the fraction from zero for the next leg.
                startTime = Time.time + activationDelay;
                audioFX.pitch = 1f;
                audioFX.loop = false;
                audioFX.clip = stopSound;
                audioFX.Play();
            }
        }
        else
        {
            if (!audioFX.isPlaying || audioFX.clip == stopSound)
            {
                audioFX.loop = true;
                audioFX.clip = movementSound;
                audioFX.pitch = (elevatorSpeed - 1) * 0.1f + 1;
                audioFX.Play();
            }

            float distCovered = (Time.time - startTime) * elevatorSpeed / 100f;
            float fracJourney = distCovered / journeyLength;
            transform.position = Vector3.Lerp(transform.position, endPos, fracJourney);
            if(Vector3.Distance(transform.position, endPos) < 0.05f)
            {
                down = true;
                startTime = Time.time + activationDelay;
                audioFX.pitch = 1f;
                audioFX.loop = false;
                audioFX.clip = stopSound;
                audioFX.Play();
            }
        }

        // The cylinder's local z scale is three times its distance to the base, so a distance of
        // 0.5 gives a scale of 1.5.
        Vector3 d = cylinderBase.position - cylinder.position;
        cylinder.localScale = new Vector3(1,1,d.magnitude*3);
    }
}
