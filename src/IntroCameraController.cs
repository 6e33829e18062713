/*
 * Drives the intro camera. It mutes the SFXVol and WorldVol mixer groups, fades them back in, and
 * opens doors after a delay. It then pans to a point offset from the ball, and after that follows
 * the ball and widens the field of view with its speed. In the game intro, the first run
 * (PlayerPrefs ControlsSet 0) freezes time behind a control-scheme panel. ChangeControl cycles the
 * choice, and SetControls saves it, restores time and releases the ball. The ball stays kinematic
 * until the pan or the control choice ends. SettingsData.skipSequence is set once the pan is done,
 * so a later Start jumps straight to the panned position.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

public class IntroCameraController : MonoBehaviour
{
    public float zoomSpeed = 5f;
    public float zoomMin = 45f;
    public float zoomMax = 60f;

    public bool isEnding;
    public GameObject ball;
    public AudioMixer audioMixer;
    BallController ballController;
    Rigidbody ballR;
    [HideInInspector] public bool trackBall = true;
    bool introPanDone;
    public bool isGameIntro = true;
    public float introPanSpeed = 2.0f;
    public float introDelay = 2f;
    public float initialDelay = 2f;
    public Transform introCameraTarget;
    public Animator megaDoor;
    public ButtonController cutsceneDoors;
    bool volumeReset;
    bool doorsOpened;
    bool showControlPanel;
    public GameObject introStartView;
    public GameObject introCommandView;

    public GameObject introControlsView;
    public Image controlsIcon;
    public Sprite[] controlsSprites;
    public Lean.LeanLocalizedText controlTypeText;
    public string[] controlNamePhrases;
    public Lean.LeanLocalizedText controlDescriptionText;
    public string[] controlDescritionPhrases;

    /// <summary>
    /// An index into controlsSprites, controlNamePhrases and controlDescritionPhrases, ranging over
    /// 0 to 5; each array needs six entries.
    /// </summary>
    int controlType = 3;

    PanelManager panelManager;
    /// <summary>
    /// The fade-out length and the delay before time freezes share this value, so the sound is
    /// silent when timeScale drops to 0.
    /// </summary>
    private float stopDelay = 0.8f;

    private void Start()
    {
        ballController = ball.GetComponent<BallController>();
        ballR = ball.GetComponent<Rigidbody>();
        ballR.isKinematic = true;

        // Both fields become absolute times, and initialDelay must be computed first because it
        // still needs the relative introDelay. With Time.time 0 and both at 2, doors open at 4 and
        // introDelay becomes 2.
        initialDelay = Time.time + introDelay + initialDelay;
        introDelay = Time.time + introDelay;

        audioMixer.SetFloat("SFXVol", -80f);
        audioMixer.SetFloat("WorldVol", -80f);

        if (isEnding)
        {
            doorsOpened = true;
        }

        if (isGameIntro)
        {
            panelManager = introControlsView.transform.parent.GetComponent<PanelManager>();

            controlType = SettingsData.control;

            if (PlayerPrefs.GetInt("ControlsSet", 0) == 0)
            {
                showControlPanel = true;
            }

            if (SettingsData.skipSequence)
            {
                // Skipping puts the camera directly where the pan would have ended.
                transform.position = introCameraTarget.position + ball.transform.position;
                introStartView.SetActive(false);
                introPanDone = true;

                if (SettingsData.sound == 0)
                {
                    StartCoroutine(DoFadeIn());
                }
                volumeReset = true;

                if (showControlPanel)
                {
                    ShowControlPanel();
                }
                else
                {
                    ballController.ShowControls();
                    ballR.isKinematic = false;
                }
            }
        }
    }

    private void FixedUpdate()
    {
        if (!introPanDone)
        {
            if (!volumeReset)
            {
                // The fade starts 3 s before the doors open and lasts 3 s, so full volume arrives
                // with the doors. With initialDelay at 4, the fade starts at 1.
                if (Time.time > initialDelay - 3f)
                {
                    if (SettingsData.sound == 0)
                    {
                        StartCoroutine(DoFadeIn());
                    }
                    volumeReset = true;
                }
            }

            if (!isGameIntro)
            {
                if (Time.time > introDelay)
                {
                    // Outside the game intro, the ball is released at introDelay without waiting
                    // for the pan.
                    ballR.isKinematic = false;
                }
            }

            if (Time.time > initialDelay)
            {
                if (!doorsOpened)
                {
                    if (isGameIntro)
                    {
                        megaDoor.SetTrigger("OpenDoors");
                    }
                    else
                    {
                        cutsceneDoors.activated = true;
                        cutsceneDoors.Activated();
                    }

                    doorsOpened = true;
                }

                if (isGameIntro)
                {
                    // The camera moves introPanSpeed/10 units per physics step, 0.2 with the
                    // default. The pan ends within 0.05 of the target.
                    transform.position = Vector3.MoveTowards(transform.position, introCameraTarget.position + ball.transform.position, introPanSpeed / 10f);
                    if (Vector3.Distance(transform.position, introCameraTarget.position + ball.transform.position) < 0.05f)
                    {
                        introPanDone = true;
                        // Later loads read this in Start and skip the pan.
                        SettingsData.skipSequence = true;

                        if (showControlPanel)
                        {
                            ShowControlPanel();
                        }
                        else
                        {
                            ballController.ShowControls();
                            ballR.isKinematic = false;
                        }
                    }
                }
                else
                {
                    introPanDone = true;

                    if (!isEnding)
                    {
                        ballController.ShowControls();
                    }
                }
            }
        }
        else
        {
            if (trackBall)
            {
                // In the ending the camera follows regardless of the ball's finished flag.
                if (isEnding || (ball != null && !ballController.finished))
                {
                    transform.position = Vector3.Lerp(transform.position, ball.transform.position + introCameraTarget.position, Time.deltaTime * 2f);
                    // The field of view grows with ball speed. At speed 5 the target is 50; at 20
                    // or more it is capped at 60.
                    float zoom = Mathf.Clamp(zoomMin + ballR.velocity.magnitude, zoomMin, zoomMax);

                    Camera.main.fieldOfView = Mathf.Lerp(Camera.main.fieldOfView, zoom, Time.deltaTime * zoomSpeed);
                }
            }
        }
    }

    public void DontTrackBall()
    {
        if (!isEnding)
        {
            // The ending never shows controls, so there is nothing to hide.
            ballController.HideControls();
        }

        trackBall = false;
    }

    IEnumerator DoFadeIn()
    {
        float startTime = Time.time;
        float elapsedTime = 0f;
        float volume;

        do
        {
            elapsedTime = Time.time - startTime;
            // Mathf.Lerp clamps its fraction, so the final step lands on 0 dB. Halfway through, at
            // 1.5 s, the volume is -40 dB.
            volume = Mathf.Lerp(-80f, 0f, (elapsedTime) / 3.0f);
            audioMixer.SetFloat("SFXVol", volume);
            audioMixer.SetFloat("WorldVol", volume);
            yield return null;

        } while (elapsedTime < 3.0f);
    }

    void ShowControlPanel()
    {
        ballController.controlChoiceShown = true;
        panelManager.SwitchToPanelAlt(introControlsView);
        // Gives the panel's button at that fixed child path the UI selection.
        FindObjectOfType<ElementSelect>().SelectElement(introControlsView.transform.GetChild(1).GetChild(2).GetChild(0).GetComponent<Button>());

        if (SettingsData.sound == 0)
        {
            StartCoroutine(DoFadeOut());
        }

        // The Invoke runs on scaled time, and the fade-out runs for the same stopDelay, so it
        // finishes first.
        Invoke("StopTime", stopDelay);

        //Set text and visuals
        controlsIcon.sprite = controlsSprites[controlType];
        controlTypeText.PhraseName = controlNamePhrases[controlType];
        controlTypeText.UpdateLocalization();
        controlDescriptionText.PhraseName = controlDescritionPhrases[controlType];
        controlDescriptionText.UpdateLocalization();
    }

    void StopTime()
    {
        Time.timeScale = 0f;
    }

    IEnumerator DoFadeOut()
    {
        float startTime = Time.time;
        float elapsedTime = 0f;
        float volume;

        do
        {
            elapsedTime = Time.time - startTime;

            volume = Mathf.Lerp(0f, -80f, (elapsedTime) / stopDelay);
            audioMixer.SetFloat("SFXVol", volume);
            audioMixer.SetFloat("WorldVol", volume);
            yield return null;

        } while (elapsedTime < stopDelay);
    }

    public void ChangeControl(bool next)
    {
        if (next)
        {
            controlType++;

            // Type 4 is skipped when the device has no accelerometer. Going forward from 3 gives
            // 5, and 5 then wraps to 0.
            if (controlType == 4)
            {
                if (!SystemInfo.supportsAccelerometer)
                {
                    controlType++;
                }
            }

            if (controlType > 5)
            {
                controlType = 0;
            }
        }
        else
        {
            controlType--;

            // Going backward from 5, type 4 is skipped to reach 3, and going below 0 wraps to 5.
            if (controlType == 4)
            {
                if (!SystemInfo.supportsAccelerometer)
                {
                    controlType--;
                }
            }

            if (controlType < 0)
            {
                controlType = 5;
            }
        }

        controlsIcon.sprite = controlsSprites[controlType];
        controlTypeText.PhraseName = controlNamePhrases[controlType];
        controlTypeText.UpdateLocalization();
        controlDescriptionText.PhraseName = controlDescritionPhrases[controlType];
        controlDescriptionText.UpdateLocalization();
    }

    public void SetControls()
    {
        // Setting ControlsSet to 1 stops the panel from showing in later Starts.
        PlayerPrefs.SetInt("ControlsSet", 1);
        PlayerPrefs.SetInt("ControlScheme", controlType);
        SettingsData.control = controlType;

        // This undoes StopTime; the fade-in and ball release below depend on time running again.
        Time.timeScale = 1f;

        if (SettingsData.sound == 0)
        {
            StartCoroutine(DoFadeIn());
        }

        ballController.controlChoiceShown = false;
        ballController.ShowControls();
        ballR.isKinematic = false;

        panelManager.SwitchToPanelAlt(introCommandView);
    }
}
