/*
 * Moves a spike field along its forward axis between its start position and a point extendLength
 * away, and fails the ball on trigger contact. It starts by itself after startDelay unless a
 * button has already called ButtonTransfer. FixedUpdate runs Move once the current wait has
 * passed. Reaching either end flips direction and schedules the next leg after extendDelay or
 * collapseDelay.
 */
using UnityEngine;

public class SpikeFieldController : MonoBehaviour
{
    public bool initialyExtended;
    public float startDelay;

    public AudioClip extendSound;
    public AudioClip collapseSound;
    
    public float extendSpeed = 1.5f;
    public float extendDelay = 2f;
    public float collapseSpeed = 0.5f;
    public float collapseDelay = 2f;
    public float extendLength = 1f;

    private bool collapse = false;
    private Vector3 initialPos, endPos;
    private float startTime, journeyLength;
    private AudioSource audioFX;

    private MeshRenderer indicator, glow;
    private Color colorOn, colorOff;

    private bool stop = true, stopped = true, firstPass = true, hasButton = false;

    void Start()
    {
        initialPos = transform.position;
        endPos = initialPos + transform.forward * extendLength;
        journeyLength = Vector3.Distance(initialPos, endPos);

        audioFX = GetComponent<AudioSource>();
        // The current clip records which direction sound played last. Move plays extendSound when
        // it finds collapseSound and the reverse, so each sound starts once per change of
        // direction. Starting extended sets extendSound, so the first retraction plays
        // collapseSound.
        audioFX.clip = collapseSound;

        if(!hasButton)
        {
            transform.parent.GetChild(2).gameObject.SetActive(false);
            Invoke("Activate", startDelay);
        }

        if(initialyExtended)
        {
            audioFX.clip = extendSound;
            transform.position = endPos;
            collapse = true;
        }
    }

    void Activate()
    {
        startTime = Time.time;
        stop = false;
        stopped = false;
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

        firstPass = false;
        stopped = !t.activated;
        hasButton = true;
    }

    public void ButtonPressed(bool activated)
    {
        // Deactivating does not halt the spikes at once. Move sets stopped when they next reach
        // their rest position.
        stop = !activated;

        if(!firstPass)
            stopped = false;

        if(activated)
        {
            indicator.material.color = colorOn;
            glow.enabled = true;
            // Resetting the clip makes the next extension play extendSound again.
            audioFX.clip = collapseSound;
            if(!initialyExtended)
                collapse = false;
            startTime = Time.time;
        }
        else
        {
            indicator.material.color = colorOff;
            glow.enabled = false;
        }
    }

    void OnTriggerEnter(Collider collider)
    {
        if(collider.gameObject.tag.Equals("Player"))
        {
            BallController ball = collider.gameObject.GetComponent<BallController>();

            if(!ball.finished)
                ball.fail = true;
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
            if(audioFX.clip == extendSound)
            {
                // Retraction uses a positive pitch here: collapseSpeed 0.5 gives 0.9.
                audioFX.pitch = (collapseSpeed - 1.5f) * 0.1f + 1f; 
                audioFX.clip = collapseSound;
                audioFX.Play();
            }

            distCovered = (Time.time - startTime) * collapseSpeed;
            // With extendLength 1 and collapseSpeed 0.5, retraction takes 2 seconds. Lerp clamps
            // any fraction past 1 to the start position.
            float fracJourney = distCovered / journeyLength;
            transform.position = Vector3.Lerp(endPos, initialPos, fracJourney);
            if(Vector3.Distance(transform.position, initialPos) < 0.01f)
            {
                collapse = false;

                if(!initialyExtended && stop)
                {
                    stopped = true;
                    return;
                }

                startTime = Time.time + extendDelay;
            }
        }
        else
        {
            if(audioFX.clip == collapseSound)
            {
                audioFX.pitch = (extendSpeed - 1.5f) * 0.1f + 1f; 
                audioFX.clip = extendSound;
                audioFX.Play();
            }

            distCovered = (Time.time - startTime) * extendSpeed;
            float fracJourney = distCovered / journeyLength;
            transform.position = Vector3.Lerp(initialPos, endPos, fracJourney);
            if(Vector3.Distance(transform.position, endPos) < 0.01f)
            {
                collapse = true;

                if(initialyExtended && stop)
                {
                    stopped = true;
                    return;
                }

                startTime = Time.time + collapseDelay;
            }
        }
    }
}
