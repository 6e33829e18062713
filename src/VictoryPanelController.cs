/*
 * Drives the end-of-level victory screen. Start fills in the level label, the times and the
 * best-time badge, works out which ball skin, gold balls and world were first unlocked by this
 * run, and saves them. ScreensDisplayManager then shows one unlock at a time in a fixed order;
 * each Show coroutine marks its flag, so the Continue buttons, which call back into the manager,
 * move on to the next unlock. Panels are found by fixed child indices: under child 1 there are
 * three columns (header, core, controls), each holding the standard panel at index 0, the world
 * panel at 1 and the ball panel at 2. Every panel swap goes through PlayAnimation, and the first
 * one to finish also starts the star animation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class VictoryPanelController : MonoBehaviour {
    /// <summary>
    /// Kinds of ball unlock panel; ScreensDisplayManager checks them in this same order.
    /// </summary>
    enum BallUnlocked { Skin, GoldWhite, GoldRose, GoldYellow }
    /// <summary>
    /// Whether the standard panels are currently animated in; checked before an unlock panel hides
    /// them.
    /// </summary>
    bool standardPanelsVisible = true;
    /// <summary>
    /// True when this run unlocked anything. While it is set, ToggleStandardPanels leaves out the
    /// standard controls panel and ScreensDisplayManager keeps showing panels.
    /// </summary>
    bool hasUnlocks;
    /// <summary>
    /// These flags mark unlock panels already displayed, so each one is shown once and SetBall
    /// knows which balls were on screen.
    /// </summary>
    bool skinShown;
    bool goldWhiteShown;
    bool goldRoseShown;
    bool goldYellowShown;

    /// <summary>
    /// Index into skinUnlockTresholds and ballNames of the skin unlocked this run, or -1 for none.
    /// </summary>
    int ballUnlocked = -1;
    bool goldWhiteUnlocked;
    bool goldRoseUnlocked;
    bool goldYellowUnlocked;
    GameObject ballUnlockedHeader;
    GameObject ballUnlockedCore;
    GameObject ballUnlockedControls;

    bool worldUnlocked;
    GameObject worldUnlockedHeader;
    GameObject worldUnlockedCore;
    GameObject worldUnlockedControls;
    /// <summary>
    /// Set by GoToWorld and read by LoadScene, which Invoke calls without arguments.
    /// </summary>
    string sceneName = string.Empty;

    ElementSelect elementSelect;
    /// <summary>
    /// Selection captured in Start and restored when the standard panels return.
    /// </summary>
    Selectable lastSelected;

    public AnimationClip vicoryElementInAnim;
    public AnimationClip vicoryElementOutAnim;

    int starAnimsDone;

    /// <summary>
    /// Seconds the standard panels stay up before the first unlock panel appears.
    /// </summary>
    float unlockShowDelay = 5f;
    
    void Start () {
        // The second space-separated word of the scene name, e.g. 2-3, is shown as the level
        // label; a name without a space throws here.
        Text levelText = gameObject.transform.GetChild(1).GetChild(0).GetChild(0).GetChild(0).GetChild(1).GetComponent<Text>();
        levelText.text = SceneManager.GetActiveScene().name.Split(' ')[1];
        Text timerText = gameObject.transform.GetChild(1).GetChild(0).GetChild(0).GetChild(1).GetChild(1).GetComponentInChildren<Text>();
        timerText.text = BallController.victoryData.levelTime;
        if(BallController.victoryData.newBest) {
            gameObject.transform.GetChild(1).GetChild(0).GetChild(0).GetChild(1).GetChild(2).gameObject.SetActive(true);
        } else {
            gameObject.transform.GetChild(1).GetChild(0).GetChild(0).GetChild(1).GetChild(2).gameObject.SetActive(false);
        }
        // Reuses timerText for the target time shown in the stars panel.
        timerText = gameObject.transform.GetChild(1).GetChild(1).GetChild(0).GetChild(0).GetChild(3).GetComponent<Text>();
        if (SaveController.saveController != null) {
            // Parse the world-level word into zero-based indices: 2-3 gives worldID 1 and levelID
            // 2.
            int worldID = int.Parse(SceneManager.GetActiveScene().name.Split(' ')[1].Split('-')[0]) - 1;
            int levelID = int.Parse(SceneManager.GetActiveScene().name.Split(' ')[1].Split('-')[1]) - 1;
            int seconds = SaveController.saveController.saveData.worlds[worldID].levels[levelID].timeInSeconds;

            // Format the time as minutes and zero-padded seconds: 65 gives 1:05, and 130 gives
            // 2:10.
            int remainder = seconds % 60;
            if (remainder < 10) {
                timerText.text = (seconds / 60).ToString() + ":0" + remainder.ToString();
            } else {
                timerText.text = (seconds / 60).ToString() + ":" + remainder.ToString();
            }

           
        } else {
            timerText.text = BallController.victoryData.targetTime;
        }

        // Unlocks are only worked out when both save data and unlockable data exist; otherwise
        // hasUnlocks stays false and only the standard panels are shown.
        if (SaveController.saveController != null && UnlockableInfoData.unlockableData != null) {
            elementSelect = transform.parent.parent.GetComponent<ElementSelect>();
            lastSelected = elementSelect.lastSelected;

            // A star unlocks something only the first time it is earned, meaning it was earned in
            // this run but not done before.
            bool star1Unlock = !BallController.victoryData.star1done && BallController.victoryData.star1;
            bool star2Unlock = !BallController.victoryData.star2done && BallController.victoryData.star2;
            bool star3Unlock = !BallController.victoryData.star3done && BallController.victoryData.star3;

            // A newly earned third star may hit a skin threshold. The first threshold equal to
            // starsForPuzzlePiecesCollected gives the skin index, e.g. thresholds 5, 10, 15 with
            // 10 stars give 1.
            if (star3Unlock) {
                int i = 0;
                foreach(int unlockTreshold in UnlockableInfoData.unlockableData.skinUnlockTresholds) {
                    if(SaveController.saveController.saveData.starsForPuzzlePiecesCollected == unlockTreshold) {
                        ballUnlocked = i;
                        hasUnlocks = true;
                        break;
                    }
                    i++;
                }
            }

            // Each gold ball unlocks once, when its star count reaches exactly a third of
            // totalStars (integer division, so 90 stars gives 30). The pairings are star 3 with
            // puzzle pieces, star 2 with gems and star 1 with time, and each flag is saved at
            // once.
            if(!SaveController.saveController.saveData.goldWhiteUnlocked && star3Unlock && SaveController.saveController.saveData.starsForPuzzlePiecesCollected == SaveController.saveController.saveData.totalStars / 3) {
                goldWhiteUnlocked = true;
                hasUnlocks = true;
                SaveController.saveController.saveData.goldWhiteUnlocked = true;
                SaveController.saveController.Save();
            }
            if (!SaveController.saveController.saveData.goldRoseUnlocked && star2Unlock && SaveController.saveController.saveData.starsForGemsCollected == SaveController.saveController.saveData.totalStars / 3) {
                goldRoseUnlocked = true;
                hasUnlocks = true;
                SaveController.saveController.saveData.goldRoseUnlocked = true;
                SaveController.saveController.Save();
            }
            if (!SaveController.saveController.saveData.goldYellowUnlocked && star1Unlock && SaveController.saveController.saveData.starsForTimeCollected == SaveController.saveController.saveData.totalStars / 3) {
                goldYellowUnlocked = true;
                hasUnlocks = true;
                SaveController.saveController.saveData.goldYellowUnlocked = true;
                SaveController.saveController.Save();
            }

            // victoryData.worldUnlocked holds the unlocked world's index, or -1 for none.
            worldUnlocked = BallController.victoryData.worldUnlocked > -1;

            if (worldUnlocked) {
                hasUnlocks = true;
            }
        }
        // Standard panels animate in first; any unlock panels follow after unlockShowDelay.
        ToggleStandardPanels(true);
        ScreensDisplayManager(unlockShowDelay);
    }

    /// <summary>
    /// Shows the next unlock panel not yet shown, in the order skin, gold white, gold rose, gold
    /// yellow, world, and returns to the standard panels once none remain. Each Show coroutine
    /// marks its own flag, so calling this again from ContinueBall moves on to the next panel.
    /// </summary>
    void ScreensDisplayManager (float delay) {
        if (!hasUnlocks) {
            return;
        }

        if(ballUnlocked != -1 && !skinShown) {
            StartCoroutine(ShowBallPanel(BallUnlocked.Skin, delay));
        } else if(goldWhiteUnlocked && !goldWhiteShown) {
            StartCoroutine(ShowBallPanel(BallUnlocked.GoldWhite, delay));
        } else if (goldRoseUnlocked && !goldRoseShown) {
            StartCoroutine(ShowBallPanel(BallUnlocked.GoldRose, delay));
        } else if (goldYellowUnlocked && !goldYellowShown) {
            StartCoroutine(ShowBallPanel(BallUnlocked.GoldYellow, delay));
        } else if(worldUnlocked) {
            StartCoroutine(ShowWorldPanel(delay));
        } else {
            StartCoroutine(ShowStandardPanels(0));
        }
    }

    void AnimateStars () {
        // The target colour comes from the first image in the standard controls panel.
        Color c = gameObject.transform.GetChild(1).GetChild(2).GetChild(0).GetChild(0).GetChild(0).GetComponent<Image>().color;
        // Stars done in an earlier run are recoloured at once and dimmed to alpha 0.3; stars first
        // earned now fade in over 1 second.
        if (BallController.victoryData.star1done) {
            gameObject.transform.GetChild(1).GetChild(1).GetChild(0).GetChild(0).GetComponentInChildren<Image>().color = c;
            gameObject.transform.GetChild(1).GetChild(1).GetChild(0).GetChild(0).GetComponent<CanvasGroup>().alpha = 0.3f;
        } else if (BallController.victoryData.star1) {
            StartCoroutine(ColorFade(c, 1f, gameObject.transform.GetChild(1).GetChild(1).GetChild(0).GetChild(0).GetComponentInChildren<Image>(), 0.5f));
        }

        if (BallController.victoryData.star2done) {
            gameObject.transform.GetChild(1).GetChild(1).GetChild(0).GetChild(1).GetComponentInChildren<Image>().color = c;
            gameObject.transform.GetChild(1).GetChild(1).GetChild(0).GetChild(1).GetComponent<CanvasGroup>().alpha = 0.3f;
        } else if (BallController.victoryData.star2) {
            // Each fade starts 0.5 s later for every earlier star whose flag is set. Star 3 starts
            // at 1.5 s when stars 1 and 2 are both set, at 1 s with one of them, and at 0.5 s with
            // neither.
            if (BallController.victoryData.star1) {
                StartCoroutine(ColorFade(c, 1f, gameObject.transform.GetChild(1).GetChild(1).GetChild(0).GetChild(1).GetComponentInChildren<Image>(), 1f));
            } else {
                StartCoroutine(ColorFade(c, 1f, gameObject.transform.GetChild(1).GetChild(1).GetChild(0).GetChild(1).GetComponentInChildren<Image>(), 0.5f));
            }
        }

        if (BallController.victoryData.star3done) {
            gameObject.transform.GetChild(1).GetChild(1).GetChild(0).GetChild(2).GetComponentInChildren<Image>().color = c;
            gameObject.transform.GetChild(1).GetChild(1).GetChild(0).GetChild(2).GetComponent<CanvasGroup>().alpha = 0.3f;
        } else if (BallController.victoryData.star3) {
            if(BallController.victoryData.star1 && BallController.victoryData.star2) {
                StartCoroutine(ColorFade(c, 1f, gameObject.transform.GetChild(1).GetChild(1).GetChild(0).GetChild(2).GetComponentInChildren<Image>(), 1.5f));
            } else if(BallController.victoryData.star1 || BallController.victoryData.star2) {
                StartCoroutine(ColorFade(c, 1f, gameObject.transform.GetChild(1).GetChild(1).GetChild(0).GetChild(2).GetComponentInChildren<Image>(), 1f));
            } else {
                StartCoroutine(ColorFade(c, 1f, gameObject.transform.GetChild(1).GetChild(1).GetChild(0).GetChild(2).GetComponentInChildren<Image>(), 0.5f));
            }
        }
    }

    /// <summary>
    /// Waits delay seconds, then blends the image from its current colour toward targetColor,
    /// advancing t by the frame time divided by time on each frame. With time 1 at 60 frames per
    /// second, this takes about 60 frames.
    /// </summary>
    IEnumerator ColorFade(Color targetColor, float time, Image image, float delay) {

        yield return new WaitForSeconds(delay);

        Color startColor = image.color;

        for (float t = 0f; t < 1f; t += Time.deltaTime / time) {
            image.color = Color.Lerp(startColor, targetColor, t);
            yield return null;
        }
    }

    /// <summary>
    /// Animates the three standard panels in or out, staggered by 0.5 seconds. The controls panel
    /// is skipped while hasUnlocks is set, so its buttons only return once ShowStandardPanels
    /// clears the flag.
    /// </summary>
    public void ToggleStandardPanels (bool on) {
        standardPanelsVisible = on;
        StartCoroutine(PlayAnimation(gameObject.transform.GetChild(1).GetChild(0).GetChild(0).gameObject, on, 0f));
        StartCoroutine(PlayAnimation(gameObject.transform.GetChild(1).GetChild(1).GetChild(0).gameObject, on, 0.5f));
        if(!hasUnlocks) {
            StartCoroutine(PlayAnimation(gameObject.transform.GetChild(1).GetChild(2).GetChild(0).gameObject, on, 1f));
        }
    }

    /// <summary>
    /// Replaces g's Animation clip with the in or out clip and plays it. For an in animation, g is
    /// activated first so it can play; for an out animation, g is deactivated only after the clip
    /// length has passed. g must have an Animation component.
    /// </summary>
    IEnumerator PlayAnimation(GameObject g, bool inAnim, float delay) {
        yield return new WaitForSeconds(delay);
        if (inAnim) {
            g.SetActive(true);
        }
        Animation anim = g.GetComponent<Animation>();
        // Remove the previous clip so only the new one is registered.
        if (anim.GetClipCount() > 0) {
            anim.RemoveClip(anim.clip);
        }
        if (!inAnim) {
            anim.clip = vicoryElementOutAnim;
            anim.AddClip(vicoryElementOutAnim, vicoryElementOutAnim.name);
        } else {
            anim.clip = vicoryElementInAnim;
            anim.AddClip(vicoryElementInAnim, vicoryElementInAnim.name);
        }
        anim.Play();
        if (!inAnim) {
            yield return new WaitForSeconds(anim.clip.length);
            g.SetActive(false);
        }
        // starAnimsDone is shared by every PlayAnimation coroutine. The first one to get here
        // takes it from 0 to 1 and then also continues to the check below, so stars start
        // animating only after the first panel animation, and only once.
        if(starAnimsDone == 0) {
            starAnimsDone++;
            yield return null;
        }
        if(starAnimsDone == 1) {
            starAnimsDone++;
            AnimateStars();
        }
    }

    /// <summary>
    /// Hides the standard panels if they are still up, then fills in the ball header, core and
    /// controls panels, animates them in 0.5 s apart and moves the selection to the first control.
    /// </summary>
    IEnumerator ShowBallPanel(BallUnlocked ballTypeUnlocked, float delay) {
        yield return new WaitForSeconds(delay);
        if (standardPanelsVisible) {
            ToggleStandardPanels(false);
        }
        ballUnlockedHeader = gameObject.transform.GetChild(1).GetChild(0).GetChild(2).gameObject;
        Lean.LeanLocalizedText ballNameText = ballUnlockedHeader.transform.GetChild(0).GetComponent<Lean.LeanLocalizedText>();

        // Both requirement subpanels are hidden first, so only the one for this unlock kind is
        // shown: standard for skins, with its star threshold, and special for gold balls, with a
        // requirement icon.
        GameObject standard = ballUnlockedHeader.transform.GetChild(1).GetChild(0).gameObject;
        standard.SetActive(false);
        GameObject special = ballUnlockedHeader.transform.GetChild(1).GetChild(1).gameObject;
        special.SetActive(false);

        switch(ballTypeUnlocked) {
            case BallUnlocked.Skin:
                ballNameText.SetPhraseName(UnlockableInfoData.unlockableData.ballNames[ballUnlocked]);

                standard.SetActive(true);
                Text requirement = standard.transform.GetChild(0).GetComponent<Text>();
                requirement.text = UnlockableInfoData.unlockableData.skinUnlockTresholds[ballUnlocked].ToString();
                break;

            case BallUnlocked.GoldWhite:
                ballNameText.SetPhraseName(UnlockableInfoData.unlockableData.specialBallNames[0]);

                special.SetActive(true);
                special.transform.GetChild(3).GetComponent<Image>().sprite = UnlockableInfoData.unlockableData.specialBallRequirementIcons[0];
                break;

            case BallUnlocked.GoldRose:
                ballNameText.SetPhraseName(UnlockableInfoData.unlockableData.specialBallNames[1]);

                special.SetActive(true);
                special.transform.GetChild(3).GetComponent<Image>().sprite = UnlockableInfoData.unlockableData.specialBallRequirementIcons[1];
                break;

            case BallUnlocked.GoldYellow:
                ballNameText.SetPhraseName(UnlockableInfoData.unlockableData.specialBallNames[2]);

                special.SetActive(true);
                special.transform.GetChild(3).GetComponent<Image>().sprite = UnlockableInfoData.unlockableData.specialBallRequirementIcons[2];
                break;
        }
        ballNameText.UpdateLocalization();
        StartCoroutine(PlayAnimation(ballUnlockedHeader, true, 0f));

        ballUnlockedCore = gameObject.transform.GetChild(1).GetChild(1).GetChild(2).gameObject;
        switch(ballTypeUnlocked) {
            case BallUnlocked.Skin:
                ballUnlockedCore.transform.GetChild(1).GetChild(0).GetComponent<Image>().sprite = UnlockableInfoData.unlockableData.ballIcons[ballUnlocked];
                // Marking the panel shown is what makes the next ScreensDisplayManager call skip
                // it.
                skinShown = true;
                break;

            case BallUnlocked.GoldWhite:
                ballUnlockedCore.transform.GetChild(1).GetChild(0).GetComponent<Image>().sprite = UnlockableInfoData.unlockableData.specialBallIcons[0];
                goldWhiteShown = true;
                break;

            case BallUnlocked.GoldRose:
                ballUnlockedCore.transform.GetChild(1).GetChild(0).GetComponent<Image>().sprite = UnlockableInfoData.unlockableData.specialBallIcons[1];
                goldRoseShown = true;
                break;

            case BallUnlocked.GoldYellow:
                ballUnlockedCore.transform.GetChild(1).GetChild(0).GetComponent<Image>().sprite = UnlockableInfoData.unlockableData.specialBallIcons[2];
                goldYellowShown = true;
                break;
        }
        StartCoroutine(PlayAnimation(ballUnlockedCore, true, 0.5f));
        

        ballUnlockedControls = gameObject.transform.GetChild(1).GetChild(2).GetChild(2).gameObject;
        StartCoroutine(PlayAnimation(ballUnlockedControls, true, 1f));

        // elementSelect is only set in Start when unlock data exists, which is also the only case
        // that leads here.
        elementSelect.SelectElement(gameObject.transform.GetChild(1).GetChild(2).GetChild(2).GetChild(0).gameObject.GetComponent<Selectable>());

    }

    /// <summary>
    /// Continue button on the ball panel: it hides the panel now and requests the next screen with
    /// a 1 second delay.
    /// </summary>
    public void ContinueBall() {
        StartCoroutine(HideBallPanel(0f));
        ScreensDisplayManager(1f);
    }

    IEnumerator HideBallPanel(float delay) {
        yield return new WaitForSeconds(delay);
        StartCoroutine(PlayAnimation(ballUnlockedHeader, false, 0f));
        StartCoroutine(PlayAnimation(ballUnlockedCore, false, 0.5f));
        StartCoroutine(PlayAnimation(ballUnlockedControls, false, 1f));
    }

    /// <summary>
    /// ballSelected is an index into ballMaterials. Skins are offset by 1, and gold balls come
    /// after all the named skins at Length+2 to +4. The panels show in this order, so the last one
    /// shown is the ball on screen.
    /// </summary>
    public void SetBall () {
        if (skinShown) {
            SaveController.saveController.saveData.ballSelected = ballUnlocked + 1;
        }
        if (goldWhiteShown) {
            SaveController.saveController.saveData.ballSelected = UnlockableInfoData.unlockableData.ballNames.Length +2;
        }
        if (goldRoseShown) {
            SaveController.saveController.saveData.ballSelected = UnlockableInfoData.unlockableData.ballNames.Length + 3;
        }
        if (goldYellowShown) {
            SaveController.saveController.saveData.ballSelected = UnlockableInfoData.unlockableData.ballNames.Length + 4;
        }
        SaveController.saveController.Save();
        ContinueBall();
    }

    IEnumerator ShowWorldPanel(float delay) {
        yield return new WaitForSeconds(delay);
        // Name and icon lists are indexed one below victoryData.worldUnlocked, while save worlds
        // are indexed at it directly: worldUnlocked 2 reads worldNames[1] and
        // worlds[2].starsToUnlock.
        int wUnlocked = BallController.victoryData.worldUnlocked - 1;
        if (standardPanelsVisible) {
            ToggleStandardPanels(false);
        }

        worldUnlockedHeader = gameObject.transform.GetChild(1).GetChild(0).GetChild(1).gameObject;
        Lean.LeanLocalizedText worldNameText = worldUnlockedHeader.transform.GetChild(0).GetComponent<Lean.LeanLocalizedText>();
        worldNameText.SetPhraseName(UnlockableInfoData.unlockableData.worldNames[wUnlocked]);
        worldNameText.UpdateLocalization();

        Text worldUnlockRequirement = worldUnlockedHeader.transform.GetChild(1).GetChild(0).GetChild(0).GetComponent<Text>();
        worldUnlockRequirement.text = SaveController.saveController.saveData.worlds[BallController.victoryData.worldUnlocked].starsToUnlock.ToString();
        StartCoroutine(PlayAnimation(worldUnlockedHeader, true, 0f));

        worldUnlockedCore = gameObject.transform.GetChild(1).GetChild(1).GetChild(1).gameObject;
        worldUnlockedCore.transform.GetChild(1).GetComponent<Image>().sprite = UnlockableInfoData.unlockableData.worldIcons[wUnlocked];
        StartCoroutine(PlayAnimation(worldUnlockedCore, true, 0.5f));

        worldUnlockedControls = gameObject.transform.GetChild(1).GetChild(2).GetChild(1).gameObject;
        StartCoroutine(PlayAnimation(worldUnlockedControls, true, 1f));
        // Clear the flag so ScreensDisplayManager does not show this panel again.
        worldUnlocked = false;

        elementSelect.SelectElement(gameObject.transform.GetChild(1).GetChild(2).GetChild(1).GetChild(0).gameObject.GetComponent<Selectable>());
    }

    /// <summary>
    /// Starts the unlocked world: worldUnlocked 1 loads the scene "World 2 Intro" after a 1 second
    /// delay, with cutScene on and level 0 selected.
    /// </summary>
    public void GoToWorld () {
        int worldID = BallController.victoryData.worldUnlocked + 1;
        SettingsData.cutScene = true;
        sceneName = "World " + worldID.ToString() + " Intro";
        SettingsData.worldID = BallController.victoryData.worldUnlocked;
        SettingsData.levelID = 0;

        // Invoke finds LoadScene by its name string, so renaming that method breaks the delayed
        // load.
        Invoke("LoadScene", 1f);
    }

    void LoadScene () {
        SceneManager.LoadSceneAsync(sceneName);
    }

    /// <summary>
    /// Continue button on the world panel: the world comes last in the unlock order, so the
    /// standard panels return directly instead of going through ScreensDisplayManager.
    /// </summary>
    public void ContinueWorld() {
        StartCoroutine(PlayAnimation(worldUnlockedHeader, false, 0f));
        StartCoroutine(PlayAnimation(worldUnlockedCore, false, 0.5f));
        StartCoroutine(PlayAnimation(worldUnlockedControls, false, 1f));
        StartCoroutine(ShowStandardPanels(0));
    }

    IEnumerator ShowStandardPanels(float delay) {
        yield return new WaitForSeconds(delay);
        // Clearing hasUnlocks first makes ToggleStandardPanels bring back the controls panel too.
        hasUnlocks = false;
        ToggleStandardPanels(true);
        elementSelect.SelectElement(lastSelected);
    }
}
