/*
 * Runs a boost pad that launches Player-tagged balls along the parent's forward axis. Start
 * activates the pad straight away only if ButtonTransfer has not run yet. ButtonTransfer wires the
 * indicator, glow, arrows and colours from a Transfer, and ButtonPressed then switches the pad on
 * or off. When a ball enters, Accelerate fires after activationDelay and repeats every boost-clip
 * length while the ball stays, and OnTriggerStay adds a weaker continuous push. The first
 * AudioSource found is the boost sound; the second is played while the pad is active.
 */
using UnityEngine;
using System.Collections;

public class AcceleratorController : MonoBehaviour {

	public Animation[] animations;
	private bool activated = false;

	private AudioSource audioFX;
	private AudioSource audioFX2;
	private MeshRenderer indicator;
	private MeshRenderer glow;
	private MeshRenderer[] arrows = new MeshRenderer[3];

	private Color colorOn;
	private Color colorOff;

	public float force = 10f;	// Tamaño de la fuerza a aplicar
	public float activationDelay = 0.5f;	// Retardo entre el contacto de la bola y la activación de la fuerza

	private bool hasButton = false;
	private bool onAccelerator = false;
	private Rigidbody r;
	private BallController ball;
	public float normalDamageAfterSeconds = 1f;

	public bool applyDownforce = false;
	private bool downForceActive = false;

	// Use this for initialization
	void Start () {

		if (!hasButton) {
			Activate ();
		}
		SetAnimationSpeed ();

	}

	private void SetAnimationSpeed() {

		foreach ( Animation anim in transform.parent.GetComponentsInChildren<Animation>()) {
			// Speed bands: force below 20 plays at 0.5, 20–34.99 at 1, 35–49.99 at 1.5, and 50 or
			// more at 2; the default force of 10 therefore plays at half speed.
			if (force < 20) {
				anim [anim.clip.name].speed = .5f;
			} else if (force < 35) {
				anim [anim.clip.name].speed = 1f;
			} else if (force < 50) {
				anim [anim.clip.name].speed = 1.5f;
			} else {
				anim [anim.clip.name].speed = 2f;
			}
		}
	}

	private void Activate() {

		// Child 5 is the button indicator (see ButtonTransfer); without a button it is hidden.
		transform.parent.GetChild(5).gameObject.SetActive(false);

		// The first source becomes audioFX and any later one becomes audioFX2, so at least two
		// AudioSources are needed or audioFX2 stays null.
		foreach ( AudioSource source in GetComponents<AudioSource> ()) {
			if (audioFX == null) {
				audioFX = source;
			} else {
				audioFX2 = source;
			}
		}

		animations = transform.parent.GetComponentsInChildren<Animation> ();
		// Animation i-1 plays clip "accelerator-i", so children must be ordered to match the clip
		// numbering.
		for (int i = 1; i < animations.Length + 1; i++) {
			animations[i-1].Play ("accelerator-" + i.ToString ());
		}
		audioFX2.Play ();
		activated = true;
	}

	public void ButtonTransfer(Transfer t) {
		foreach ( AudioSource source in GetComponents<AudioSource> ()) {
			if (audioFX == null) {
				audioFX = source;
			} else {
				audioFX2 = source;
			}

		}

		animations = transform.parent.GetComponentsInChildren<Animation> ();
		indicator = transform.parent.GetChild(5).GetComponent<MeshRenderer>();
		indicator.material = t.symbolMaterial;
		glow = indicator.transform.GetChild (0).GetComponent<MeshRenderer> ();
		glow.material.color = t.glowColor;

		colorOn = t.colorOn;
		colorOff = t.colorOff;

		for (int i = 1; i < 4; i++) {
			// Parent children 1–3 are taken as the three arrow renderers.
			arrows [i - 1] = transform.parent.GetChild (i).GetComponent<MeshRenderer>();
		}

		// Applies the Transfer's initial on/off state before hasButton is set.
		this.ButtonPressed (t.activated);

		hasButton = true;
	}

	public void ButtonPressed(bool activated) {

		this.activated = activated;

		if (activated) {
			indicator.material.color = colorOn;
			// Emission at 3.5 times colorOn makes the lit indicator glow beyond its base colour.
			indicator.material.SetColor ("_EmissionColor", colorOn * 3.5f);
			glow.enabled = true;
			foreach (MeshRenderer arrow in arrows) {
				arrow.enabled = true;
			}
			for (int i = 1; i < animations.Length + 1; i++) {
				animations[i-1].Play ("accelerator-" + i.ToString ());
			}
			audioFX2.Play ();
		} else {
			indicator.material.color = colorOff;
			indicator.material.SetColor ("_EmissionColor", colorOff);
			glow.enabled = false;
			audioFX.Stop ();
			foreach (MeshRenderer arrow in arrows) {
				arrow.enabled = false;
			}
			for (int i = 1; i < animations.Length + 1; i++) {
				animations [i - 1].Stop ("accelerator-" + i.ToString());
			}
			audioFX2.Stop ();
		}
	}

	void OnTriggerEnter(Collider collider) {

		if (!activated) {
			return;
		}

		if (collider.gameObject.tag.Equals("Player")){
			
			onAccelerator = true;
            ball = collider.gameObject.GetComponent<BallController>();
            r = collider.gameObject.GetComponent<Rigidbody>();          
            // The first boost is delayed by activationDelay; leaving before then cancels it in
            // OnTriggerExit.
            Invoke("Accelerate", activationDelay);
		}
	}

	void OnTriggerExit(Collider collider) {
		if (!activated || !onAccelerator) {
			return;
		}

		if (collider.gameObject.tag.Equals("Player")){
			onAccelerator = false;
			CancelInvoke ("Accelerate");
		}
	}

	void Accelerate() {
		if (!activated || !onAccelerator || r == null || ball == null) {
			return;
		}

		if (!audioFX.isPlaying) {
			audioFX.Play ();
		}
		// Vertical and angular velocity are cleared so the boost is purely horizontal; with force
		// 10, 300 units/s² is applied as mass-independent acceleration.
		r.velocity = new Vector3 (r.velocity.x, 0f, r.velocity.z);
		r.angularVelocity = Vector3.zero;
		r.AddForce (transform.parent.forward	* (force*30), ForceMode.Acceleration);	

		if (applyDownforce)
			StartCoroutine (Downforce ());
		
		// Repeats after the clip length plus 0.1 s until the ball exits or the pad is switched
		// off.
		Invoke ("Accelerate", audioFX.clip.length + 0.1f);

		ball.ReduceDamage (force, normalDamageAfterSeconds);
	}

	void OnTriggerStay(Collider collider) {

		if (!activated) {
			return;
		}

		if (collider.gameObject.tag.Equals ("Player")) {
            r = collider.gameObject.GetComponent<Rigidbody>();
            // Force below 30 pushes at half strength and stronger pads at a tenth: force 10 gives
            // 5 and force 40 gives 4, so strong pads rely on Accelerate.
            if (force < 30f) {
                r.AddForce(transform.parent.forward*force/2);
            } else {               
                r.AddForce(transform.parent.forward*force/10);
            }
		}			
	}

	IEnumerator Downforce() {
		// The flag stops coroutines from overlapping; each run pushes along the parent's right
		// axis at twice the force, every frame for about 0.1 s.
		if (downForceActive)
			yield break;
		downForceActive = true;
		float time = Time.time;
		do {
			r.AddForce (transform.parent.right * force * 2.0f, ForceMode.Force);
			yield return null;
		} while (Time.time - time < 0.1f);
		downForceActive = false;
		yield return null;	
	}
}
