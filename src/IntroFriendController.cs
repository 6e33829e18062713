/*
 * Makes a breakable ball shatter on its first collision with a Floor-tagged object or the object
 * named Mechanism_Smasher_Plate: it hides its own renderer and hands its position, rotation and
 * velocity to the brokenFriend fracture object, which is then exploded. Start copies this ball's
 * material onto every fragment so the pieces match.
 */
using UnityEngine;

public class IntroFriendController : MonoBehaviour {
	public bool isIndestructible = false;
	public bool isJumping = false;
	public AudioClip hedrieAlert;
	public GameObject brokenFriend;
	public AudioClip friendBreaking;
	private Rigidbody m_Rigidbody;
	private AudioSource friendSound;
	private bool destroyed = false;

	void Start() {
		SetFracturedBallMaterial ();
		friendSound = GetComponent<AudioSource> ();
		m_Rigidbody = GetComponent<Rigidbody> ();
	}

	void SetFracturedBallMaterial()
	{
		MeshRenderer[] pieces = brokenFriend.GetComponentsInChildren<MeshRenderer> ();
		foreach (MeshRenderer mr in pieces) {
			mr.material = GetComponent<Renderer> ().material;
		}
	}

	void OnCollisionEnter(Collision col){
		// destroyed blocks a second shatter during the 7 s before removal.
		if(destroyed || isIndestructible)
			return;

		if(col.gameObject.CompareTag("Floor") || col.gameObject.name == "Mechanism_Smasher_Plate"){
			DestroyFriend();

			destroyed = true;
		}
	}
		
	void DestroyFriend(){
		GetComponent<Renderer> ().enabled = false;
		brokenFriend.transform.position = transform.position;
		brokenFriend.transform.rotation = transform.rotation;
		brokenFriend.GetComponent<Rigidbody> ().velocity = m_Rigidbody.velocity;
		brokenFriend.GetComponent<FracturedObject> ().Explode (transform.position, 0f);

		friendSound.clip = friendBreaking;
		friendSound.loop = false;
		friendSound.pitch = 1f;
		friendSound.Play ();

		// The delay leaves time for the breaking sound before the object is removed.
		Destroy (gameObject, 7f);
	}

	public void PlaySound(){
		friendSound.clip = hedrieAlert;
		friendSound.loop = false;
		friendSound.pitch = 1f;
		friendSound.Play ();
	}
}
