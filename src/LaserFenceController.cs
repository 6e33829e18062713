using UnityEngine;
using System.Collections;

/// <summary>
/// Flickers a laser fence on or off; while active, touching it damages the player ball. The outro
/// variant uses the BoxCollider, others the MeshCollider.
/// </summary>
public class LaserFenceController : MonoBehaviour {

	AudioSource audioFX;
	MeshRenderer meshR;
	BoxCollider boxC;
	MeshCollider meshC;
	public bool active;
	public bool isOutro = true;
	
	void Start () {
		audioFX = GetComponent<AudioSource>();
		meshR = GetComponent<MeshRenderer>();
		boxC = GetComponent<BoxCollider>();
		meshC = GetComponent<MeshCollider>();

		if (!active) {
			meshR.enabled = false;
			// Deactivate the fence
			if(!isOutro)
			   meshC.enabled = false;
			else boxC.enabled = false;
		}
	}

	public void ActivateLasers (bool active) { 
		if(active)
			StartCoroutine(Activate());
		else 
			StartCoroutine(Deactivate());
		
		// Set after starting the coroutine, so the flag and damage switch at once while the
		// flicker still runs.
		this.active = active;
	}

	void OnCollisionEnter(Collision col){
		if (active && col.gameObject.CompareTag("Player")) {
			col.gameObject.GetComponent<BallController>().ApplyDamage();
			audioFX.Play();
		}
	}

	IEnumerator Activate(){

		// The collider is enabled before the flicker starts, so the fence hurts even during its
		// blinking frames.
		if (!isOutro)
		    	meshC.enabled = true;
		    else boxC.enabled = true;
		meshR.enabled = true;
		// wait for a few moments
		yield return new WaitForSeconds(0.1f);
		meshR.enabled = false;
		// wait for a few moments
		yield return new WaitForSeconds(0.1f);
		meshR.enabled = true;
		// wait for a few moments
		yield return new WaitForSeconds(0.3f);
		meshR.enabled = false;
		// wait for a few moments
		yield return new WaitForSeconds(0.1f);
		meshR.enabled = true;
	}

	/// <summary>
	/// May run before Start has cached components, so they are fetched here.
	/// </summary>
	IEnumerator Deactivate(){
		if (meshR == null) { 
			meshR = GetComponent<MeshRenderer>();
			boxC = GetComponent<BoxCollider>();
		}
		meshR.enabled = false;
		// wait for a few moments
		yield return new WaitForSeconds(0.1f);
		meshR.enabled = true;
		// wait for a few moments
		yield return new WaitForSeconds(0.2f);
		// Collider stays enabled for the 0.3 s flicker, so contact still damages until it ends.
		meshR.enabled = false;
		// Deactivate the fence
		if (!isOutro)
			meshC.enabled = false;
		else boxC.enabled = false;
	}

}
