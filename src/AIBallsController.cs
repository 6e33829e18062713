/*
 * Drives an idle bot ball in one of three modes. A jumping bot hops on its own through repeated
 * physics impulses. A free bot slowly turns toward a new random orientation, re-picked every 1–5
 * s. While onConveyor, the bot holds its spawn rotation and slides along its local -x whenever the
 * linked intro conveyor is active. GoIn switches the bot to jumping and plays the sad clip. Once
 * offConveyor is set (AITunnelController does this), Update does nothing, and bots marked isEnding
 * also chirp at random pitch every 3–8 s.
 */
using UnityEngine;

public class AIBallsController : MonoBehaviour {

	public bool jumping = false;
	public bool onConveyor = false;
	[HideInInspector]
	public bool offConveyor = false;
	[HideInInspector]
	public IntroConveyorController introConveyor;
	public AudioClip sadSound;

	private AudioSource audioFX;
	private Rigidbody rigidBody;
	public float rotateSpeed = 3f;
	private Quaternion qTo;
	private float timer;
	private float targetTime = 2f;

	public bool isEnding;

	private Quaternion initialRotation;

	// Use this for initialization
	void Start () {
		rigidBody = GetComponent<Rigidbody> ();
		audioFX = GetComponent<AudioSource> ();
		if(audioFX != null)
		{
			audioFX.clip = sadSound;
		}		
		

		// The first hop comes 1–6 s after Start; non-jumping bots get an initial target so
		// Update's slerp has somewhere to go.
		if (jumping) {
			Invoke ("Jump", Random.Range (1f, 6f));
		} else {
			qTo = Quaternion.Euler (new Vector3 (Random.Range (-180, 180), 0f, Random.Range (-90, 90)));
		}

		if (isEnding) {
			Invoke ("Chirp", Random.Range (3f, 8f));
		}

		// Captured at the end of Start, so the conveyor branch keeps restoring the rotation the
		// bot spawned with.
		initialRotation = transform.rotation;
	}

	void Jump()
	{
		// Removing constraints lets the impulse and torque move and spin the body; Jump then
		// reschedules itself every 3–6 s.
		rigidBody.constraints = RigidbodyConstraints.None;
		rigidBody.AddForce(Vector3.up*0.02f, ForceMode.Impulse);
		rigidBody.AddTorque(new Vector3(0.2f,0.2f,0.2f), ForceMode.Impulse);
		Invoke("Jump", Random.Range(3f, 6f));
	}

	// Update is called once per frame
	void Update () {

		// Jumping or tunnel-pushed bots are left entirely to physics.
		if (jumping || offConveyor)
			return;
		
		if (onConveyor) {
			transform.rotation = initialRotation;
			if (introConveyor != null && introConveyor.active) {
				// Velocities are cleared every frame so physics cannot drift the bot while
				// Translate, in local space, moves it about 2 units per second along its own -x.
				rigidBody.velocity = Vector3.zero;
				rigidBody.angularVelocity = Vector3.zero;
				transform.Translate (-2f * Time.deltaTime, 0f, 0f);

			}

		} else {
			timer += Time.deltaTime;
			if (timer > targetTime) {
				qTo = Quaternion.Euler (new Vector3 (Random.Range (-180, 180), 0f, Random.Range (-90, 90)));
				timer = 0f;
				targetTime = Random.Range (1f, 5f);
			}
			// With rotateSpeed 3 at 60 fps the slerp fraction is 0.05 per frame, so the bot eases
			// toward qTo instead of snapping.
			transform.rotation = Quaternion.Slerp (transform.rotation, qTo, Time.deltaTime * rotateSpeed);
		}
	}

	public void GoIn() {
		// Setting jumping also makes Update return early from now on; the next hop comes 8–12 s
		// later.
		jumping = true;
		Invoke ("Jump", Random.Range (8f, 12f));
		if (audioFX != null && audioFX.isActiveAndEnabled) {
			audioFX.Play ();
		}
	}

	void Chirp() {
		if (audioFX != null && audioFX.isActiveAndEnabled) {
			audioFX.pitch = Random.Range(0.7f, 1.1f);
			audioFX.Play ();
		}
		// Rescheduled whether or not audio played, so the chirp loop keeps running.
		Invoke ("Chirp", Random.Range (3f, 8f));
	}
}
