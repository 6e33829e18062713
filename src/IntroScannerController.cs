/*
 * Plays a pass or fail scan animation and sound for whatever enters the trigger. In EjectFriend
 * mode a Player passes and a Friend fails; EjectPlayer reverses that; any other object passes.
 * Leaving the trigger clears whichever animator bool was set, so the next entry can replay it.
 */
using UnityEngine;

public class IntroScannerController : MonoBehaviour {
	public enum Mode {EjectFriend, EjectPlayer};
	public Mode mode = Mode.EjectFriend;
	public AudioClip scanOKSound;
	public AudioClip scanFailedSound;
	private AudioSource audioSource;

	private Animator anim;
	private bool scanOK = false;
	private bool scanFailed = false;
	void Start () {
		audioSource = GetComponent<AudioSource>();
		anim = GetComponent<Animator>();
	}

	void OnTriggerEnter(Collider collider){
		if(collider.gameObject.tag.Equals("Player")){
			if(mode == Mode.EjectFriend){
				PlayAnimation(true);
			}else{
				PlayAnimation(false);
			}
		}else if(collider.gameObject.tag.Equals("Friend")){
			if(mode == Mode.EjectPlayer){
				PlayAnimation(true);
			}else{
				PlayAnimation(false);
			}
		}else{ //cube ball
			PlayAnimation(true);
		}
	}

	private void PlayAnimation(bool ok){
		if(ok){
			scanOK = true;
			anim.SetBool("ScanOK", true);
			audioSource.clip = scanOKSound;
		}else{
			scanFailed = true;
			anim.SetBool("ScanFailed", true);
			audioSource.clip = scanFailedSound;
		}

		audioSource.Play();
	}

	/// <summary>
	/// Any exit resets both flags, even if another object is still inside.
	/// </summary>
	void OnTriggerExit(Collider collider){
		if(scanOK){
			anim.SetBool("ScanOK", false);
			scanOK = false;
		}
		if(scanFailed){
			anim.SetBool("ScanFailed", false);
			scanFailed = false;
		}
	}
}
