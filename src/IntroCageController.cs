/// <summary>
/// Runs a cage trap. When something enters the trigger, the cage either disarms (animation and
/// sound only) or arms, and arming starts a pusher after startDelay. Once started, the pusher moves
/// back and forth along its forward axis in LateUpdate. It extends by extendLength, waits
/// collapseDelay, retracts, waits extendDelay, and repeats. The shown code never sets stopped back,
/// so the cycle does not stop. Delays work by moving startTime into the future, because Move runs
/// only once Time.time has passed it. The movement sound is pitched by speed, and a stop clip plays
/// at each end.
/// </summary>
public class IntroCageController : UnityEngine.MonoBehaviour
{
    public enum Mode { EjectFriend, EjectPlayer };
    public Mode mode;

    public float force = 3.0f;
    public float extendSpeed = 1.5f;
    public float extendDelay = 2.0f;
    public float collapseSpeed = 0.5f;
    public float collapseDelay = 2.0f;
    public float extendLength = 1f;
    bool stopped = true;

    public UnityEngine.AudioClip cageDisarmedSound;
    public UnityEngine.AudioClip cageArmedSound;
    private UnityEngine.AudioSource audioSource;
    private UnityEngine.Animator anim;
    bool cageDisarmed;
    bool cageArmed;

    private UnityEngine.GameObject pusher;
    public float startDelay = 0.0f;

    public UnityEngine.AudioClip stopSound;
    public UnityEngine.AudioClip movementSound;

    private bool collapse;
    private UnityEngine.Vector3 initialPos;
    private UnityEngine.Vector3 endPos;
    private float startTime;
    private float journeyLength;

    UnityEngine.Transform cylinder;
    UnityEngine.Transform cylinderBase;

    bool started;
    UnityEngine.AudioSource audioFX;

    private void Start()
    {
        // The hierarchy order is fixed: the pusher is the first child of the fourth child.
        // Cylinder and cylinderBase below also depend on child indices.
        pusher = transform.GetChild(3).GetChild(0).gameObject;

        audioSource = GetComponent<UnityEngine.AudioSource>();
        anim = GetComponent<UnityEngine.Animator>();

        initialPos = pusher.transform.position;
        endPos = initialPos + pusher.transform.forward * extendLength;
        // For a unit forward vector this equals extendLength; with the default it is 1.
        journeyLength = UnityEngine.Vector3.Distance(initialPos, endPos);

        cylinder = pusher.transform.GetChild(0);
        cylinderBase = pusher.transform.parent.GetChild(1);

        audioFX = pusher.GetComponent<UnityEngine.AudioSource>();
    }

    private void OnTriggerEnter(UnityEngine.Collider collider)
    {
        // Once the cage has armed, further entries are ignored until something leaves the trigger.
        if (started)
        {
            return;
        }

        if (collider.gameObject.tag.Equals("Player"))
        {
            // A true argument disarms and a false one arms. The player is let through by a
            // friend-ejecting cage and trapped by the other mode; a friend gets the reverse.
            if (mode == Mode.EjectFriend)
            {
                PlayAnimation(true);
            }
            else
            {
                PlayAnimation(false);
            }
        }
        else if (collider.gameObject.tag.Equals("Friend"))
        {
            collider.attachedRigidbody.freezeRotation = false;

            if (mode == Mode.EjectPlayer)
            {
                PlayAnimation(true);
            }
            else
            {
                PlayAnimation(false);
            }
        }
        else
        {
            // Any other tagged object also gets its rotation freed and always disarms the cage.
            collider.attachedRigidbody.freezeRotation = false;
            PlayAnimation(true);
        }
    }

    void PlayAnimation(bool ok)
    {
        if (ok)
        {
            cageDisarmed = true;
            anim.SetBool("cageDisarmed", true);
            audioSource.clip = cageDisarmedSound;
        }
        else
        {
            cageArmed = true;
            anim.SetBool("cageArmed", true);
            audioSource.clip = cageArmedSound;
            // This blocks re-entry until OnTriggerExit clears it.
            started = true;

            Invoke("ActivatePusher", startDelay);
        }

        audioSource.Play();
    }

    private void OnTriggerExit(UnityEngine.Collider collider)
    {
        if (cageDisarmed)
        {
            anim.SetBool("cageDisarmed", false);
            cageDisarmed = false;
            audioSource.clip = cageDisarmedSound;
            audioSource.Play();
        }

        if (cageArmed)
        {
            anim.SetBool("cageArmed", false);
            cageArmed = false;
        }

        // Any exit resets the cage so it can react again; the pusher keeps cycling.
        started = false;
    }

    private void ActivatePusher()
    {
        startTime = UnityEngine.Time.time;
        stopped = false;
    }

    private void LateUpdate()
    {
        if (stopped)
        {
            return;
        }

        if (UnityEngine.Time.time > startTime)
        {
            Move();
        }
    }

    void Move()
    {
        float distCovered = 0f;
        if (collapse)
        {
            // The looping movement clip restarts only when nothing is playing or the stop clip is
            // on, so it is not restarted every frame.
            if (!audioFX.isPlaying || audioFX.clip == stopSound)
            {
                audioFX.clip = movementSound;
                // A negative pitch plays the clip in reverse. With collapseSpeed 0.5 the pitch is
                // -((0.5-1.5)*0.1+1) = -0.9.
                audioFX.pitch = -((collapseSpeed - 1.5f) * 0.1f + 1.0f);
                audioFX.loop = true;
                audioFX.Play();
            }

            // At collapseSpeed 0.5 over a journey of 1, the fraction reaches 1 after 2 s. Lerp
            // clamps it, so the pusher settles on initialPos.
            distCovered = (UnityEngine.Time.time - startTime) * collapseSpeed;
            float fracJourney = distCovered / journeyLength;
            pusher.transform.position = UnityEngine.Vector3.Lerp(endPos, initialPos, fracJourney);
            if (UnityEngine.Vector3.Distance(pusher.transform.position, initialPos) < 0.01f)
            {
                audioFX.loop = false;
                audioFX.clip = stopSound;
                audioFX.pitch = 1.0f;
                audioFX.Play();

                collapse = false;
                // After the full retraction it waits extendDelay and then extends again.
                startTime = UnityEngine.Time.time + extendDelay;
            }
        }
        else
        {
            if (!audioFX.isPlaying || audioFX.clip == stopSound)
            {
                audioFX.loop = true;
                audioFX.clip = movementSound;
                // A speed of 1.5 gives pitch 1.0; each unit faster adds 0.1.
                audioFX.pitch = (extendSpeed - 1.5f) * 0.1f + 1.0f;
                audioFX.Play();
            }

            distCovered = (UnityEngine.Time.time - startTime) * extendSpeed;
            float fracJourney = distCovered / journeyLength;
            pusher.transform.position = UnityEngine.Vector3.Lerp(initialPos, endPos, fracJourney);

            if (UnityEngine.Vector3.Distance(pusher.transform.position, endPos) < 0.01f)
            {
                audioFX.loop = false;
                audioFX.clip = stopSound;
                audioFX.pitch = 1.0f;
                audioFX.Play();

                collapse = true;
                // The pusher holds at full extension for collapseDelay before retracting.
                startTime = UnityEngine.Time.time + collapseDelay;
            }
        }

        UnityEngine.Vector3 heightVector = cylinderBase.position - cylinder.position;
        // The cylinder is stretched along z to three times the distance to its base. A distance of
        // 0.5 gives a z scale of 1.5.
        cylinder.localScale = new UnityEngine.Vector3(1f, 1f, heightVector.magnitude * 3);
    }
}
