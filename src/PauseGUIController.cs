using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using Lean;

/// <summary>
/// Main GUI controller of the final product. Handles all the button presses on the screen and carries out the appropriate actions.
/// </summary>
public class PauseGUIController : MonoBehaviour {

    /// <summary>
    /// Index of the selected button.
    /// </summary>
    public PauseKeys key;

    /// <summary>
    /// Audio mixer with exposed values.
    /// </summary>
    public AudioMixer audioMixer;

    /// <summary>
    /// Button or panel that has a Toggle component.
    /// </summary>
    private Toggle toggle;

    /// <summary>
    /// Ball controller of the stage.
    /// </summary>
    private BallController ball;

    /// <summary>
    /// On cutscene levels the buttons have different behaviors.
    /// </summary>
    [SerializeField]
    public bool isCutscene = false;

    /// <summary>
    /// On outro level the buttons have different behaviors.
    /// </summary>
    [SerializeField]
    public bool isOutro = false;

    /// <summary>
    /// Button to trigger the loading panel.
    /// </summary>
    private Button loadingButton;

    /// <summary>
    /// Delay before stoping the time.
    /// </summary>
    [SerializeField]
    private float stopDelay = 0.8f;

    /// <summary>
    /// Private scene name.
    /// </summary>
    private string sceneName = string.Empty;

    /// <summary>
    /// Reference for the SFXFade.
    /// </summary>
    private SFXFade sfxFade;

    /// <summary>
    /// The object for tilt sensitivity values.
    /// </summary>
    private GameObject tiltPanel;

    /// <summary>
    /// Localization keys to show when changing the sensitivity values.
    /// </summary>
    [SerializeField]
    public string[] tiltPhrases;

    /// <summary>
    /// Text gameobject that shows sensitivity values.
    /// </summary>
    private LeanLocalizedText tiltText;

    /// <summary>
    /// Initializes the component and sets it to deactivate.
    /// </summary>
    void Start () {

        //Hide the next button in the end of the game.
        if (key == PauseKeys.NextLevel && SettingsData.worldID == 4 && SettingsData.levelID == 0 && SaveController.saveController != null && SaveController.saveController.saveData.outroShown)
        {
            // The final NextLevel button is hidden once the outro has been seen on the last
            // world's first level, so the end of the game offers no further level.
            gameObject.SetActive(false);
        }

        //Get reference
        sfxFade = transform.root.GetComponent<SFXFade>();

        //Fade volume: When a world starts and the stage gets playable.
        if (key == PauseKeys.PauseGame && SettingsData.sound == 0)
        {
            // Only the pause button fades the world volume in, so a scene with several controllers
            // fades in once when the stage becomes playable; a muted player stays muted.
            sfxFade.DoFadeIn(audioMixer);
        }
    }

