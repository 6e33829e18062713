/*
 * Carries a button's starting state, its on, off and glow colors and its symbol material to its
 * mechanisms as the single argument that BroadcastMessage allows.
 */
using UnityEngine;

public class Transfer
{
    public bool activated;
    public Color colorOn;
    public Color colorOff;
    public Color glowColor;
    public Material symbolMaterial;

    public Transfer(bool activated, Color colorOn, Color colorOff, Color glowColor, Material symbolMaterial)
    {
        this.activated = activated;
        this.colorOn = colorOn;
        this.colorOff = colorOff;
        this.glowColor = glowColor;
        this.symbolMaterial = symbolMaterial;
    } 

}
