using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Hands itself to the level's BallController and owns the checkpoint restart button: hidden until
/// the first checkpoint is reached, then a press puts the ball back at that checkpoint.
/// </summary>
public class AdsController : MonoBehaviour {

	public Button checkpointRestartButton;

	private BallController ballController;

	void Start () {
		ballController = FindObjectOfType<BallController> ();
		ballController.SetAdsController (this);

		checkpointRestartButton.onClick.AddListener (RestartFromCheckpoint);
		checkpointRestartButton.gameObject.SetActive (false);
	}

	// Called by BallController.SetCheckpoint on the first checkpoint.
	public void ReactivateCheckpointRestartButton () {
		checkpointRestartButton.gameObject.SetActive (true);
	}

	public void RestartFromCheckpoint () {
		ballController.ResetToCheckPoint ();
	}
}
