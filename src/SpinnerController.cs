/*
 * Spins an object around its vertical axis on every physics step while it is activated, and plays
 * its audio while it spins. With no button, Start activates it at once and hides the parent's
 * indicator child. With a button, ButtonTransfer must run before Start: it sets hasButton, takes
 * the indicator, glow and colours from the Transfer, and passes the starting state to
 * ButtonPressed. After that, ButtonPressed switches rotation, visuals and sound together, and it
 * relies on the references that ButtonTransfer set.
 */
using UnityEngine;

public class SpinnerController : MonoBehaviour {
	public bool laserSpinner;

	public int rotationSpeed = 50;
	public bool clockwise = true;
	private bool activated;
	private AudioSource audioFX;

	private MeshRenderer indicator;
	private MeshRenderer glow;
	private Color colorOn;
	private Color colorOff;
	private bool hasButton;
	private AudioSource laserSpinnerFX;


	void Start(){
		if (!hasButton) {
			Activate ();
		}

		if (laserSpinner) {
			AudioSource[] audioSources = gameObject.GetComponentsInChildren<AudioSource>();
			if(audioSources.Length > 0){
				// Starting at index 1 keeps the first returned source playing and mutes any
				// further ones, so a laser spinner does not stack its sounds.
				for (int i = 1; i < audioSources.Length; i++) {
					audioSources [i].enabled = false;
				}
			}	
		}
	}

	// Activates the spinner when it has no button
	void Activate(){
		// The parent's child at index 2 is the same indicator that ButtonTransfer styles, so it is
		// hidden when there is no button.
		this.transform.parent.GetChild(2).gameObject.SetActive(false);

		audioFX = this.GetComponent<AudioSource>();
		audioFX.Play();
		if (laserSpinner) {
			laserSpinnerFX = this.gameObject.transform.parent.gameObject.GetComponent<AudioSource> ();
			laserSpinnerFX.Play ();
		}
		activated = true;
	}

	public void ButtonTransfer(Transfer t){
		audioFX = GetComponent<AudioSource> ();
		if (laserSpinner) {
			laserSpinnerFX = this.transform.parent.gameObject.GetComponent<AudioSource>();
		}
		indicator = this.transform.parent.GetChild (2).GetComponent<MeshRenderer> ();
		indicator.material = t.symbolMaterial;
		glow = this.transform.parent.GetChild (2).GetChild (0).GetComponent<MeshRenderer> ();
		glow.material.color = t.glowColor;
		colorOn = t.colorOn;
		colorOff = t.colorOff;

		ButtonPressed (t.activated);

		hasButton = true;
	}

	public void ButtonPressed(bool activated){
		this.activated = activated;
		if (activated) {
			indicator.material.color = colorOn;
			// Emission is scaled by 3.5 so the on colour glows, while the off colour is used
			// unscaled.
			indicator.material.SetColor ("_EmissionColor", colorOn * 3.5f);
			glow.enabled = true;
			audioFX.Play ();
			if (laserSpinner) {
				laserSpinnerFX.Play ();
			}
		} else {
			indicator.material.color = colorOff;
			indicator.material.SetColor ("_EmissionColor", colorOff);
			glow.enabled = false;
			audioFX.Stop ();
			if (laserSpinner) {
				laserSpinnerFX.Stop ();
			}
		}
	}

	void FixedUpdate(){
		if (!activated)
			return;
		if (clockwise) {
			// rotationSpeed is in degrees per second; at 50, each step turns the object 50 times
			// the step length in degrees. Vector3.down turns it the other way.
			transform.Rotate (Vector3.up * Time.deltaTime * rotationSpeed);
		} else {
			transform.Rotate (Vector3.down * Time.deltaTime * rotationSpeed);
		}
	}
}
