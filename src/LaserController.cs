/*
 * Drives a laser emitter: a LineRenderer beam whose length follows a raycast, hit particles at the
 * impact point, and failing a Player ball it hits. Without a button it turns on after startDelay.
 * ButtonTransfer caches its own components and sets hasButton, so if it runs before Start the
 * timed activation is skipped and ButtonPressed switches the beam and indicator colours instead.
 * While activated, FixedUpdate cycles the beam onTime on and offTime off when intervalLaser is
 * set, and casts the ray on each step the beam is on.
 */
using UnityEngine;

public class LaserController : MonoBehaviour {
	public bool intervalLaser;
	public float onTime = 3f;
	public float offTime = 3f;
	public float startDelay;

	public ParticleSystem hitParticles;	
	private ParticleSystem hitParticlesSmoke;
	private LineRenderer beam;
	public float range = 10f;

	private AudioSource audioFX;

	private MeshRenderer indicator;
	private MeshRenderer glow;
	private Color colorOn;
	private Color colorOff;

	/// <summary>
	/// activated: switched on by Activate or a button; active: the beam is currently on within an
	/// interval cycle.
	/// </summary>
	private bool activated;
	private bool active;
	/// <summary>
	/// Time the current on or off phase began.
	/// </summary>
	private float activeTime;

	private bool hasButton = false;

	void Start(){
		if(!hasButton){
			hitParticlesSmoke = hitParticles.GetComponentInChildren <ParticleSystem> ();

			// A fourth child is the button indicator; it is hidden for lasers without a button.
			if(transform.childCount > 3)
				transform.GetChild(3).gameObject.SetActive(false);
			
			beam = GetComponent <LineRenderer> ();
			beam.GetComponent<Renderer> ().enabled = false;

			Invoke("Activate", startDelay);
		}
	}

	void Activate(){
		audioFX = GetComponent<AudioSource> ();
		if (audioFX.isActiveAndEnabled) {
			audioFX.Play ();
		}

		beam.GetComponent<Renderer>().enabled = true;
		activeTime = Time.time;
		activated = true;
		active = true;
	}

	public void ButtonTransfer(Transfer t){
		audioFX = GetComponent<AudioSource> ();
		beam = GetComponent <LineRenderer> ();
		hitParticlesSmoke = hitParticles.GetComponentInChildren <ParticleSystem> ();

		if(transform.childCount > 3){
			indicator = transform.GetChild(3).GetComponent<MeshRenderer>();
			indicator.material = t.symbolMaterial;
			glow = indicator.transform.GetChild(0).GetComponent<MeshRenderer>();
			glow.material.color = t.glowColor;

			colorOn = t.colorOn;
			colorOff = t.colorOff;
		}

		ButtonPressed(t.activated);
		hasButton = true;
	}

	public void ButtonPressed(bool activated){
		this.activated = activated;

		if(activated){

			if(indicator != null){
				indicator.material.color = colorOn;
				// Emission is boosted 3.5 times so the lit symbol glows.
				indicator.material.SetColor("_EmissionColor", colorOn * 3.5f);
				glow.enabled = true;
			}

			beam.GetComponent<Renderer> ().enabled = true;

			if (audioFX.isActiveAndEnabled) {
				audioFX.Play ();
			}
			activeTime = Time.time;
			active = true;
		}else{
			if(indicator != null){
				indicator.material.color = colorOff;
				indicator.material.SetColor("_EmissionColor", colorOff);
				glow.enabled = false;
			}

			beam.GetComponent<Renderer> ().enabled = false;
			hitParticles.Stop ();
			hitParticlesSmoke.Stop ();
			audioFX.Stop ();
			active = false;
		}
	}

	void FixedUpdate(){
		
		if(!activated)
			return;

		if(intervalLaser){
			// With onTime 3 and offTime 3 the beam is on for 3 s, then off for 3 s, each phase
			// timed from activeTime.
			if(active && Time.time >= activeTime + onTime){
				audioFX.Stop ();
				hitParticles.Stop ();
				hitParticlesSmoke.Stop ();
				beam.GetComponent<Renderer> ().enabled = false;
				active = false;
				activeTime = Time.time;
			}else if(!active && Time.time >= activeTime + offTime){
				if (audioFX.isActiveAndEnabled) {
					audioFX.Play ();
				}
				beam.GetComponent<Renderer> ().enabled = true;
				active = true;
				activeTime = Time.time;
			}
		}

		if(active){
			LaserWorking ();
		}
	}

	void LaserWorking(){
		// Send beam forward
		Vector3 fwd = transform.TransformDirection(Vector3.forward);

		// Start beam at our position
		beam.SetPosition(0, new Vector3(0f, 0f, range));

		RaycastHit hit;

		// ~(1 << 2) excludes layer 2 (Ignore Raycast) and triggers are ignored, so only solid
		// colliders stop the beam.
		if (Physics.Raycast (transform.position, fwd, out hit, range, ~(1 << 2), QueryTriggerInteraction.Ignore)){
			if(hitParticles){
				hitParticles.transform.position = hit.point;
				hitParticles.Emit(100);
				hitParticlesSmoke.Play ();
			}

			beam.SetPosition(0, new Vector3(0f, 0f, Vector3.Distance(transform.position, hit.point)));
			if(hit.transform.tag == "Player"){
				BallController b = hit.transform.GetComponent<BallController>();
				// Players that have already finished are not failed.
				if(!b.finished){
					b.fail = true;
				}
			}
		}else{
			hitParticles.Stop ();
			hitParticlesSmoke.Stop ();
		}
	}
}
