/*
 * Pushes a player-tagged body that collides with this bouncer along the bouncer's forward axis,
 * then plays the bounce animation and sound. Without a linked button it switches on in Start. If a
 * button's ButtonTransfer arrives before Start, it sets hasButton, shows the button's symbol, and
 * hands on/off control to later ButtonPressed messages. Contacts that come too soon after the
 * previous one are ignored.
 */
using UnityEngine;

public class BouncerController : MonoBehaviour {
    private Animation anim;
    private AudioSource audioFX;
    public float force = 3f;
    private MeshRenderer indicator;
    private MeshRenderer glow;
    private Color colorOn;
    private Color colorOff;

    /// <summary>
    /// Starts stopped, so nothing bounces until Activate or an activating ButtonPressed runs.
    /// </summary>
    bool stop = true;
    float delay = 0.1f;
    float lastJumpTime;
    bool hasButton;

    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start () {
        anim = GetComponent<Animation>();
        audioFX = GetComponent<AudioSource>();
        if (!hasButton)
            Activate();
    }

    void Activate()
    {
        // The parent's child 2 holds the symbol indicator that ButtonTransfer uses; a bouncer with
        // no button hides it.
        transform.parent.GetChild(2).gameObject.SetActive(false);
        stop = false;
    }

    public void ButtonTransfer(Transfer t)
    {
        indicator = transform.parent.GetChild(2).GetComponent<MeshRenderer>();
        indicator.material = t.symbolMaterial;
        glow = indicator.transform.GetChild(0).GetComponent<MeshRenderer>();
        glow.material.color = t.glowColor;
        colorOn = t.colorOn;
        colorOff = t.colorOff;

        // Applies the button's starting state straight away, so a button that starts off leaves
        // the bouncer stopped.
        ButtonPressed(t.activated);
        hasButton = true;
    }

    public void ButtonPressed(bool activated)
    {
        stop = !activated;

        if(!stop)
        {
            indicator.material.color = colorOn;
            glow.enabled = true;
        }
        else
        {
            indicator.material.color = colorOff;
            glow.enabled = false;
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        if (stop)
            return;

        // With delay 0.1, a contact 0.05 s after the last one is dropped. lastJumpTime is updated
        // before the tag check, so any collision restarts this window, not only the player's.
        if (Time.time < lastJumpTime + delay)
            return;

        lastJumpTime = Time.time;

        if (collision.gameObject.tag.Equals("Player"))
        {
            // The push follows this object's forward direction, not the collision normal.
            collision.gameObject.GetComponent<Rigidbody>().AddForce(transform.forward * force, ForceMode.Force);

            if(!anim.IsPlaying("bouncer"))  
                anim.Play("bouncer");

            if (audioFX.isActiveAndEnabled && !audioFX.isPlaying)
            {
                audioFX.Play();
            }
        }
    }
}
