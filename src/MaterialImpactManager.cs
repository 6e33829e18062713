using UnityEngine;

/// <summary>
/// Holds the level's MaterialImpact list, so the ball can pick a hit sound by the physic material it
/// struck.
/// </summary>
public class MaterialImpactManager : MonoBehaviour {

    public MaterialImpact[] materialImpacts;

    private static MaterialImpactManager instance;

    void Awake () {
        instance = this;
    }

    /// <summary>
    /// One of the listed sounds for the material, chosen at random. A material with no entry gets
    /// the ball's wallHit, which is why BallController plays hit sounds only when wallHit is set.
    /// </summary>
    public static AudioClip GetHitSound (PhysicMaterial material) {
        foreach (MaterialImpact impact in instance.materialImpacts) {
            if (impact.physicMaterial == material) {
                return impact.playerSounds[Random.Range(0, impact.playerSounds.Length)];
            }
        }
        return FindObjectOfType<BallController>().wallHit;
    }
}
