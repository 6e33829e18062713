/*
 * Pushes touching rigidbodies along the pipe's right axis: 0.2 force per contact step, 20 for a
 * Player.
 */
using UnityEngine;

public class IntroPipeController : MonoBehaviour {
	void OnCollisionStay(Collision collision) {
		Rigidbody r = collision.gameObject.GetComponent<Rigidbody> ();

		if (r != null) {
			float f = 0.2f;

			if(collision.gameObject.CompareTag("Player")){
				f *= 100;
			}

			r.AddForce(transform.right * f);
		}
	}
}
