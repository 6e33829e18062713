/*
 * Pushes any rigidbody in contact with this collider every physics step, along one of the object's
 * local axes. Direction1 and Direction2 push along ±right, Direction3 and Direction4 along
 * ±forward, and Direction5 and Direction6 along ±up. On first contact, an object whose name
 * contains "Bot" and that carries AIBallsController is flagged offConveyor, which hands it over to
 * physics.
 */
using UnityEngine;

public class AITunnelController : MonoBehaviour {

	public enum Direction
	{
		Direction1 = 0,
		Direction2 = 1,
		Direction3 = 2,
		Direction4 = 3,
		Direction5 = 4,
		Direction6 = 5
	}

	public Direction direction = Direction.Direction1;
	public float force = .1f;

	public bool activated = true;
	private Rigidbody r;

	void OnCollisionEnter (Collision collision) {

		if (collision.gameObject.name.Contains ("Bot")) {

			AIBallsController controller = collision.gameObject.GetComponent<AIBallsController> ();
			if (controller) {
				controller.offConveyor = true;
			}
		}
	}

	void OnCollisionStay (Collision collision) {
	
		if (!activated) {
			return;
		}

		// Re-fetched on each contact step; if the touching object has no Rigidbody, r is null and
		// MoveObject does nothing.
		r = collision.gameObject.GetComponent<Rigidbody>();

		MoveObject ();

	}

	void MoveObject (){

		if (r != null) {

			switch (direction) {

			case Direction.Direction1:
				r.AddForce (transform.right * force);
				break;
			case Direction.Direction2:
				r.AddForce (transform.right * -force);
				break;
			case Direction.Direction3:
				r.AddForce (transform.forward * force);
				break;
			case Direction.Direction4:
				r.AddForce (transform.forward * -force);
				break;
			case Direction.Direction5:
				r.AddForce (transform.up * force);
				break;
			case Direction.Direction6:
				r.AddForce (transform.up * -force);
				break;
			}
		}
		
	}
}
