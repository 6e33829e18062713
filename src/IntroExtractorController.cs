/*
 * Drains the heart container when a Player ball enters the trigger: the ball is pulled to the
 * mechanism centre, a success animation and sound play, and after 2 s the container's z scale is
 * lerped toward newLevel. Start caches parts by fixed child index (container child 1 is the scaled
 * part, child 2 the heart animator; own child 4 the centre, child 5 the indicator with its glow as
 * first child), so the hierarchy order matters. Once a Player has triggered it, later entries are
 * ignored. Reaching level 1 stops the indicators here and on the stamper; reaching 0 restarts
 * blinking.
 */
using System.Collections;
using UnityEngine;

public class IntroExtractorController : MonoBehaviour {
	public enum Mode {Normal, Final};
	public Mode mode = Mode.Normal;
	/// <summary>
	/// Target z scale for the container; Scale compares it exactly against 1 and 0 to choose the
	/// heart and blinking behaviour.
	/// </summary>
	public float newLevel = 0.2f;
	/// <summary>
	/// Initial z scale applied to the container in Start.
	/// </summary>
	public float currentLevel = 0f;

	public GameObject HeartContainer;
	public ButtonController buttonForFinalDoor;

	private GameObject ContainerScale;
	private Animator heart;

	public AudioClip normalSound;
	public AudioClip finalSound;
	private AudioSource audioSource;
	private Animator anim;
	/// <summary>
	/// Set when a Player triggers and not cleared anywhere in this class, so the extraction runs at
	/// most once.
	/// </summary>
	private bool animationPlayed = false;

	private Transform mechanismCenter;

	/// <summary>
	/// Toggled by StartBlinking; true means the next tick turns the light on.
	/// </summary>
	private bool indicatorOff = true;
	public float blinkInterval = 1f;
	private MeshRenderer indicator;
	private MeshRenderer glow;
	public Color colorOn;
	public Color glowColor;
	private Color colorOff;

	public bool isIntro;
	private IntroStamperController stamper;

	void Start () {
		audioSource = GetComponent<AudioSource>();
		anim = GetComponent<Animator>();

		ContainerScale = HeartContainer.transform.GetChild(1).gameObject;
		// Only the z axis holds the fill level; x and y keep their authored values.
		ContainerScale.transform.localScale = new Vector3(ContainerScale.transform.localScale.x, ContainerScale.transform.localScale.y, currentLevel);

		heart = HeartContainer.transform.GetChild(2).GetComponent<Animator>();

		mechanismCenter = transform.GetChild(4);

		indicator = transform.GetChild(5).GetComponent<MeshRenderer>();
		colorOff = indicator.material.color;
		glow = indicator.transform.GetChild(0).GetComponent<MeshRenderer>();
		glow.material.color = glowColor;

		if(!isIntro){
			// In the intro, blinking waits until the stamper starts it or an extraction ends at
			// level 0.
			InvokeRepeating("StartBlinking", blinkInterval, blinkInterval);
		}
	}

	void OnTriggerEnter(Collider collider){
		if(animationPlayed)
			return;

		// Any collider is pulled toward the centre; only a Player also starts the animation and
		// drain.
		StartCoroutine(SetPosition(collider, 2f));

		if(collider.gameObject.tag.Equals("Player")){
			if(mode == Mode.Normal){
				PlayAnimation(false);
				animationPlayed = true;
				// Scale waits the 2 s delay, then lerps for 1 s.
				StartCoroutine(Scale(1f, 2f, collider.gameObject.GetComponent<MeshRenderer>()));
			}else{
				PlayAnimation(true);
				animationPlayed = true;
				StartCoroutine(Scale(1f, 2f, collider.gameObject.GetComponent<MeshRenderer>()));
			}
		}
	}

	/// <summary>
	/// The body is made kinematic so physics does not fight the move, and each step covers 5% of
	/// the remaining distance until within 0.01 units; from 1 unit away that is about 90 steps
	/// (0.95^90 ≈ 0.0099). The body stays kinematic here until Release frees it.
	/// </summary>
	private IEnumerator SetPosition(Collider col, float time){
		Rigidbody r = col.GetComponent<Rigidbody>();
		if(r != null){
			r.isKinematic = true;
		}

		while(Vector3.Distance(col.transform.position, mechanismCenter.position) > 0.01f){
			col.transform.position = Vector3.Lerp(col.transform.position, mechanismCenter.position, 0.05f);
			yield return new WaitForSeconds(0.01f);	
		}
	}

	private void PlayAnimation(bool final){
		if(!final){
			anim.SetTrigger("Success");
			audioSource.clip = normalSound;
		}else{
			anim.SetTrigger("SuccessFinal");
			audioSource.clip = finalSound;
		}

		audioSource.Play();
	}

	/// <summary>
	/// Each step lerps from the current scale toward newLevel by elapsed/time, so later steps close
	/// more of the remaining gap; elapsed grows by the frame delta.
	/// </summary>
	private IEnumerator Scale(float time, float delay, MeshRenderer skin){
		yield return new WaitForSeconds(delay);

		Rigidbody pRigidbody = skin.gameObject.GetComponent<Rigidbody>();
		// The ball is held kinematic and Release frees it 1 s later, while the drain is still
		// running.
		pRigidbody.isKinematic = true;

		float elapsedTime = 0;
		StartCoroutine(Release(pRigidbody, 1f));
		while(elapsedTime < time)
		{
			ContainerScale.transform.localScale = Vector3.Lerp(ContainerScale.transform.localScale, new Vector3(ContainerScale.transform.localScale.x, ContainerScale.transform.localScale.y, newLevel), (elapsedTime / time));
			elapsedTime += Time.deltaTime;
			yield return new WaitForSeconds(0.01f);
		}

		// A full level starts the heart and silences both indicators; any other level only pulses
		// the heart for 1.5 s.
		if(newLevel == 1f){
			StartHeart();
		}else{
			heart.SetTrigger("Move");
			Invoke("StopHeart", 1.5f);
		}

		if(newLevel == 0){
			InvokeRepeating("StartBlinking", blinkInterval, blinkInterval);
		}
	}

	/// <summary>
	/// Stops blinking and forces the indicator off, then does the same to the first
	/// IntroStamperController found, through its public fields.
	/// </summary>
	private void StartHeart(){
		heart.SetTrigger("Move");
		
		CancelInvoke("StartBlinking");
		indicator.material.color = colorOff;
		glow.enabled = false;
		indicatorOff = true;

		IntroStamperController stamper = FindObjectOfType<IntroStamperController>();
		stamper.CancelInvoke("StartBlinking");
		stamper.indicator.material.color = colorOff;
		stamper.glow.enabled = false;
		stamper.indicatorOff = true;
	}

	private void StopHeart(){
		heart.SetTrigger("Stop");
	}

	private IEnumerator Release(Rigidbody r, float delayTime){
		yield return new WaitForSeconds(delayTime);
		r.isKinematic = false;

		// Optional; when set, releasing the ball also activates that button.
		if(buttonForFinalDoor != null){
			buttonForFinalDoor.activated = true; 
			buttonForFinalDoor.Activated();
		}
	}

	void StartBlinking(){
		if(indicatorOff){
			indicator.material.color = colorOn;
			glow.enabled = true;
			indicatorOff = false;
		}else{
			indicator.material.color = colorOff;
			glow.enabled = false;
			indicatorOff = true;
		}
	}
}