    /// <summary>
    /// Executes the behavior when the component gets active.
    /// </summary>
    void OnEnable()
    {
        //Initial setups
        if (key == PauseKeys.PauseGame || key == PauseKeys.ResumeGame)
        {
            // A scene without an object tagged "Player" throws here for the pause and resume
            // buttons.
            ball = GameObject.FindWithTag("Player").GetComponent<BallController>();
        }

        //Music toggle definition
        if (key == PauseKeys.MusicOff)
        {
            toggle = GetComponent<Toggle>();
            if (SettingsData.music != 0)
            {
                // Music and sound are stored as mixer decibels: 0 means on and -80 means silent.
                // Any other value leaves the toggle off, because the toggle is only ever cleared
                // here and never set.
                toggle.isOn = false;
            }
        }

        //Sound toggle definition
        if (key == PauseKeys.SoundOff)
        {
            toggle = GetComponent<Toggle>();
            if (SettingsData.sound != 0)
            {
                toggle.isOn = false;
            }
        }

        //Find panel for tilt sensitivity setup
        if (key == PauseKeys.TiltSensitivity)
        {
            if (tiltPanel == null)
            {
                // The tilt panel must be the second child of this button, and its text must sit at
                // child 1 of child 1 of that panel.
                tiltPanel = transform.GetChild(1).gameObject;
            }
            // The value 4 is the control mode that shows the tilt panel. Every other control mode
            // hides the panel.
            if (SettingsData.control == 4)
            {
                if (tiltText == null)
                {
                    tiltText = tiltPanel.transform.GetChild(1).GetChild(1).GetComponent<LeanLocalizedText>();
                }
                // Sensitivity runs from 1 to 6, so the phrase index runs from 0 to 5. tiltPhrases
                // must hold at least six keys.
                int index = SettingsData.sensitivity - 1;
                tiltText.PhraseName = tiltPhrases[index];
                tiltText.UpdateLocalization();
                tiltPanel.SetActive(true);
            }
            else
            {
                tiltPanel.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Runs the behavior when the button gets pressed.
    /// </summary>
    public void OnClick()
    {
        switch (key)
        {
            case PauseKeys.Exit:

                //Returns to the menu screen
                BallController.restarting = true;
                sceneName = "MainMenu";
                sfxFade.LoadScene(sceneName, 1f, isCutscene, isOutro);
                // The time scale is reset after the load starts. This is safe because Load waits
                // in realtime and is not stalled by a paused game.
                Time.timeScale = 1f;

                break;

            //Restarts the level
            case PauseKeys.RestartLevel:
                // The screen is kept awake during play and handed back to the system setting
                // whenever gameplay stops.
                Screen.sleepTimeout = SleepTimeout.NeverSleep;
                BallController.restarting = true;
                if (!isOutro && !isCutscene)
                {
                    sceneName = SceneManager.GetActiveScene().name;
                    // Scene names must follow the form "Level W-L". For example, "Level 2-3" gives
                    // worldID 1 and levelID 2, both zero-based.
                    SettingsData.worldID = int.Parse(sceneName.Split(' ')[1].Split('-')[0]) - 1;
                    SettingsData.levelID = int.Parse(sceneName.Split(' ')[1].Split('-')[1]) - 1;
                    sfxFade.LoadScene(sceneName, 1f, isCutscene, isOutro);

                    if (SaveController.saveController != null && SaveController.saveController.saveData.showAds && GoogleAdsController.googleAdsController != null)
                    {
                        GoogleAdsController.googleAdsController.counter++;
                        // The restart counter forces an interstitial after a set number of
                        // restarts, then resets to zero.
                        if (GoogleAdsController.googleAdsController.counter >= GoogleAdsController.googleAdsController.showForcedAdAfterRestarts)
                        {
                            GoogleAdsController.googleAdsController.ShowInterstitial();
                            GoogleAdsController.googleAdsController.counter = 0;
                        }
                    }

                }
                else if (isOutro || SaveController.demo)
                {
                    //Outro and demo will loop back to menu
                    sceneName = "MainMenu";
                    sfxFade.LoadScene(sceneName, 1f, isCutscene, isOutro);
                }
                else
                {
                    //Cutscenes will return to menu or to corresponding selected level
                    SkipCutscene();
                }
                Time.timeScale = 1f;
                // The fade only runs when sound is on, so a muted player does not hear world audio
                // fade back in.
                if (SettingsData.sound == 0)
                {
                    sfxFade.DoFadeIn(audioMixer);
                }
                
                break;

            //Pause back in game mode (till triggered).
            case PauseKeys.PauseGame:
                Screen.sleepTimeout = SleepTimeout.SystemSetting;
                if (SettingsData.sound == 0)
                {
                    // The fade out uses realtime, so it keeps running after StopTime sets the time
                    // scale to zero.
                    sfxFade.DoFadeOut(audioMixer, 0f);
                }
                // Time stops only after stopDelay seconds, which lets the pause panel animation
                // play before everything freezes.
                sfxFade.StopTime(stopDelay);
                break;

            //Resume game mode and back to normal time scale.
            case PauseKeys.ResumeGame:
                Screen.sleepTimeout = SleepTimeout.NeverSleep;
                Time.timeScale = 1f;
                if (SettingsData.sound == 0)
                {
                    sfxFade.DoFadeIn(audioMixer);
                }

                // The accelerometer is recalibrated on resume, so a device tilted while paused
                // does not start with an offset.
                if (SettingsData.control == 4)
                {
                    //Fix tilt errors if changed during pausing
                    ball.RecalibrateAccelerometer();
                }
                break;

            //Toggle music on and off.
            case PauseKeys.MusicOff:
                if (toggle.isOn)
                {
                    SettingsData.music = 0;
                }
                else
                {
                    SettingsData.music = -80;
                }
                audioMixer.SetFloat("MusicVol", SettingsData.music);
                SettingsData.SaveSettingsData();
                break;

            //Toggle sound on and off.
            case PauseKeys.SoundOff:
                if (toggle.isOn)
                {
                    SettingsData.sound = 0;
                }
                else
                {
                    SettingsData.sound = -80;
                }
                audioMixer.SetFloat("SFXVol", SettingsData.sound);
                audioMixer.SetFloat("WorldVol", SettingsData.sound);
                SettingsData.SaveSettingsData();
                break;

            //Show victory panel.
            case PauseKeys.Victory:

                // Once a restart or exit has begun, later victory or fail triggers are ignored so
                // that a second load does not start.
                if (BallController.restarting)
                {
                    return;
                }
                Screen.sleepTimeout = SleepTimeout.SystemSetting;
                if (SettingsData.sound == 0)
                {
                    sfxFade.DoFadeOut(audioMixer, 0f);
                }
                //Cutscenes will skip to next cutscene or level
                if (isCutscene || isOutro)
                {
                    if (SaveController.demo)
                    {
                        BallController.restarting = true;
                        sceneName = "MainMenu";
                        sfxFade.LoadScene(sceneName, 1f, isCutscene, isOutro);
                        Time.timeScale = 1f;

                        // The loading button must be the fifth sibling of this object's parent.
                        loadingButton = transform.parent.GetChild(4).GetComponent<Button>();
                        if (loadingButton != null)
                        {
                            ShowLoading();
                        }

                        return;

                    }
                    else
                    {
                        // The cutscene is skipped 2 seconds later, while the loading panel appears
                        // after 1 second, so the panel is visible before the scene changes.
                        Invoke("SkipCutscene", 2f);
                    }
                    loadingButton = transform.parent.GetChild(4).GetComponent<Button>();
                    SettingsData.skipSequence = false;
                    Invoke("ShowLoading", 1f);
                }
                break;

            //Select level based on level order.
            case PauseKeys.NextLevel:
                if(SaveController.demo)
                {
                    BallController.restarting = true;
                    sceneName = "MainMenu";
                    sfxFade.LoadScene(sceneName, 1f, isCutscene, isOutro);
                    Time.timeScale = 1f;

                    // This path assumes a fixed canvas hierarchy under the root, with the loading
                    // button at its fifth child.
                    loadingButton = transform.root.GetChild(0).GetChild(0).GetChild(0).GetChild(4).GetComponent<Button>();
                    if (loadingButton != null)
                    {
                        ShowLoading();
                    }

                    return;
                }

                Screen.sleepTimeout = SleepTimeout.NeverSleep;                              

                //Start scene
                Time.timeScale = 1f;

                //Before beginning a world
                if (SettingsData.levelID == 0)
                {
                    //If last world is completed, go to the final cutscene
                    //Or back to menu if completed
                    if (SettingsData.worldID == 5)
                    {
                        // A worldID of 5 means the last world was completed. It is stepped back to
                        // 4 so that the menu reopens on a world that exists.
                        SettingsData.worldID-=1;
                        if (SaveController.saveController.saveData.outroShown)
                        {
                            sceneName = "MainMenu";
                        }
                        else
                        {
                            sceneName = "Outro";
                        }
                        sfxFade.LoadScene(sceneName, 1f, isCutscene, isOutro);                       

                    }
                    //No save data is available
                    else if (SaveController.saveController == null)
                    {
                        // This branch has no save data, so the current scene name is used to work
                        // out the next level.
                        string current = SceneManager.GetActiveScene().name;
                        SettingsData.worldID = int.Parse(current.Split(' ')[1].Split('-')[0]) - 1;
                        // As below, no "- 1" on the level, so levelID points to the next level.
                        // The fallback to MainMenu applies when that scene is not in the build.
                        SettingsData.levelID = int.Parse(current.Split(' ')[1].Split('-')[1]);
                        sceneName = "Level " + (SettingsData.worldID + 1) + "-" + (SettingsData.levelID + 1);
                        if (!Application.CanStreamedLevelBeLoaded(sceneName))
                        {
                            sceneName = "MainMenu";
                        }
                        sfxFade.LoadScene(sceneName, 1f, isCutscene, isOutro);
                    }
                    else
                    {
                        //Selected world is not yet unlocked (should not happen)
                        if (!SaveController.saveController.saveData.worlds[SettingsData.worldID].unlocked)
                        {
                            // Invoking the menu button four levels up returns the player to the
                            // menu. worldID is stepped back so that the menu shows the last
                            // unlocked world.
                            Button menu = transform.parent.parent.parent.parent.GetChild(2).GetComponent<Button>();
                            if (menu != null)
                            {
                                SettingsData.levelID = 0;
                                SettingsData.worldID -= 1;
                                menu.onClick.Invoke();
                            }
                            return;
                        }
                        //If the cutscene was not yet shown, beginning world cutscene
                        else if (!SaveController.saveController.saveData.worlds[SettingsData.worldID].cutSceneShown)
                        {
                            // The cutScene flag tells the next scene that it was entered as a
                            // world intro.
                            SettingsData.cutScene = true;
                            sceneName = "World " + (SettingsData.worldID + 1) + " Intro";
                            sfxFade.LoadScene(sceneName, 1f, isCutscene, isOutro);
                        }
                        //Else, beginning next level after cutscene
                        else
                        {
                            sceneName = "Level " + (SettingsData.worldID + 1) + "-" + (SettingsData.levelID + 1);
                            if (!Application.CanStreamedLevelBeLoaded(sceneName))
                            {
                                sceneName = "MainMenu";
                            }
                            sfxFade.LoadScene(sceneName, 1f, isCutscene, isOutro);
                        }
                    }
                }
                //During a world
                else
                {
                    //No save data is available
                    if (SaveController.saveController == null)
                    {
                        string current = SceneManager.GetActiveScene().name;
                        SettingsData.worldID = int.Parse(current.Split(' ')[1].Split('-')[0]) - 1;
                        // No "- 1" is applied here, so levelID already points to the next level.
                        // For example, "Level 2-3" gives levelID 3, which loads "Level 2-4".
                        SettingsData.levelID = int.Parse(current.Split(' ')[1].Split('-')[1]);
                        sceneName = "Level " + (SettingsData.worldID + 1) + "-" + (SettingsData.levelID + 1);
                        if (!Application.CanStreamedLevelBeLoaded(sceneName))
                        {
                            sceneName = "MainMenu";
                        }
                        sfxFade.LoadScene(sceneName, 1f, isCutscene, isOutro);
                    }
                    //If the world has more levels, next level
                    else if (SaveController.saveController.saveData.worlds[SettingsData.worldID].levels.Count != SettingsData.levelID)
                    {
                        sceneName = "Level " + (SettingsData.worldID + 1) + "-" + (SettingsData.levelID + 1);
                        if (!Application.CanStreamedLevelBeLoaded(sceneName))
                        {
                            sceneName = "MainMenu";
                        }
                        sfxFade.LoadScene(sceneName, 1f, isCutscene, isOutro);
                    }
                    //Else, last level of the world was played, return to menu
                    else
                    {
                        // Stepping levelID back keeps it pointing at the last real level when the
                        // menu opens.
                        SettingsData.levelID -= 1;
                        sceneName = "MainMenu";
                        sfxFade.LoadScene(sceneName, 1f, isCutscene, isOutro);
                    }
                }

                loadingButton = transform.root.GetChild(0).GetChild(0).GetChild(0).GetChild(4).GetComponent<Button>();
                if (loadingButton != null)
                {
                    ShowLoading();
                }

                if (SaveController.saveController != null && SaveController.saveController.saveData.showAds && GoogleAdsController.googleAdsController != null)
                {
                    // An interstitial is shown every time the player advances, without waiting for
                    // the restart counter.
                    GoogleAdsController.googleAdsController.ShowInterstitial();
                }                

                break;

            //Level failed (level restart)
            case PauseKeys.Fail:

                if (BallController.restarting)
                {
                    return;
                }
                Screen.sleepTimeout = SleepTimeout.SystemSetting;
                if (SettingsData.sound == 0)
                {
                    sfxFade.DoFadeOut(audioMixer, 0f);
                }
                if (isCutscene || isOutro)
                {
                    RestartCutscene();
                }
                break;

        }

    }

    /// <summary>
    /// Keys to identify each button.
    /// </summary>
    public enum PauseKeys
    {
        Exit = 0,
        RestartLevel = 1,
        PauseGame = 2,
        ResumeGame = 3,
        MusicOff = 4,
        SoundOff = 5,
        Victory = 6,
        NextLevel = 7,
        Fail = 8,
        TiltSensitivity = 9,
    }

    /// <summary>
    /// Every frame check for input.
    /// </summary>
    void Update()
    {
        //Back key for Android and ESC for PC
        if (key == PauseKeys.PauseGame)
        {
            if(isCutscene || isOutro)
            {
                // Pausing is blocked during the intro camera's delay and while the control choice
                // is on screen.
                if (Time.time < Camera.main.GetComponent<IntroCameraController>().initialDelay || ball.controlChoiceShown)
                {
                    return;
                }
            }
            else if(Time.time < ball.initialDelay)
            {
                return;
            }

            if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.JoystickButton6))
            {
                // A paused game (timeScale 0) or a finished level ignores the back key, so the
                // pause is not triggered twice.
                if (Time.timeScale == 1f && !ball.finished)
                {
                    // The pause button is the parent of this object, and its onClick carries the
                    // full pause chain.
                    transform.parent.GetComponent<Button>().onClick.Invoke();
                }
            }
        }

        //Back key for Android and ESC for PC
        if (key == PauseKeys.ResumeGame)
        {
            if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.JoystickButton6))
            {
                // Resume only answers the back key while time is fully stopped, which means after
                // StopTime has finished.
                if (Time.timeScale == 0f)
                {
                    GetComponent<Button>().onClick.Invoke();
                }
            }
        }
    }

    /// <summary>
    /// Restart cutscene after exiting.
    /// </summary>
    void RestartCutscene()
    {
        BallController.restarting = true;
        sceneName = SceneManager.GetActiveScene().name;
        Time.timeScale = 1f;
        sfxFade.LoadScene(sceneName, 1f, isCutscene, isOutro);
    }

    /// <summary>
    /// To exit the cutscene and return to the game.
    /// Checks for cutscene or outro
    /// </summary>
    void SkipCutscene()
    {
        SettingsData.cutScene = false;

        if (isCutscene)
        {
            // Cutscene scenes are named "World N Intro". If parsing fails, TryParse writes 0,
            // which is then clamped to world 0.
            int.TryParse(SceneManager.GetActiveScene().name.Split(' ')[1], out SettingsData.worldID);
            SettingsData.worldID -= 1;
            if (SettingsData.worldID < 0)
            {
                SettingsData.worldID = 0;
            }
            SettingsData.levelID = 0;
        }

        //Player is beginning a level through menu world selection.
        sceneName = "Level " + (SettingsData.worldID + 1) + "-" + (SettingsData.levelID + 1);

        //Save that the cutscene was played
        if (SaveController.saveController != null)
        {
            if (isCutscene)
            {
                // The cutscene is marked as shown before loading, so the next NextLevel press goes
                // straight to level 1.
                SaveController.saveController.saveData.worlds[SettingsData.worldID].cutSceneShown = true;
            }
            if (isOutro)
            {
                SaveController.saveController.saveData.outroShown = true;
            }
            SaveController.saveController.Save();
        }

        //Redirect to menu when the level does not exist or the cutscene is the ending
        if (!Application.CanStreamedLevelBeLoaded(sceneName) || isOutro)
        {
            // The outro always ends at the menu, even when a matching level scene exists.
            sceneName = "MainMenu";
        }

        sfxFade.LoadScene(sceneName, 1f, isCutscene, isOutro);
    }

    /// <summary>
    /// Show the loading panel to transition to other scenes.
    /// After transition it is hidden off-screen.
    /// </summary>
    void ShowLoading()
    {
        // The loading panel is shown through the button's onClick, which must already be wired in
        // the scene.
        loadingButton.onClick.Invoke();
    }

    /// <summary>
    /// Sets tilt movement sensitivity.
    /// </summary>
    public void SetTiltSensitivityUp(bool up)
    {
        if (up)
        {
            SettingsData.sensitivity++;
            // Sensitivity wraps around in the range 1 to 6. Going up from 6 gives 1, and going
            // down from 1 gives 6.
            if (SettingsData.sensitivity > 6)
            {
                SettingsData.sensitivity = 1;
            }
        }
        else
        {
            SettingsData.sensitivity--;
            if (SettingsData.sensitivity < 1)
            {
                SettingsData.sensitivity = 6;
            }            
        }
        //Save the control setting
        SettingsData.SaveSettingsData();

        //Update description
        int index = SettingsData.sensitivity - 1;
        // tiltText is only set in OnEnable when tilt control is active, so this requires that path
        // to have run first.
        tiltText.PhraseName = tiltPhrases[index];
        tiltText.UpdateLocalization();

    }
}
