/*
 * Makes a two-leaf door follow a linked button. ButtonTransfer copies the button's symbol and
 * colors onto the door's indicator and applies the starting state. Each later ButtonPressed lights
 * or dims the indicator and plays the open or close animations with a sound. ButtonTransfer must
 * come first, because it fetches the audio source and renderers that ButtonPressed uses.
 */
using UnityEngine;

public class DoorController : MonoBehaviour {
    
    public AudioClip openSound;
    public AudioClip closeSound;
    AudioSource audioFX;
    private MeshRenderer indicator;
    private MeshRenderer glow;
    private Color colorOn;
    private Color colorOff;

    /// <summary>
    /// True only during the initial ButtonPressed call made from ButtonTransfer.
    /// </summary>
    bool firstPass = true;

    // Use this for initialization
    public void ButtonTransfer (Transfer t) {
        audioFX = GetComponent<AudioSource>();
        // Child 3 holds the indicator; children 0 and 1 are the door leaves animated below.
        indicator = transform.GetChild(3).GetComponent<MeshRenderer>();
        indicator.material = t.symbolMaterial;
        glow = indicator.transform.GetChild(0).GetComponent<MeshRenderer>();
        glow.material.color = t.glowColor;
        colorOn = t.colorOn;
        colorOff = t.colorOff;

        ButtonPressed(t.activated);
        firstPass = false;
    }

    public void ButtonPressed(bool activated)
    {
        if (activated)
        {
            indicator.material.color = colorOn;
            glow.enabled = true;
            transform.GetChild(0).GetComponent<Animation>().Play("door-1-open");
            transform.GetChild(1).GetComponent<Animation>().Play("door-2-open");
            audioFX.clip = openSound;
            audioFX.Play();
        }
        else
        {
            indicator.material.color = colorOff;
            glow.enabled = false;
            // A door whose button starts off stays shut at load, with no close animation or sound.
            // A door that starts on still plays its open animation and sound.
            if (firstPass) return;

            transform.GetChild(0).GetComponent<Animation>().Play("door-1-close");
            transform.GetChild(1).GetComponent<Animation>().Play("door-2-close");
            audioFX.clip = closeSound;
            audioFX.Play();
        }
    }
}
