/*
 * Removes an object named Hedrie that enters, and on the first Player entry sets the static
 * BallController.levelDone and records one analytics event.
 */
using UnityEngine;
using UnityEngine.Analytics;

public class IntroLevelEnd : MonoBehaviour {

	public enum Cutscene {LevelIntro, Outro};
	public Cutscene cutscene;

	void OnTriggerEnter(Collider other){
		if(other.gameObject.name == "Hedrie"){
			Destroy (other.gameObject);
		}

		if(other.tag == "Player" && !BallController.levelDone){
			// Set levelDone bool
			BallController.levelDone = true;
			Analytics.CustomEvent("Intro Scene Completed");
		}
	}
}
