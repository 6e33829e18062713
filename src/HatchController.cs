/*
 * Opens and closes a four-panel hatch to follow a linked button. ButtonTransfer copies the
 * button's symbol material and colors onto the hatch indicator, then applies the starting state.
 * Each ButtonPressed message then lights or dims the indicator and plays the matching animation on
 * every panel, with an open or close sound. ButtonTransfer has to come first, because it fetches
 * the audio source and renderers.
 */
using UnityEngine;

public class HatchController : MonoBehaviour
{

    public AudioClip openSound;
    public AudioClip closeSound;
    AudioSource audioFX;
    private MeshRenderer indicator;
    private MeshRenderer glow;
    private Color colorOn;
    private Color colorOff;

    /// <summary>
    /// True only while ButtonTransfer makes its initial ButtonPressed call.
    /// </summary>
    bool firstPass = true;

    // Use this for initialization
    public void ButtonTransfer(Transfer t)
    {
        audioFX = GetComponent<AudioSource>();
        // Child 5 holds the indicator; children 0 to 3 are the panels animated below.
        indicator = transform.GetChild(5).GetComponent<MeshRenderer>();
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
            transform.GetChild(0).GetComponent<Animation>().Play("hatch-1-open");
            transform.GetChild(1).GetComponent<Animation>().Play("hatch-2-open");
            transform.GetChild(2).GetComponent<Animation>().Play("hatch-3-open");
            transform.GetChild(3).GetComponent<Animation>().Play("hatch-4-open");
            audioFX.clip = openSound;
            audioFX.Play();
        }
        else
        {
            indicator.material.color = colorOff;
            glow.enabled = false;

            // When the button starts off, the first call only dims the indicator, so the hatch is
            // not animated shut or heard at load.
            if (firstPass) return;

            transform.GetChild(0).GetComponent<Animation>().Play("hatch-1-close");
            transform.GetChild(1).GetComponent<Animation>().Play("hatch-2-close");
            transform.GetChild(2).GetComponent<Animation>().Play("hatch-3-close");
            transform.GetChild(3).GetComponent<Animation>().Play("hatch-4-close");
            audioFX.clip = closeSound;
            audioFX.Play();
        }
    }
}
