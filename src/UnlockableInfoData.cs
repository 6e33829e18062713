/*
 * Holds parallel arrays of icons, names and unlock thresholds for balls, special balls and worlds.
 * The first instance keeps itself alive across scene loads as the shared static reference, and
 * later duplicates destroy their own objects.
 */
using UnityEngine;

public class UnlockableInfoData : MonoBehaviour {
	public static UnlockableInfoData unlockableData;

	public int[] skinUnlockTresholds;
	public Sprite[] ballIcons;
	public string[] ballNames;

	public Sprite[] specialBallIcons;
	public string[] specialBallNames;
	public Sprite[] specialBallRequirementIcons;

	public Sprite[] worldIcons;
	public string[] worldNames;

	void Awake(){
		if (unlockableData == null) {
			unlockableData = this;
			DontDestroyOnLoad(this.gameObject);
		} else {
			Destroy (this.gameObject);
		}
	}
}
