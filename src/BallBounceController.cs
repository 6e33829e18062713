/*
 * While the Player ball stays in this trigger, its sphere collider's physic material is removed;
 * on exit, the material captured in Start is restored.
 */
using UnityEngine;

public class BallBounceController : MonoBehaviour {

	private PhysicMaterial bounce;
	private SphereCollider playerCollider;

	// Use this for initialization
	void Start () {
		playerCollider = GameObject.FindGameObjectWithTag ("Player").GetComponent<SphereCollider>();
		bounce = playerCollider.material;
	}

	void OnTriggerStay(Collider collider) {

		if (collider.gameObject.tag.Equals ("Player")){
			playerCollider.material = null;
		}
		
	}

	void OnTriggerExit(Collider collider) {
		if (collider.gameObject.tag.Equals ("Player")){
			playerCollider.material = bounce;
		}

	
	}
}
