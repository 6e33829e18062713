/*
 * Linked teleport pads. When the player enters an active pad's trigger, it is moved half a unit in
 * front of the linked pad. Teleport mode stops the player there, while Portal mode relaunches it
 * along the linked pad's forward direction at the same speed. Only the pad with teleportB false
 * colours both plates and both particle systems. With no button, Start activates the pad; with a
 * button, ButtonTransfer wires up the indicator and ButtonPressed switches the pad. The
 * destination script is disabled on each jump, so an arriving player cannot be sent straight back
 * until OnTriggerExit enables it again.
 */
using UnityEngine;

public class TeleportController : MonoBehaviour {
	public enum TeleportType {
		Teleport,
		Portal
	}
	public TeleportType teleportType;
	public GameObject otherTeleport;		// Reference to the othe teleport object
	private TeleportController otherTeleportScript; // Reference to the script on the other teleport (for disabling on teleport)
	public bool teleportB;					// Is this the second teleport?
	public Color teleportColor;
	public Color particleEffectColor;		// The second half of the color for the particles

	/// <summary>
	/// Gates both teleporting and the plate's rotation.
	/// </summary>
	[HideInInspector] public bool activated;
	private AudioSource audioFX;
	private AudioSource audioFX2;
	private MeshRenderer indicator;
	private MeshRenderer glow;
	private Color colorOn;
	private Color colorOff;

	private MeshRenderer plate;
	private bool hasButton;
	/// <summary>
	/// Set by the non-B pad for itself and for its partner, so a B pad needs no colour setup of its
	/// own.
	/// </summary>
	[HideInInspector] public ParticleSystem particles; // In child object
	private CameraController camControl;

	void Start(){
		if (!hasButton) {
			Activate ();
		}
		camControl = Camera.main.GetComponent<CameraController> ();
	}

	// Activates the teleport when it has no button
	void Activate(){
		this.transform.parent.GetChild(2).gameObject.SetActive(false);

		activated = true;

		plate = GetComponent<MeshRenderer> ();

		if (otherTeleport != null) {
			otherTeleportScript = otherTeleport.GetComponentInChildren<TeleportController> ();
		}

		if (!teleportB) {
			plate.material.SetColor ("_TintColor", teleportColor);
			// The linked object's first child holds the partner's plate renderer, which gets the
			// same tint.
			otherTeleport.transform.GetChild (0).GetComponent<MeshRenderer> ().material.SetColor ("_TintColor", teleportColor);

			particles = this.transform.parent.GetComponentInChildren<ParticleSystem> ();
			// GetComponentsInChildren also returns the root system, so every system first gets
			// particleEffectColor. The next line then recolours the root with teleportColor; this
			// order matters, because reversing it would leave the root in the effect colour.
			foreach (ParticleSystem p in particles.transform.GetComponentsInChildren<ParticleSystem>()) {
				ChangeParticleColor (p, particleEffectColor);
			}
			ChangeParticleColor (particles, teleportColor);

			if (otherTeleport != null) {
				otherTeleportScript.particles = otherTeleport.transform.GetComponentInChildren<ParticleSystem> ();
				foreach (ParticleSystem p in otherTeleportScript.particles.transform.GetComponentsInChildren<ParticleSystem>()) {
					ChangeParticleColor (p, particleEffectColor);
				}
				ChangeParticleColor (otherTeleportScript.particles, teleportColor);
			}
		}

		plate.enabled = true;

		// The first AudioSource becomes audioFX, the jump sound used by DisplayEffects. Any later
		// one becomes audioFX2, the sound played while the pad is active. With three sources, the
		// last one wins.
		foreach (AudioSource a in GetComponents<AudioSource>()) {
			if (audioFX == null) {
				audioFX = a;
			} else {
				audioFX2 = a;
			}
		}
		audioFX2.Play ();
	}

	private void ChangeParticleColor(ParticleSystem ps, Color effectColor){
		ParticleSystem.ColorOverLifetimeModule c = ps.colorOverLifetime;
		c.enabled = true;
		Gradient gradient = new Gradient ();
		// The gradient uses one colour, with alpha fading from 0 up to 1 at half the lifetime and
		// back to 0 at the end.
		gradient.SetKeys (new GradientColorKey[] { new GradientColorKey (effectColor, 0f) }, new GradientAlphaKey[] { new GradientAlphaKey (0f, 0f), new GradientAlphaKey (1f, .5f), new GradientAlphaKey (0f, 1f) });
		c.color = gradient;
	}

