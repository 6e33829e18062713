/*
 * Stamps balls that enter its trigger: each is pulled to the mechanism centre, an animation and
 * sound play, and after 2 s the heart container's z scale is lerped to a level chosen by what
 * entered. A Player in Normal mode fills it to 0.75, gets braveMaterial and, when save data
 * exists, is saved as the selected ball; in Malfunction mode the level drops to 0, the heart
 * stops, and this and the extractor's indicators start blinking. Other objects fill 0.25 the first
 * time and 0.05 after. Child indices in Start (5 the centre, 6 the indicator) must match the
 * hierarchy.
 */
using System.Collections;
using UnityEngine;

public class IntroStamperController : MonoBehaviour {
	public enum Mode {Normal, Malfunction};
	public Mode mode = Mode.Normal;
	public GameObject HeartContainer;
	public Material braveMaterial;
	public AudioClip normalSound;
	public AudioClip malfunctionSound;
	private AudioSource audioSource;

	private GameObject ContainerScale;
	private Animator heart;

	private Animator anim;
	/// <summary>
	/// normal and malfunction record which animator bool to clear on exit; started blocks new
	/// entries until something leaves.
	/// </summary>
	private bool normal = false;
	private bool malfunction = false;
	/// <summary>
	/// Only the first box gets the 0.25 level; later boxes get 0.05.
	/// </summary>
	private bool first = false;
	private bool started = false;

	private Transform mechanismCenter;

	/// <summary>
	/// Public but hidden so IntroExtractorController.StartHeart can switch this indicator off
	/// directly.
	/// </summary>
	[HideInInspector]
	public bool indicatorOff = true;
	public float blinkInterval = 1f;
	[HideInInspector]
	public MeshRenderer indicator;
	[HideInInspector]
	public MeshRenderer glow;
	public Color colorOn;
	public Color glowColor;
	private Color colorOff;

	public bool isIntro;

	void Start () {
		audioSource = GetComponent<AudioSource>();
		anim = GetComponent<Animator>();

		ContainerScale = HeartContainer.transform.GetChild(1).gameObject;
		heart = HeartContainer.transform.GetChild(2).GetComponent<Animator>();

		mechanismCenter = transform.GetChild(5);

		indicator = transform.GetChild(6).GetComponent<MeshRenderer>();
		colorOff = indicator.material.color;
		glow = indicator.transform.GetChild(0).GetComponent<MeshRenderer>();
		glow.material.color = glowColor;

		if(!isIntro){
			InvokeRepeating("StartBlinking", blinkInterval, blinkInterval);			
		}else{
			// In the intro the heart moves straight away and the indicator stays still until
			// StopHeart.
			heart.SetTrigger("Move");
		}
	}

	void OnTriggerEnter(Collider collider){
		if(started)
			return;

		// started is set by PlayAnimation, which both branches below call, so a second entry waits
		// for an exit.
		StartCoroutine(SetPosition(collider, 2f));

		if(collider.gameObject.tag.Equals("Player")){
			if(mode == Mode.Normal){
				PlayAnimation(true);
				StartCoroutine(Scale(0.75f, 2f, 2f, collider.gameObject.GetComponent<MeshRenderer>(), true));
			}else{
				PlayAnimation(false);
				StartCoroutine(Scale(0f, 1f, 2f, collider.gameObject.GetComponent<MeshRenderer>(), false));
			}
		}else{ //box
			PlayAnimation(true);
			if(!first){
				StartCoroutine(Scale(0.25f, 2f, 2f, collider.gameObject.GetComponent<MeshRenderer>(), false));
				first = true;
			}else{
				StartCoroutine(Scale(0.05f, 2f, 2f, collider.gameObject.GetComponent<MeshRenderer>(), false));
			}
		}
	}

	/// <summary>
	/// Same 5%-per-step pull as the extractor's, but the body is made non-kinematic again once
	/// within 0.01 units.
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

		if(r != null){
			r.isKinematic = false;
		}
	}

	private void PlayAnimation(bool ok){
		started = true;

		if(ok){
			normal = true;
			anim.SetBool("Success", true);
			audioSource.clip = normalSound;
		}else{
			malfunction = true;
			anim.SetBool("Failed", true);
			audioSource.clip = malfunctionSound;
		}

		audioSource.Play();
	}

	void OnTriggerExit(Collider collider){
		if(normal){
			anim.SetBool("Success", false);
			normal = false;
		}
		if(malfunction){
			anim.SetBool("Failed", false);
			malfunction = false;
		}
			
		started = false;
	}

	/// <summary>
	/// newLevel 0 skips ChangeSkin, so a malfunction keeps the ball's skin and instead stops the
	/// heart when the drain ends. For 0.75 the loop runs 2 s, each step lerping by elapsed/2 toward
	/// 0.75.
	/// </summary>
	private IEnumerator Scale(float newLevel, float time, float delay, MeshRenderer skin, bool playerStamped){
		yield return new WaitForSeconds(delay);

		float elapsedTime = 0;
		if(newLevel != 0){
			ChangeSkin(skin, newLevel, playerStamped);
		}

		while(elapsedTime < time)
		{
			ContainerScale.transform.localScale = Vector3.Lerp(ContainerScale.transform.localScale, new Vector3(ContainerScale.transform.localScale.x, ContainerScale.transform.localScale.y, newLevel), (elapsedTime / time));
			elapsedTime += Time.deltaTime;
			yield return new WaitForSeconds(0.01f);
		}

		if(newLevel == 0){
			StopHeart();
		}
	}

	private void StopHeart(){
		heart.SetTrigger("Stop");
		// Blinking starts immediately with no delay, unlike Start's first tick after
		// blinkInterval.
		InvokeRepeating("StartBlinking", 0f, blinkInterval);

		// Starts blinking on the first IntroExtractorController found in the scene.
		IntroExtractorController extractor = FindObjectOfType<IntroExtractorController>();
		extractor.InvokeRepeating("StartBlinking", 0f, blinkInterval);
	}

	private void ChangeSkin(MeshRenderer skin, float newLevel, bool playerStamped){
		// The player level 0.75 turns the ball to 270° about x and holds it kinematic for 2 s; box
		// levels 0.25 and 0.05 only get the material.
		if(newLevel == 0.75f || newLevel == 0){
			skin.gameObject.transform.localRotation = Quaternion.Euler(270f, 0f, 0f);
			Rigidbody pRigidbody = skin.gameObject.GetComponent<Rigidbody>();
			pRigidbody.isKinematic = true;
			StartCoroutine(Release(pRigidbody, 2f));
		}

		skin.material = braveMaterial;

		// Selects the index one past the listed unlockable balls, e.g. 6 with 5 names, and saves
		// at once; skipped when either singleton is absent.
		if(playerStamped && SaveController.saveController != null && UnlockableInfoData.unlockableData != null){
			SaveController.saveController.saveData.ballSelected = UnlockableInfoData.unlockableData.ballNames.Length + 1;
			SaveController.saveController.saveData.ballType = BallController.BallType.Normal;
			SaveController.saveController.Save();
		}
	}

	private IEnumerator Release(Rigidbody r, float delayTime){
		yield return new WaitForSeconds(delayTime);
		r.isKinematic = false;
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
