/*
 * Implements a pressure button that flips its activated state when a player-tagged body enters its
 * trigger, then sends the new state to each listed mechanism by message. In Awake it finds the
 * indicator and glow under the parent's third child and applies the chosen symbol material. It
 * then broadcasts a Transfer so every mechanism copies the symbol, the colors and the starting
 * state. After a press, a one-second cooldown blocks repeats, and a button that is not a toggle
 * disables itself after its first press.
 */
using UnityEngine;
using System.Collections.Generic;

public class ButtonController : MonoBehaviour {

    public bool toggle;
    public bool activated;
    /// <summary>
    /// The enum order must match the order of symbolMaterials, because the symbol's integer value
    /// is used as the list index.
    /// </summary>
    public enum Symbol { Diamond, Club, Spade, Sun, Star, Moon, Cloud, Water, Hexagon, Target }
    public Symbol symbol;
    public List<Material> symbolMaterials;
    public List<GameObject> mechanisms;

    private Animation anim;
    private AudioSource audioFX;
    public Color colorOn;
    public Color glowColor;
    private Color colorOff;

    [HideInInspector]
    public MeshRenderer indicator;
    [HideInInspector]
    public MeshRenderer glow;


    /// <summary>
    /// The time after which the next press is accepted, set in Activated.
    /// </summary>
    private float timePressed;


    // Use this for initialization
    void Awake () {
        anim = GetComponent<Animation>();
        audioFX = GetComponent<AudioSource>();
        SetUpMechanisms();
    }

    void SetUpMechanisms()
    {
        indicator = transform.parent.GetChild(2).GetComponent<MeshRenderer>();
        glow = indicator.transform.GetChild(0).GetComponent<MeshRenderer>();
        glow.material.color = glowColor;
        // Symbol.Star has the value 4, so it picks the fifth material. The material's own color
        // becomes colorOff.
        Material symbolMaterial = symbolMaterials[(int)symbol];
        colorOff = symbolMaterial.color;
        indicator.material = symbolMaterial;
        if(activated)
        {
            indicator.material.color = colorOn;
            glow.enabled = true;
        }
        else
        {
            indicator.material.color = colorOff;
            glow.enabled = false;
        }

        foreach(GameObject m in mechanisms)
        {
            // This runs in Awake, so mechanisms get ButtonTransfer before their own Start, where
            // hasButton decides whether they switch themselves on. BroadcastMessage also reaches
            // components on the mechanism's children.
            m.BroadcastMessage("ButtonTransfer", new Transfer(activated, colorOn, colorOff, glowColor, symbolMaterial));
        }
    }

    // Doesn´t work as OnCollisionStay for some reason
    void OnTriggerEnter(Collider collision)
    {
        // Unity still delivers trigger callbacks to a disabled component, so this check is what
        // stops a spent one-shot button from reacting.
        if (!enabled) return;

        if (collision.gameObject.tag.Equals("Player") && Time.time > timePressed)
        {
            // Once the ball has finished, presses are ignored.
            if (collision.gameObject.GetComponent<BallController>().finished)
                return;

            activated = !activated;

            Activated();
        }
    }

    // it's this separate so it can be triggered from another scripts
    public void Activated()
    {
        // Sets the cooldown end: a press at t=10 blocks further presses until after t=11. The
        // cooldown also applies when another script calls this method directly.
        timePressed = Time.time + 1f;

        if (activated)
        {
            indicator.material.color = colorOn;
            glow.enabled = true;
        }
        else
        {
            indicator.material.color = colorOff;
            glow.enabled = false;
        }


        foreach (GameObject m in mechanisms)
        {
            m.BroadcastMessage("ButtonPressed", activated);
        }

        anim.Play("button-in");
        if (audioFX.isActiveAndEnabled && !audioFX.isPlaying)
        {
            audioFX.Play();
        }

        // A one-shot button turns itself off after the first press, and the enabled checks in the
        // trigger handlers then ignore it.
        if (!toggle)
            enabled = false;
    }

    void OnTriggerExit(Collider collision)
    {
        if (!enabled) return;

        if (collision.gameObject.tag.Equals("Player"))
        {
            // The release animation plays only while the button is enabled, so a spent one-shot
            // button stays pressed in.
            anim.Play("button-out");
        }
    }
}
