/*
 * Drives a player ball through a level with physics: it turns the chosen control scheme into
 * forces on a Rigidbody, breaks the ball on hard impacts, and runs the level clock, the three star
 * goals and the end-of-level save. Start sets everything up once: save data, ball-type modifiers,
 * audio sources, the broken-ball copy and the camera's grayscale effect. It also clears the static
 * input and level flags. FixedUpdate handles movement, jumping and the landing marker. Update
 * advances the timer and reacts to the fail and levelDone flags, either breaking the ball or
 * saving progress and pressing the victory or defeat button. The finished flag gates most of this;
 * Start and ResetToCheckPoint clear it, and ResetToCheckPoint rebuilds the broken ball from its
 * backup and moves the ball to the last checkpoint or its start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Audio;
using Lean;
using UnityStandardAssets.ImageEffects;
using UnityStandardAssets.CrossPlatformInput;

public class BallController : MonoBehaviour
{

    /// <summary>
    /// In non-cutscene levels LoadSave overwrites this with the saved choice before Start applies
    /// the per-type modifiers.
    /// </summary>
    public enum BallType { Normal, Armored, Jumpy, Speedy }
    public BallType ballType;

    public float ballSpeed = 7.0f;
    public AudioMixer audioMixer;
    public AudioClip wallHit;
    public AudioClip victorySound;
    public AudioClip loseSound;
    public AudioClip ballBreakingSound;
    public AudioClip ballRoll;
    public AudioClip ballRollGlass;
    public AudioClip ballRollPlastic;
    public AudioClip ballRollMetal;
    /// <summary>
    /// Start scales this per type (Jumpy and Speedy ×1.2, Armored ×10000) and then copies the
    /// result into initialMinDamageToBreak, which NormalizeDamage restores.
    /// </summary>
    public float minDamageToBreak = 5.0f;

    [HideInInspector]
    public float initialMinDamageToBreak = 5.0f;

    /// <summary>
    /// Scales the collision's speed along the contact normal into the damage value that is compared
    /// with minDamageToBreak.
    /// </summary>
    public float damageMultiplier = 1.5290519f;

    /// <summary>
    /// Accumulated in Update once startTimer is set; rounded to whole seconds both for the
    /// on-screen clock and for the saved best time.
    /// </summary>
    double timeSinceStart;
    /// <summary>
    /// Read by FixedUpdate under control schemes 0 and 1; Start and ResetToCheckPoint clear them
    /// because static values outlive the scene.
    /// </summary>
    public static bool up = false, down = false, left = false, right = false, jump = false;
    [HideInInspector]
    public bool jumpEnabled;

    /// <summary>
    /// Refreshed every physics step by a short downward raycast; it gates jumping, the speed limit,
    /// rolling sounds and the landing marker.
    /// </summary>
    bool isGrounded;
    [HideInInspector]
    public float distToGround;

    /// <summary>
    /// Once set, by a hard impact, a Floor contact or any other code, the next Update breaks the
    /// ball and clears the flag again.
    /// </summary>
    [HideInInspector]
    public bool fail = false;

    /// <summary>
    /// Update runs the victory path once when this is true and then resets it.
    /// </summary>
    public static bool levelDone = false;

    /// <summary>
    /// When set, movement, the clock, collision handling and rolling sounds stop, and the grayscale
    /// effect rises toward full.
    /// </summary>
    [HideInInspector]
    public bool finished = false;


    public static int treasures = 0;

    Rigidbody m_Rigidbody;


    //Variables for broken ball
    public GameObject brokenBall;
    /// <summary>
    /// Inactive copy made in Start, so each reset can instantiate a fresh fractured ball after the
    /// previous one has exploded.
    /// </summary>
    GameObject brokenBallBackup;
    GameObject shadow;

    /// <summary>
    /// Filled in Start by component order: hits and breaking, ticking clock, generic rolling, then
    /// win or lose sounds.
    /// </summary>
    AudioSource ballAudio, ballRollingAudio, tickingClock, winLoseAudio;

    [HideInInspector]
    public bool tickingPlayed = false;

    /// <summary>
    /// A hit sound plays only when squared speed drops by more than this between the last physics
    /// step and the impact.
    /// </summary>
    float crashThreshold = 5.0f;
    int gemsCollected = 0;

    [HideInInspector]
    public bool startTimer;

    bool accelerometerSetup;
    Quaternion calibrationQuaternion;
    /// <summary>
    /// Holds squared speed, not speed; it is recorded at the end of each FixedUpdate and used for
    /// impact sounds and rolling volume.
    /// </summary>
    float oldVelocity;

    public GameObject[] controls;
    public Image timeIndicator;
    public Text levelTime, targetTime;
    public GameObject recordIcon;
    public Image[] gems;
    public Image puzzle;

    public GameObject commandPanel, pausePanel;
    public Button defeatButton, victoryButton;

    public GameObject loadingView;
    public Sprite[] powersIcons;
    public static VictoryData victoryData;

    /// <summary>
    /// Star 1 is the time goal. It starts true and is lost when the clock passes target. The
    /// alreadyDone flags come from the save, so SaveGame awards each star only once.
    /// </summary>
    bool star1alreadyDone;
    bool star1 = true, star2 = false, star2alreadyDone;
    bool star3 = false, star3alreadyDone;
    /// <summary>
    /// Overwritten in Start with the target text's alpha; the time indicator fades back to it when
    /// the time star is lost.
    /// </summary>
    float initialAlpha = 0.2f;
    Color initialColor, finalColor;
    /// <summary>
    /// Target time in seconds. LoadSave replaces the default with the best time once the time star
    /// is earned, or with the level's time otherwise.
    /// </summary>
    int target = 40;
    Vector3 targetOffset = new Vector3(0f, 0.2f, 0f);
    bool newRecord;
    FadingGrayscale grayscale;

    /// <summary>
    /// Start turns this duration into an absolute Time.time; PauseGame ignores pause requests
    /// before that moment.
    /// </summary>
    [HideInInspector]
    public float initialDelay = 1f;
    public bool cutscene;
    /// <summary>
    /// The ball's second child, a marker projected onto the ground below while the ball is
    /// airborne.
    /// </summary>
    GameObject targetForFall;
    Material targetForFallMaterial;

    public static bool friendSaved;
    public static bool restarting;
    /// <summary>
    /// Axis values smaller than this in magnitude are treated as zero for the gamepad and tilt
    /// schemes.
    /// </summary>
    float deadZone = 0.1f;
    float tiltSensitivityMultiplier = 0.5f;

    /// <summary>
    /// Squared cap, so speed can be checked without a square root. For example, ballSpeed 7 × 0.65
    /// = 4.55, which gives 20.7025.
    /// </summary>
    float sqrMaxVelocity;
    float maxVelocity = 0.65f;

    /// <summary>
    /// Found once by name in PauseGame and then reused.
    /// </summary>
    Transform resumeButton;

    [HideInInspector]
    public bool controlChoiceShown;

    Button pauseButton;
    AudioSource ballRollingAudioPlastic;
    AudioSource ballRollingAudioGlass;
    AudioSource ballRollingAudioMetal;

    /// <summary>
    /// Time.time after which the next Concrete hit sound may play, giving a half-second cooldown.
    /// </summary>
    float lastHit;
    [HideInInspector]
    public GameObject checkpoint;

    /// <summary>
    /// Respawn pose used by ResetToCheckPoint when no checkpoint has been reached.
    /// </summary>
    Vector3 initialPosition;
    Quaternion initialRotation;

    void Start()
    {
        initialPosition = transform.position;
        initialRotation = transform.rotation;

        restarting = false;
        loadingView.SetActive(true);

        LeanLocalization.GetInstance().SetLanguage(SettingsData.languageName);
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        // The collider's half height in world units. The grounded raycast reaches this far plus
        // 0.1 from the ball's centre.
        distToGround = GetComponent<SphereCollider>().bounds.extents.y;
        initialDelay = Time.time + initialDelay;

        if (!cutscene)
        {
            // Must run before the switch, because it replaces ballType with the saved choice that
            // the modifiers then apply to.
            LoadSave();
            GameObject ballTypeIndicator = victoryButton.transform.parent.Find("BallType").gameObject;
            ballTypeImage = ballTypeIndicator.GetComponent<Image>();

            switch (ballType)
            {
                case BallType.Jumpy:
                    jumpEnabled = true;
                    // With the default threshold of 5, a Jumpy ball breaks above 6.
                    minDamageToBreak *= 1.2f;
                    if (ballTypeImage != null)
                    {
                        ballTypeImage.sprite = powersIcons[0];
                        Color c = Color.white;
                        c.a = 1.0f;
                        ballTypeImage.color = c;
                    }
                    break;
                case BallType.Armored:
                    jumpEnabled = false;
                    // Armored: 5 becomes 50000, and speed drops to about 6.36 from 7. Update and
                    // OnCollisionEnter also skip the grayscale effect for this type.
                    minDamageToBreak *= 10000;
                    ballSpeed /= 1.1f;
                    if (ballTypeImage != null)
                    {
                        ballTypeImage.sprite = powersIcons[1];
                        Color c = Color.white;
                        c.a = 1.0f;
                        ballTypeImage.color = c;
                    }
                    break;
                case BallType.Speedy:
                    jumpEnabled = false;
                    minDamageToBreak *= 1.2f;
                    // Speedy: 7 becomes 8.75.
                    ballSpeed *= 1.25f;
                    if (ballTypeImage != null)
                    {
                        ballTypeImage.sprite = powersIcons[2];
                        Color c = Color.white;
                        c.a = 1.0f;
                        ballTypeImage.color = c;
                    }
                    break;
                default:
                    jumpEnabled = false;
                    break;
            }
            ShowControls();

            timeSinceStart += Time.deltaTime;
            levelTime.text = "0:00";
            // Formats target as m:ss, for example 65 gives "· 1:05". The victory path later splits
            // on the space to get "1:05".
            if (target % 60 < 10)
            {
                targetTime.text = "· " + (target / 60) + ":0" + (target % 60);
            }
            else
            {
                targetTime.text = "· " + (target / 60) + ":" + (target % 60);
            }
            // The level clock pulses between these two colours once the target time is near.
            initialAlpha = targetTime.color.a;
            initialColor = levelTime.color;
            finalColor = targetTime.color;
        }
        else
        {
            // Cutscenes only take the selected ball material and skip saves, stars and controls.
            if (SaveController.saveController != null)
            {
                GetComponent<Renderer>().material = SaveController.saveController.ballMaterials[SaveController.saveController.saveData.ballSelected];
            }
        }

        up = false;
        down = false;
        left = false;
        right = false;
        jump = false;
        fail = false;
        levelDone = false;
        finished = false;
        startTimer = false;
        friendSaved = false;

        treasures = 0;

        // Runs before any AddComponent below, so only the four sources already on the object are
        // picked up. At least four are expected.
        foreach (AudioSource audio in GetComponents<AudioSource>())
        {
            if (ballAudio == null)
            {
                ballAudio = audio;
            }
            else if (tickingClock == null)
            {
                tickingClock = audio;
            }
            else if (ballRollingAudio == null)
            {
                ballRollingAudio = audio;
            }
            else if (winLoseAudio == null)
            {
                winLoseAudio = audio;
            }
        }

        string mixerGroupToFind = "World";
        // Uses the first mixer group matching "World" as the output for the material rolling
        // loops.
        AudioMixerGroup rollingGroup = audioMixer.FindMatchingGroups(mixerGroupToFind)[0];
        // Each material loop starts at volume 0 and keeps playing; PlayRollingSound and
        // MuteRollingSounds only change its volume.
        if (ballRollPlastic != null)
        {
            ballRollingAudioPlastic = gameObject.AddComponent<AudioSource>();
            ballRollingAudioPlastic.clip = ballRollPlastic;
            ballRollingAudioPlastic.loop = true;
            ballRollingAudioPlastic.volume = 0;
            ballRollingAudioPlastic.outputAudioMixerGroup = rollingGroup;
            ballRollingAudioPlastic.Play();
        }
        if (ballRollGlass != null)
        {
            ballRollingAudioGlass = gameObject.AddComponent<AudioSource>();
            ballRollingAudioGlass.clip = ballRollGlass;
            ballRollingAudioGlass.loop = true;
            ballRollingAudioGlass.volume = 0;
            ballRollingAudioGlass.outputAudioMixerGroup = rollingGroup;
            ballRollingAudioGlass.Play();
        }
        if (ballRollMetal != null)
        {
            ballRollingAudioMetal = gameObject.AddComponent<AudioSource>();
            ballRollingAudioMetal.clip = ballRollMetal;
            ballRollingAudioMetal.loop = true;
            ballRollingAudioMetal.volume = 0;
            ballRollingAudioMetal.outputAudioMixerGroup = rollingGroup;
            ballRollingAudioMetal.Play();
        }

        audioMixer.SetFloat("MusicVol", SettingsData.music);
        audioMixer.SetFloat("SFXVol", SettingsData.sound);


        m_Rigidbody = GetComponent<Rigidbody>();

        // Relies on the hierarchy: child 0 is the shadow and child 1 is the landing marker.
        shadow = transform.GetChild(0).gameObject;
        // The material is copied onto the pieces before the backup is cloned, so the backup
        // carries the ball's look.
        SetFracturedBallMaterial();
        CreateFracturedBallBackup();

        grayscale = Camera.main.GetComponent<FadingGrayscale>();
        grayscale.effectAmount = 0;
        grayscale.enabled = false;

        ToggleTestControls();

        targetForFall = transform.GetChild(1).gameObject;
        targetForFallMaterial = targetForFall.GetComponent<MeshRenderer>().material;

        // Called after the type modifiers so that the cap uses the final ballSpeed.
        SetMaxVelocity();
        pauseButton = commandPanel.transform.GetChild(0).GetChild(1).GetComponent<Button>();
        pauseButton.interactable = true;

        // Captured after type scaling, so restoring the damage threshold returns to the
        // type-adjusted value.
        initialMinDamageToBreak = minDamageToBreak;

        brokenBall.SetActive(false);

        sfxFade = GameObject.FindObjectOfType<SFXFade>();

        // Index 4 is the tilt panel; ResetToCheckPoint re-shows it for the tilt scheme.
        accelerometerPanel = controls[4];
    }

    /// <summary>
    /// With no SaveController, or when test controls are enabled, the test ball is set up through
    /// TempControllerChanger. Otherwise a fixed child of the PanelManager is hidden.
    /// </summary>
    private void ToggleTestControls()
    {
        if (SaveController.saveController == null)
        {
            (GameObject.FindObjectOfType(typeof(TempControllerChanger)) as TempControllerChanger).SetTestBall();
        }
        else if (!SettingsData.showTestControls)
        {
            PanelManager panel = FindObjectOfType<PanelManager>();
            if (panel != null)
            {
                panel.transform.GetChild(0).GetChild(2).gameObject.SetActive(false);
            }
        }
        else
        {
            (GameObject.FindObjectOfType(typeof(TempControllerChanger)) as TempControllerChanger).SetTestBall();
        }
    }

    /// <summary>
    /// Activates only the panel whose index matches the chosen scheme. It hides any "Jump"
    /// descendants for ball types that cannot jump, then fades the panel in.
    /// </summary>
    public void ShowControls()
    {
        Debug.Log(ballType);
        for (int i = 0; i < controls.Length; i++)
        {
            if (i == SettingsData.control)
            {
                controls[i].SetActive(true);
                if (ballType != BallType.Jumpy)
                {
                    Transform[] children = controls[i].GetComponentsInChildren<Transform>(true);
                    foreach (Transform child in children)
                    {
                        if (child.gameObject.name == "Jump")
                        {
                            child.gameObject.SetActive(false);
                        }
                    }
                }
                StartCoroutine(FadeCanvas(1, 20, i));
            }
        }
    }


	/// <summary>
	/// Snaps the parent CanvasGroup to the opposite alpha, then each frame moves the current alpha
	/// a fraction t of the way to the target. The loop lasts time seconds of scaled time, but the
	/// alpha gets close much earlier.
	/// </summary>
	IEnumerator FadeCanvas(float targetValue, float time, int index)
	{
		CanvasGroup group = controls[index].transform.parent.GetComponent<CanvasGroup>();
		if (targetValue == 1)
		{
			group.alpha = 0;
		}
		else
		{
			group.alpha = 1;
		}
		
		for (float t = 0.0f; t < 1.0f; t += Time.deltaTime / time)
		{
			group.alpha = Mathf.Lerp(group.alpha, targetValue, t);

			// During a fade-out the panel is deactivated once it is almost invisible. A Jumpy ball
			// also has its Jump button hidden.
			if (group.alpha < 0.01f && targetValue == 0)
			{
				controls[index].SetActive(false);
				if (ballType == BallType.Jumpy)
				{
					Transform[] children = controls[index].GetComponentsInChildren<Transform>(true);
					foreach (Transform child in children)
					{
                   		if (child.gameObject.name == "Jump")
						{
							child.gameObject.SetActive(false);
						}
                   	}
				}
			}
			yield return null;
		}
	}

    /// <summary>
    /// Fades out the panel for the current scheme; FadeCanvas deactivates it near the end.
    /// </summary>
    public void HideControls()
    {
        for (int i = 0; i < controls.Length; i++)
        {
            if (i == SettingsData.control)
            {
                StartCoroutine(FadeCanvas(0, 20, i));
            }
        }
    }

    /// <summary>
    /// Without a SaveController the level keeps its defaults: a 40 second target, no stars already
    /// earned, and the inspector's ball type.
    /// </summary>
    private void LoadSave()
    {
        if (SaveController.saveController == null)
        {
            return;
        }
        star1alreadyDone = SaveController.saveController.saveData.worlds[SettingsData.worldID].levels[SettingsData.levelID].timeReached;
        star2alreadyDone = SaveController.saveController.saveData.worlds[SettingsData.worldID].levels[SettingsData.levelID].gemsCollected;
        star3alreadyDone = SaveController.saveController.saveData.worlds[SettingsData.worldID].levels[SettingsData.levelID].puzzlePieceCollected;

        if (star1alreadyDone)
        {
            // Once the time star is owned, the target becomes the personal best, so the star
            // counts only when the player matches or beats it.
            target = SaveController.saveController.saveData.worlds[SettingsData.worldID].levels[SettingsData.levelID].bestTime;
            star1 = true;
            recordIcon.SetActive(true);
        }
        else
        {
            target = SaveController.saveController.saveData.worlds[SettingsData.worldID].levels[SettingsData.levelID].timeInSeconds;
        }
        if (star2alreadyDone)
        {
            // With the gem star already earned, all gem icons show full and the level's Gem
            // objects are removed.
            star2 = true;
            foreach (Image gem in gems)
            {
                Color c = gem.color;
                c.a = 1;
                gem.color = c;
            }
            GameObject[] gemsInLevel = GameObject.FindGameObjectsWithTag("Gem");
            foreach (GameObject gemGO in gemsInLevel)
            {
                gemGO.SetActive(false);
            }
        }
        if (star3alreadyDone)
        {
            star3 = true;
            Color c = puzzle.color;
            c.a = 1;
            puzzle.color = c;
            // Expects an active object tagged "Puzzle Piece" in the scene.
            GameObject.FindGameObjectWithTag("Puzzle Piece").SetActive(false);
        }

        ballType = SaveController.saveController.saveData.ballType;

        GetComponent<Renderer>().material = SaveController.saveController.ballMaterials[SaveController.saveController.saveData.ballSelected];
    }

    /// <summary>
    /// Gives every piece of the fractured ball, including inactive ones, the ball's own material
    /// instance.
    /// </summary>
    public void SetFracturedBallMaterial()
    {
        Material m = GetComponent<Renderer>().material;

        MeshRenderer[] renderers = brokenBall.GetComponentsInChildren<MeshRenderer>(true);

        foreach (MeshRenderer rend in renderers)
        {
            rend.material = m;
        }
    }

    private void CreateFracturedBallBackup()
    {
        brokenBallBackup = Instantiate(brokenBall, brokenBall.transform.position, brokenBall.transform.rotation);
        brokenBallBackup.SetActive(false);
    }

    void Update()
    {
        if (!finished)
        {
            if (startTimer && !cutscene)
            {
                timeSinceStart += Time.deltaTime;

                if (levelTime != null)
                {
                    // Rounded, so 59.6 s shows "1:00" and 65 s shows "1:05".
                    int seconds = Mathf.RoundToInt((float)timeSinceStart);
                    if (seconds % 60 < 10)
                    {
                        levelTime.text = (seconds / 60) + ":0" + (seconds % 60);
                    }
                    else
                    {
                        levelTime.text = (seconds / 60) + ":" + (seconds % 60);
                    }

                    if (star1)
                    {
                        // Starts the ticking within 10 seconds of the target; with target 40 it
                        // begins at 30 s. It plays once.
                        if (!tickingPlayed && Mathf.Abs(seconds - target) <= 10)
                        {
                            tickingClock.Play();
                            tickingPlayed = true;
                        }
                        if (tickingPlayed)
                        {
                            // PingPong swings between 0 and 1 each second, which makes the clock
                            // pulse.
                            float lerp = Mathf.PingPong(Time.time, 1.0f);
                            levelTime.color = Color.Lerp(initialColor, finalColor, lerp);
                        }
                        // Passing the target loses the time star for this run: the indicator and
                        // clock fade, and these checks stop because star1 is now false.
                        if (seconds > target)
                        {
                            StartCoroutine(AlphaFade(initialAlpha, 0.5f, timeIndicator));
                            StartCoroutine(TimeColorFade());
                            star1 = false;
                        }
                    }
                }
            }

            // Breaking happens here rather than in the collision callback, so any code that sets
            // fail goes through the same effects.
            if (fail)
            {
                StartCoroutine(DestroyBall());
                fail = false;
                if (tickingClock.isPlaying)
                {
                    tickingClock.Stop();
                }
                ballAudio.clip = ballBreakingSound;
                ballAudio.loop = false;
                ballAudio.pitch = 1f;
                ballAudio.Play();
                pauseButton.interactable = false;

                // During a restart no defeat screen is scheduled and finished stays false.
                if (restarting)
                {
                    return;
                }

                // The delay lets the break animation play before the defeat button is pressed.
                Invoke("EndRound", 1.5f);



                startTimer = false;
                finished = true;
            }
        }

        if (levelDone)
        {
            if (restarting)
            {
                return;
            }
            // The !finished check stops a ball that has already broken or won from saving and
            // winning again.
            if (victoryButton != null && !finished)
            {
                if (!cutscene)
                {
                    // SaveGame must run first: it sets newRecord and returns the unlocked world
                    // index used below. It also moves the level and world IDs on to the next
                    // level.
                    int unlockedWorld = SaveGame();
                    // Splitting "· 0:40" on the space keeps just "0:40".
                    victoryData = new VictoryData(star1, star1alreadyDone, star2, star2alreadyDone, star3, star3alreadyDone, targetTime.text.Split(' ')[1], levelTime.text, newRecord, unlockedWorld);
                }
                victoryButton.onClick.Invoke();
                m_Rigidbody.isKinematic = true;
                if (tickingClock.isPlaying)
                {
                    tickingClock.Stop();
                }
            }

            // ------------------ START VICTORY SOUND ------------------------ 
            if (victorySound != null && !finished)
            {
                winLoseAudio.clip = victorySound;
                winLoseAudio.Play();
            }
            // ------------------ END VICTORY SOUND ------------------------ 
            FBManager.LogAchievedLevelEvent(SceneManager.GetActiveScene().name);
            pauseButton.interactable = false;
            finished = true;
            levelDone = false;
        }

        // Ties the ticking pitch to timeScale, so it goes silent while paused at time scale 0 and
        // returns afterwards.
        if (tickingClock.isPlaying)
        {
            tickingClock.pitch = Time.timeScale;
        }

        // Armored balls never change the effect here. For other types it decays toward 0 while
        // playing, is switched off below 0.05, and creeps toward 1 once finished.
        if (ballType != BallType.Armored)
        {

            if (grayscale.enabled && grayscale.effectAmount < 0.05f)
            {
                grayscale.enabled = false;
                grayscale.effectAmount = 0;
            }
            if (!finished)
            {
                grayscale.effectAmount = Mathf.Lerp(grayscale.effectAmount, 0, Time.deltaTime);
            }
            else if (grayscale.effectAmount < 1)
            {
                grayscale.effectAmount = Mathf.Lerp(grayscale.effectAmount, 1, Time.deltaTime);
            }
        }

    }

    /// <summary>
    /// Scheduled by Update 1.5 s after a failure. It does nothing if the defeat button is missing
    /// or inactive by then.
    /// </summary>
    private void EndRound()
    {
        if (defeatButton == null || !defeatButton.isActiveAndEnabled)
        {
            return;
        }
        defeatButton.onClick.Invoke();
        if (loseSound != null)
        {
            winLoseAudio.clip = loseSound;
            winLoseAudio.Play();
        }
    }

    void FixedUpdate()
    {
        if (finished)
        {
            return;
        }

        float moveHorizontal = 0;
        float moveVertical = 0;
        Vector3 vectorHorizontal = Vector3.zero;


        // With fixed-size button input, a later flag wins when opposite ones are both set;
        // pressing up and down gives up.
        if (SettingsData.control == 0 || SettingsData.control == 1) //Buttons
        {
            if (down)
            {
                moveVertical = -1 * ballSpeed;
            }
            if (up)
            {
                moveVertical = 1 * ballSpeed;
            }
            if (left)
            {
                moveHorizontal = -1 * ballSpeed;
            }
            if (right)
            {
                moveHorizontal = 1 * ballSpeed;
            }
        }
        else if (SettingsData.control == 2 || SettingsData.control == 3) //Virtual gamepads
        {
            // Gamepad axes are dead-zoned and also packed into vectorHorizontal, which MoveBall
            // receives below.
            moveHorizontal = CrossPlatformInputManager.GetAxis("Horizontal");
            moveVertical = CrossPlatformInputManager.GetAxis("Vertical");
            if (Mathf.Abs(moveHorizontal) < deadZone)
            {
                moveHorizontal = 0;
            }
            if (Mathf.Abs(moveVertical) < deadZone)
            {
                moveVertical = 0;
            }
            if (moveHorizontal != 0 || moveVertical != 0)
            {
                Vector3 direction = new Vector3(moveHorizontal, 0.0f, moveVertical);
                vectorHorizontal = direction * ballSpeed;
            }
        }
        else if (SettingsData.control == 4) //Tilt
        {
            // Tilt gives no input until SetupAccelerometer has run. The early return also skips
            // jumping and the landing marker for this step.
            if (!accelerometerSetup)
            {
                return;
            }
            // Calibrated device x drives sideways movement and device y drives forward movement.
            Vector3 dir = FixedAcceleration(Input.acceleration);
            moveHorizontal = dir.x;
            moveVertical = dir.y;
            if (Mathf.Abs(moveHorizontal) < deadZone)
            {
                moveHorizontal = 0;
            }
            if (Mathf.Abs(moveVertical) < deadZone)
            {
                moveVertical = 0;
            }
            if (moveHorizontal != 0 || moveVertical != 0)
            {
                Vector3 direction = new Vector3(moveHorizontal, 0.0f, moveVertical);
                // For example, with sensitivity 1, ballSpeed 7 and tilt (0.4, 0, 0), the force
                // vector is (1.4, 0, 0).
                vectorHorizontal = SettingsData.sensitivity * direction * ballSpeed * tiltSensitivityMultiplier;
            }
        }

        // When the active scheme produced nothing, the keyboard or editor axes are used, whatever
        // the scheme.
        if (moveHorizontal == 0 && moveVertical == 0)
        {
            moveHorizontal = Input.GetAxis("Horizontal") * ballSpeed;
            moveVertical = Input.GetAxis("Vertical") * ballSpeed;
        }

        if (moveHorizontal != 0 || moveVertical != 0)
        {
            // A zero vectorHorizontal means the input came from buttons or the keyboard axes, so
            // it is built from the two floats.
            if (vectorHorizontal == Vector3.zero)
            {
                Vector3 movement = new Vector3(moveHorizontal, 0.0f, moveVertical);
                MoveBall(movement);
            }
            else
            {
                MoveBall(vectorHorizontal);
            }
        }

        // The ray length is the radius plus 0.1, so the ball counts as grounded only when a
        // surface is just under its centre.
        isGrounded = Physics.Raycast(transform.position, -Vector3.up, distToGround + 0.1f);
        if (jumpEnabled && isGrounded)
        {
            // A jump replaces vertical velocity with 5 and keeps horizontal motion. A jump also
            // starts the clock, like movement.
            if (jump || Input.GetAxis("Jump") > 0)
            {
                if (!startTimer)
                {
                    startTimer = true;
                }
                m_Rigidbody.velocity = new Vector3(m_Rigidbody.velocity.x, 5, m_Rigidbody.velocity.z);
            }
        }

        // Recorded before the physics step runs, so the collision callbacks can compare the speed
        // before impact with the speed after it.
        oldVelocity = m_Rigidbody.velocity.sqrMagnitude;

        if (!isGrounded)
        {
            if (!targetForFall.activeSelf)
            {
                targetForFall.SetActive(true);
            }

            // The marker's alpha rises by 0.02 per physics step, so it takes 50 steps to become
            // opaque.
            Color currentColor = targetForFallMaterial.color;
            if (currentColor.a != 1)
            {
                currentColor.a = currentColor.a + 0.02f;
                targetForFallMaterial.color = currentColor;
            }

            RaycastHit hit;
            if (Physics.Raycast(transform.position, -Vector3.up, out hit, 100f))
            {
                targetForFall.transform.position = hit.point + targetOffset;
                // Faces the marker down onto the hit surface, oriented by the parent's forward
                // direction, so the ball needs a parent transform.
                targetForFall.transform.rotation = Quaternion.LookRotation(-Vector3.up, transform.parent.forward);
            }
        }
        else
        {
            // Resetting alpha here makes the next fall fade the marker in from zero.
            targetForFall.SetActive(false);

            Color currentColor = targetForFallMaterial.color;
            currentColor.a = 0.0f;
            targetForFallMaterial.color = currentColor;

        }

    }

    /// <summary>
    /// The first movement starts the clock. Input is made camera-relative and flattened so the
    /// force stays horizontal. The cap applies only on the ground, so force in the air is never
    /// limited.
    /// </summary>
    void MoveBall(Vector3 targetDirection)
    {
        if (!startTimer)
        {
            startTimer = true;
        }
        targetDirection = Camera.main.transform.TransformDirection(targetDirection);
        targetDirection.y = 0;

        if (isGrounded)
        {
            targetDirection = LimitSpeed(targetDirection);
        }

        m_Rigidbody.AddForce(targetDirection * 1.5f);
    }

    /// <summary>
    /// Must be called again after any change to ballSpeed, because the cap is stored squared.
    /// </summary>
    public void SetMaxVelocity()
    {
        float maxVel = ballSpeed * maxVelocity;
        sqrMaxVelocity = maxVel * maxVel;
    }

    /// <summary>
    /// Above the cap the step simply adds no force; the ball is not slowed down.
    /// </summary>
    Vector3 LimitSpeed(Vector3 targetDirection)
    {
        if (m_Rigidbody.velocity.sqrMagnitude > sqrMaxVelocity)
        {
            return Vector3.zero;
        }
        return targetDirection;
    }

    /// <summary>
    /// The flag is set after calibrating, so the first calibration keeps the tilt panel open and
    /// later recalibrations hide it.
    /// </summary>
    public void SetupAccelerometer()
    {
        RecalibrateAccelerometer();
        accelerometerSetup = true;
    }

    GameObject accelerometerPanel;

    void HideAccelerometerPanel()
    {
        accelerometerPanel.SetActive(false);
    }

    public void RecalibrateAccelerometer()
    {
        if (accelerometerSetup)
        {
            HideAccelerometerPanel();
        }
        Vector3 acceleration = Input.acceleration;
        // The inverse rotation maps the device's current gravity reading to (0, 0, -1), so the
        // pose the player holds reads as level and tilts are measured from it.
        Quaternion rotateQuaternion = Quaternion.FromToRotation(new Vector3(0.0f, 0.0f, -1.0f), acceleration);
        calibrationQuaternion = Quaternion.Inverse(rotateQuaternion);
    }

    Vector3 FixedAcceleration(Vector3 acceleration)
    {
        return calibrationQuaternion * acceleration;
    }

    /// <summary>
    /// Impact handling works only while a wallHit clip is assigned and the ball is not finished.
    /// </summary>
    void OnCollisionEnter(Collision col)
    {
        if (wallHit != null && !finished)
        {
            if (col.collider != null && col.collider.sharedMaterial != null)
            {
                // Hit sounds on non-Concrete materials can play every time. Concrete is held to
                // the half-second cooldown, which restarts even when no sound played.
                if (!col.collider.sharedMaterial.name.Contains("Concrete") || Time.time > lastHit)
                {
                    AudioClip hit = MaterialImpactManager.GetHitSound(col.collider.sharedMaterial);
                    // Example: squared speed falls from 36 to 25, a drop of 11, which is above 5,
                    // so the sound plays.
                    if (oldVelocity - m_Rigidbody.velocity.sqrMagnitude > crashThreshold)
                    {
                        if (ballAudio.clip != hit)
                        {
                            ballAudio.clip = hit;
                        }

                        ballAudio.PlayOneShot(ballAudio.clip);
                    }
                    lastHit = Time.time + 0.5f;
                }
            }

            // "No Damage" surfaces skip damage completely. "Floor" breaks the ball at any speed.
            if (col.gameObject.CompareTag("No Damage"))
            {
                return;
            }
            if (col.gameObject.CompareTag("Floor"))
            {
                fail = true;
                return;
            }
            ContactPoint contact = col.contacts[0];
            Vector3 normal = contact.normal;
            Vector3 collisionImpact = col.relativeVelocity;
            // Only speed along the contact normal counts. A 4 m/s head-on hit gives about 6.1
            // damage, which breaks a Normal ball (5) and a Jumpy or Speedy ball (6).
            float damage = Vector3.Dot(normal, collisionImpact) * damageMultiplier;

            // Heavy hits flash the screen gray for non-Armored balls; Update fades the flash back
            // out.
            if (damage > 10 && ballType != BallType.Armored)
            {
                grayscale.enabled = true;
                grayscale.effectAmount = 1;
            }

            if (damage > minDamageToBreak)
            {
                fail = true;
            }
        }
    }

    /// <summary>
    /// Flashes the grayscale without any break check. Update fades the effect only for non-Armored
    /// balls.
    /// </summary>
    public void ApplyDamage()
    {
        grayscale.enabled = true;
        grayscale.effectAmount = 1;
    }

    /// <summary>
    /// Rolling sound is kept up every contact frame while grounded and playing.
    /// </summary>
    void OnCollisionStay(Collision col)
    {
        if (!finished && isGrounded)
        {
            PlayRollingSound(col);
        }
    }

    /// <summary>
    /// Leaving any collider mutes every rolling loop.
    /// </summary>
    void OnCollisionExit(Collision col)
    {
        MuteRollingSounds();
    }

    void MuteRollingSounds()
    {
        ballRollingAudio.volume = 0;
        if (ballRollingAudioPlastic != null)
        {
            ballRollingAudioPlastic.volume = 0;
        }
        if (ballRollingAudioGlass != null)
        {
            ballRollingAudioGlass.volume = 0;
        }
        if (ballRollingAudioMetal != null)
        {
            ballRollingAudioMetal.volume = 0;
        }
    }

    /// <summary>
    /// Volume is squared speed over 20, clamped to 0–1. At 3 m/s it is 9 / 20 = 0.45, and it is
    /// full from about 4.47 m/s. Unity's per-instance material names end in " (Instance)"; any
    /// other name uses the generic rolling source.
    /// </summary>
    void PlayRollingSound(Collision col)
    {
        float vol = Mathf.Clamp(oldVelocity / 20, 0, 1);
        switch (col.collider.material.name)
        {
            case "Glass (Instance)":
                if (ballRollingAudioGlass != null) { ballRollingAudioGlass.volume = vol; }
                break;
            case "Plastic (Instance)":
                if (ballRollingAudioPlastic != null) { ballRollingAudioPlastic.volume = vol; }
                break;
            case "Metal (Instance)":
                if (ballRollingAudioMetal != null) { ballRollingAudioMetal.volume = vol; }
                break;
            default:
                ballRollingAudio.volume = vol;
                break;
        }
    }

    /// <summary>
    /// Swaps the visible ball for the fractured copy at the same pose. Velocity and explosion are
    /// applied after the end of the frame, once the copy has been activated.
    /// </summary>
    IEnumerator DestroyBall()
    {
        GetComponent<Renderer>().enabled = false;
        shadow.SetActive(false);
        brokenBall.transform.position = transform.position;
        brokenBall.transform.rotation = transform.rotation;
        brokenBall.SetActive(true);

        yield return new WaitForEndOfFrame();

        brokenBall.GetComponent<Rigidbody>().velocity = m_Rigidbody.velocity;

        brokenBall.GetComponent<FracturedObject>().Explode(transform.position, 0);

        targetForFall.SetActive(false);
        Color currentColor = targetForFallMaterial.color;
        currentColor.a = 0.0f;
        targetForFallMaterial.color = currentColor;

    }

    /// <summary>
    /// Each gem fades in the next icon in order; the third one earns the gem star.
    /// </summary>
    public void GemCollected()
    {
        gemsCollected++;
        if (gemsCollected == 3)
        {
            star2 = true;
        }
        StartCoroutine(AlphaFade(1, 0.5f, gems[gemsCollected - 1]));
    }

    public void PuzzlePieceCollected()
    {
        star3 = true;
        StartCoroutine(AlphaFade(1, 0.5f, puzzle));
    }

    /// <summary>
    /// Fades from the image's current alpha toward targetValue over time seconds of scaled time.
    /// </summary>
    IEnumerator AlphaFade(float targetValue, float time, Image image)
    {
        float alpha = image.color.a;
        for (float t = 0.0f; t < 1.0f; t += Time.deltaTime / time)
        {
            Color newColor = image.color;
            newColor.a = Mathf.Lerp(alpha, targetValue, t);
            image.color = newColor;
            yield return null;
        }
    }

    /// <summary>
    /// Returns -1 and saves nothing without a SaveController or in demo mode. Otherwise it awards
    /// only newly earned stars, records the best time, unlocks worlds and the next level, and
    /// returns the newly unlocked world index or -1.
    /// </summary>
    int SaveGame()
    {
        if (SaveController.saveController == null || SaveController.demo)
        {
            return -1;
        }
        int starsToGive = 0;

        if (!star1alreadyDone && star1)
        {
            starsToGive++;
            SaveController.saveController.saveData.worlds[SettingsData.worldID].levels[SettingsData.levelID].timeReached = true;
            SaveController.saveController.saveData.starsForTimeCollected++;
        }
        if (!star2alreadyDone && star2)
        {
            starsToGive++;
            SaveController.saveController.saveData.worlds[SettingsData.worldID].levels[SettingsData.levelID].gemsCollected = true;
            SaveController.saveController.saveData.starsForGemsCollected++;
        }
        if (!star3alreadyDone && star3)
        {
            starsToGive++;
            SaveController.saveController.saveData.worlds[SettingsData.worldID].levels[SettingsData.levelID].puzzlePieceCollected = star3;
            SaveController.saveController.saveData.starsForPuzzlePiecesCollected++;
        }

        int finalTime = Mathf.RoundToInt((float)timeSinceStart);
        int bestTime = SaveController.saveController.saveData.worlds[SettingsData.worldID].levels[SettingsData.levelID].bestTime;

        // A stored best of 0 means no best yet. For example, a best of 52 beaten with 48 becomes a
        // new record.
        if (bestTime == 0 || finalTime < bestTime)
        {
            SaveController.saveController.saveData.worlds[SettingsData.worldID].levels[SettingsData.levelID].bestTime = finalTime;
            newRecord = true;
        }

        SaveController.saveController.saveData.starsCollected += starsToGive;
        SaveController.saveController.saveData.worlds[SettingsData.worldID].starsCollected += starsToGive;

        if (friendSaved)
        {
            SaveController.saveController.saveData.worlds[SettingsData.worldID].friendSaved = true;
            friendSaved = false;
        }

        // Runs after starsCollected has been increased, so stars from this level count toward
        // unlocking.
        int unlockedWorld = UnlockNextWorld();

        //Unlock next level

        if (SettingsData.levelID < SaveController.saveController.saveData.worlds[SettingsData.worldID].levels.Count - 1)
        {
            // Moves on to the next level of the same world. From a world's last level it moves to
            // the next world's first level.
            SettingsData.levelID++;
        }
        else if (SettingsData.worldID < SaveController.saveController.saveData.worlds.Count - 1)
        {
            if (SettingsData.levelID == SaveController.saveController.saveData.worlds[SettingsData.worldID].levels.Count - 1 || SaveController.saveController.saveData.worlds[SettingsData.worldID + 1].unlocked)
            {
                SettingsData.worldID++;
                SettingsData.levelID = 0;
            }
            else
            {
                SettingsData.levelID++;
            }
        }
        else
        {
            // Last level of the last world: all three ball types are unlocked once, with the badge
            // shown. Hearts are set to totalStars / 3 in integer division, so 100 stars give 33.
            SettingsData.worldID = 5;
            SettingsData.levelID = 0;

            if (!SaveController.saveController.saveData.jumpyUnlocked || !SaveController.saveController.saveData.armoredUnlocked || !SaveController.saveController.saveData.speedyUnlocked)
            {
                SaveController.saveController.saveData.jumpyUnlocked = true;
                SaveController.saveController.saveData.armoredUnlocked = true;
                SaveController.saveController.saveData.speedyUnlocked = true;
                SettingsData.EnablePowersBadge(true);
            }

            SettingsData.EnablePlayPlus();
            SaveController.saveController.saveData.heartsCollected = SaveController.saveController.saveData.totalStars / 3;
        }

        // Unlocking the next level for the first time also grants one heart; world 5 is skipped
        // here.
        if (SettingsData.worldID != 5 && SettingsData.levelID < SaveController.saveController.saveData.worlds[SettingsData.worldID].levels.Count && !SaveController.saveController.saveData.worlds[SettingsData.worldID].levels[SettingsData.levelID].unlocked)
        {
            SaveController.saveController.saveData.worlds[SettingsData.worldID].levels[SettingsData.levelID].unlocked = true;
            SaveController.saveController.saveData.heartsCollected++;
        }

        SaveController.saveController.Save();
        return unlockedWorld;
    }

    /// <summary>
    /// Walks the worlds in order and unlocks at most one locked world, the first whose star
    /// requirement is met, together with its first level. It returns that index, or -1 if none
    /// qualifies.
    /// </summary>
    int UnlockNextWorld()
    {
        int i = -1;
        foreach (WorldData.World world in SaveController.saveController.saveData.worlds)
        {
            i++;
            if (world.unlocked)
            {
                continue;
            }
            if (SaveController.saveController.saveData.starsCollected >= world.starsToUnlock)
            {
                world.unlocked = true;
                SaveController.saveController.saveData.worlds[i].unlocked = true;
                SaveController.saveController.saveData.worlds[i].levels[0].unlocked = true;
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Fades the clock from its current colour to finalColor over one second of scaled time.
    /// </summary>
    IEnumerator TimeColorFade()
    {
        Color color = levelTime.color;
        for (float t = 0.0f; t < 1.0f; t += Time.deltaTime / 1.0f)
        {
            levelTime.color = Color.Lerp(color, finalColor, t);
            yield return null;
        }
    }

    /// <summary>
    /// Scales the break threshold by multiplier / 10, so 5 halves it and 20 doubles it. Repeated
    /// calls compound, for example 5 → 2.5 → 1.25. Only the last timer runs, and it restores the
    /// initial value.
    /// </summary>
    public void ReduceDamage(float multiplier, float returnToNormalAfterSeconds)
    {
        if (minDamageToBreak != initialMinDamageToBreak)
        {
            CancelInvoke("NormalizeDamage");
        }
        minDamageToBreak *= multiplier / 10;
        Invoke("NormalizeDamage", returnToNormalAfterSeconds);
    }

    void NormalizeDamage()
    {
        minDamageToBreak = initialMinDamageToBreak;
    }

    /// <summary>
    /// PauseGame acts only when pausing, so coming back to the app leaves the pause menu open.
    /// </summary>
    void OnApplicationPause(bool paused)
    {
        PauseGame(paused);
    }

    void OnApplicationFocus(bool focusStatus)
    {
        PauseGame(!focusStatus);
    }

    /// <summary>
    /// Ignored during a restart, before the start delay, in a cutscene before the intro camera's
    /// delay or while the control choice is shown, after finishing, or when already paused.
    /// Otherwise it opens the pause panel, selects the resume button, mutes the world volume to -90
    /// and stops time.
    /// </summary>
    void PauseGame(bool paused)
    {
        if (restarting)
        {
            return;
        }
        if (paused)
        {
            if (cutscene)
            {
                if (Time.time < Camera.main.GetComponent<IntroCameraController>().initialDelay || controlChoiceShown)
                {
                    return;
                }
            }
            else if (Time.time < initialDelay)
            {
                return;
            }
            if (!finished && !pausePanel.activeSelf)
            {
                commandPanel.SetActive(false);
                pausePanel.SetActive(true);
                if (resumeButton == null)
                {
                    Transform[] children = pausePanel.transform.GetComponentsInChildren<Transform>(true);
                    foreach (Transform child in children)
                    {
                        if (child.name == "ResumeButton")
                        {
                            resumeButton = child;
                            break;
                        }
                    }
                }

                if (resumeButton != null)
                {
                    pausePanel.transform.parent.parent.GetComponent<ElementSelect>().SelectElement(resumeButton.GetComponent<Button>());
                }

                audioMixer.SetFloat("WorldVol", -90);
                Time.timeScale = 0.0f;
            }
        }
    }

    /// <summary>
    /// Set through SetAdsController; SetCheckpoint needs it for the first checkpoint.
    /// </summary>
    AdsController adsController;

    public void SetAdsController(AdsController ads)
    {
        adsController = ads;
    }

    /// <summary>
    /// The first checkpoint re-enables the checkpoint restart button. Switching checkpoints sends
    /// the previous one's animator back to Idle.
    /// </summary>
    public void SetCheckpoint(GameObject checkpoint)
    {
        if (this.checkpoint == null)
        {
            adsController.ReactivateCheckpointRestartButton();
        }

        if (this.checkpoint != null && this.checkpoint != checkpoint)
        {
            this.checkpoint.transform.parent.GetComponent<Animator>().SetTrigger("Idle");
        }
        this.checkpoint = checkpoint;
    }

    /// <summary>
    /// Restores a playable ball at the checkpoint or start. It leaves timeSinceStart, startTimer
    /// and the star flags unchanged, so the level clock keeps its time.
    /// </summary>
    public void ResetToCheckPoint()
    {
        pauseButton.interactable = true;
        restarting = false;
        up = false;
        down = false;
        left = false;
        right = false;
        jump = false;
        levelDone = false;

        m_Rigidbody.velocity = Vector3.zero;
        m_Rigidbody.angularVelocity = Vector3.zero;

        // Clearing the stored speed prevents a false impact sound or rolling volume on the first
        // contact after respawning.
        oldVelocity = 0;

        MuteRollingSounds();

        GetComponent<Renderer>().enabled = true;
        shadow.SetActive(true);

        if (checkpoint != null)
        {
            // Placed 0.1 above the checkpoint, so the ball does not start inside it.
            transform.position = checkpoint.transform.position + new Vector3(0f, 0.1f, 0f);
            transform.rotation = checkpoint.transform.rotation;
        }
        else
        {
            transform.position = initialPosition;
            transform.rotation = initialRotation;
        }

        // Destroys only pieces with no parent, which are the chunks the explosion has scattered
        // into the scene.
        FracturedChunk[] allChunks = FindObjectsOfType(typeof(FracturedChunk)) as FracturedChunk[];

        foreach (FracturedChunk chunk in allChunks)
        {
            if (chunk.transform.parent == null)
            {
                Destroy(chunk.gameObject);
            }
        }

        // The exploded copy is destroyed after a second, and a fresh one is cloned from the backup
        // and given the ball's material again.
        Destroy(brokenBall, 1);
        brokenBall = Instantiate(brokenBallBackup, brokenBallBackup.transform.position, brokenBallBackup.transform.rotation);
        brokenBall.SetActive(false);
        SetFracturedBallMaterial();

        // Tilt needs recalibrating after a reset, so the calibration panel is shown and faded in
        // again.
        if (SettingsData.control == 4 /* TILT */)
        {
            accelerometerSetup = false;
            accelerometerPanel.SetActive(true);
            controls[4].GetComponent<Animator>().SetTrigger("Normal");
            StartCoroutine(FadeCanvas(1, 20, 4));
        }

        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        Time.timeScale = 1f;

        if (SettingsData.sound == 0)
        {
            sfxFade.DoFadeIn(audioMixer);
        }

        // Cleared last, so Update and FixedUpdate resume only after the ball is fully restored.
        finished = false;
    }

    /// <summary>
    /// Set in Start from the "BallType" sibling of the victory button; it shows the power icon for
    /// special ball types.
    /// </summary>
    Image ballTypeImage;
    SFXFade sfxFade;
}