	/// <summary>
	/// Repeats Activate's colouring and audio lookup, but leaves the indicator visible and hands
	/// the on/off state to ButtonPressed.
	/// </summary>
	public void ButtonTransfer(Transfer t){
		plate = GetComponent<MeshRenderer> ();

		if (otherTeleport != null) {
			otherTeleportScript = otherTeleport.GetComponentInChildren<TeleportController> ();
		}

		if (!teleportB) {
			plate.material.SetColor ("_TintColor", teleportColor);
			otherTeleport.transform.GetChild (0).GetComponent<MeshRenderer> ().material.SetColor ("_TintColor", teleportColor);

			particles = this.transform.parent.GetComponentInChildren<ParticleSystem> ();
			foreach (ParticleSystem p in particles.transform.GetComponentsInChildren<ParticleSystem>()) {
				ChangeParticleColor (p, particleEffectColor);
			}
			ChangeParticleColor (particles, teleportColor);

			if (otherTeleport != null) {
				otherTeleportScript.particles = otherTeleport.transform.GetComponentInChildren<ParticleSystem> ();
				foreach (ParticleSystem p in otherTeleportScript.particles.transform.GetComponentsInChildren<ParticleSystem>()) {
					ChangeParticleColor (p, particleEffectColor);
				}
				ChangeParticleColor (otherTeleportScript.particles, teleportColor);
			}
		}

		foreach (AudioSource a in GetComponents<AudioSource>()) {
			if (audioFX == null) {
				audioFX = a;
			} else {
				audioFX2 = a;
			}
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
			glow.enabled = true;
			plate.enabled = true;
			audioFX2.Play ();
		} else {
			indicator.material.color = colorOff;
			glow.enabled = false;
			plate.enabled = false;
			audioFX2.Stop ();
		}
	}

	void OnTriggerEnter(Collider other){
		// The destination pad is disabled at the moment of a jump, so a player landing in its
		// trigger is ignored there.
		if (!activated || !this.enabled) {
			return;
		}

		if (other.tag == "Player") {
			otherTeleportScript.enabled = false;

			other.transform.position = otherTeleport.transform.position + otherTeleport.transform.forward * 0.5f;
			other.transform.rotation = other.transform.rotation;

			Rigidbody ballBody = other.GetComponent<Rigidbody> ();
			if (teleportType == TeleportType.Teleport) {
				ballBody.velocity = Vector3.zero;
				ballBody.angularVelocity = Vector3.zero;
			} else if (teleportType == TeleportType.Portal) {
				// Only the speed is kept. For example, a velocity of (3,0,4) has magnitude 5, so
				// the impulse is 5 along the linked pad's forward; for a body of mass 1, that
				// gives speed 5 in the new direction.
				Vector3 velocity = ballBody.velocity;
				ballBody.velocity = Vector3.zero;

				other.transform.position = otherTeleport.transform.position + otherTeleport.transform.forward * 0.5f;
				other.transform.rotation = other.transform.rotation;

				ballBody.AddForce (otherTeleport.transform.forward * velocity.magnitude, ForceMode.Impulse);
			}

			DisplayEffects ();
			otherTeleportScript.DisplayEffects ();

			// A button-driven non-B pad whose partner links to no pad shuts both pads off after a
			// single use.
			if (hasButton && !teleportB && otherTeleportScript.otherTeleport == null) {
				ButtonPressed( false);
				otherTeleportScript.ButtonPressed(false);
			}

			camControl.CameraAccelerate ();
		}
	}

	public void DisplayEffects(){
		audioFX.Play ();
		particles.Play ();			
	}

	void OnTriggerExit(Collider other){
		// Fires when any collider leaves, re-enabling a pad that was disabled as a jump
		// destination.
		this.enabled = true;
	}

	void FixedUpdate(){
		if (activated) {
			// Turns the plate 10 degrees per second around its local forward axis.
			transform.Rotate (Vector3.forward, 10f * Time.deltaTime);
		}
	}
} 
