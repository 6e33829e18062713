/*
 * Spins and bobs the level-end star every physics step and fades it out once the player touches
 * it. Only the first touch counts, since entering sets the shared BallController.levelDone flag;
 * afterwards FixedUpdate fades the alpha and the child projector's far clip plane toward zero.
 */
using UnityEngine;

public class LevelEnd : MonoBehaviour {

	Vector3 initialPos;
	Material material;
	float timeLeft;
	Projector shadow;
	int multiplier = 1;
	bool pickedUP;
	public int rotationSpeed = 50;
	
	void Start () {
		initialPos = transform.position;
		material = GetComponent<Renderer> ().material;
		shadow = GetComponentInChildren<Projector> ();
	}

	void OnTriggerEnter (Collider other) {
		if (other.tag == "Player" && !BallController.levelDone) { 
			BallController.levelDone = true;
			pickedUP = true;
		}
	}

	void FixedUpdate () {
		//Rotation of star
		transform.Rotate(Vector3.forward*Time.deltaTime*rotationSpeed);

		//Upwards animation of the star
		if (multiplier == 1 && Vector3.Distance(transform.position, initialPos) > 0.5f)
			multiplier = -1;
		// The star bobs back and forth between 0.5 units from its start and 0.05 units from it.
		if (multiplier == -1 && Vector3.Distance(transform.position, initialPos) <= 0.05f)
			multiplier = 1;
		transform.Translate(Vector3.forward*Time.deltaTime*multiplier*0.1f);

		//Animation Logic in Map Mode when the Ball picks up the star
		if (pickedUP && material != null) {
			var color = material.color;
			var colorValue = color.a;
			if (timeLeft <= 2.0f) {
				// Lerp clamps t at 1, so both values reach zero by one second.
				color.a = Mathf.Lerp (colorValue, 0, timeLeft);
				shadow.farClipPlane = Mathf.Lerp (shadow.farClipPlane, 0, timeLeft);
				material.color = color;
				timeLeft += Time.deltaTime;
			}
		}
	}
} 
