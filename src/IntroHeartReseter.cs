/*
 * Returns this body to its start position with zeroed linear and angular velocity whenever it
 * enters an object named End.
 */
using UnityEngine;

public class IntroHeartReseter : MonoBehaviour {
	private Vector3 initialPosition;
	private Rigidbody r;

	void Start () {
		initialPosition = transform.position;	
		r = GetComponent<Rigidbody>();
	}

	void OnTriggerEnter(Collider col){
		if(col.gameObject.name == "End"){
			transform.position = initialPosition;
			r.velocity = Vector3.zero;
			r.angularVelocity = Vector3.zero;
		}
	}
}
