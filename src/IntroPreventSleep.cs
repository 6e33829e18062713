/*
 * Wakes this rigidbody every frame it is found sleeping, so physics keeps simulating it.
 */
using UnityEngine;

public class IntroPreventSleep : MonoBehaviour {
	private Rigidbody mRigidbody;

	void Start(){
		mRigidbody = GetComponent<Rigidbody> ();
	}

	void Update(){
		if(mRigidbody.IsSleeping()){
			mRigidbody.WakeUp ();
		}
		transform.position += Vector3.zero;
	}
}
