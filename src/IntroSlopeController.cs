/*
 * Pushes rigidbodies inside the trigger along its forward axis with force 0.1.
 */
using UnityEngine;

public class IntroSlopeController : MonoBehaviour {
	void OnTriggerStay(Collider col) {
		Rigidbody r = col.gameObject.GetComponent<Rigidbody>();

		if(r != null){
			float f = 0.1f;
			r.AddForce(transform.forward * f);
		}
	}
}
