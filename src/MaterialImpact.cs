using UnityEngine;

/// <summary>
/// Pairs a physics material with the sounds played on the player.
/// </summary>
[System.Serializable]
public class MaterialImpact
{
    //The actual material:
    public PhysicMaterial physicMaterial;
    //sounds on the player:
    public AudioClip[] playerSounds;
}
