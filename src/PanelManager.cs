/*
 * Animates switches between the child panels of this object and keeps a stack of panels left
 * behind for going back. A switch call plays a clip on the active panel and records that panel as
 * previousPanel. Update waits for the clip to end, hides that panel, shows the target and plays a
 * second clip on it. Calls made while a clip plays are ignored. On the main menu, Escape or the
 * joystick back button goes back, or opens the exit dialog when the stack is empty, and saves
 * pending settings and customization.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PanelManager : MonoBehaviour
{
    #region Vars
    public AnimationClip panelInTransition;
    public AnimationClip panelOutTransition;
    public AnimationClip panelInAltTransition;
    public AnimationClip panelOutAltTransition;

    /// <summary>
    /// Direct children, captured once in Awake; switch calls take the first active one as the panel
    /// being left.
    /// </summary>
    private List<GameObject> panels;
    private Animation anim;
    private GameObject previousPanel;
    private GameObject targetPanel;

    /// <summary>
    /// Panels left by forward switches, newest last; back calls target and remove the last entry.
    /// </summary>
    [HideInInspector]
    public List<GameObject> panelStack;

    /// <summary>
    /// True after an alt switch, so Update plays the alt arrival clip; the next PlayAnimationClip
    /// uses it to strip that clip, then clears it.
    /// </summary>
    private bool altAnim;

    public bool isMainMenu;
    public DialogManager exitDialog;
    [HideInInspector]
    public bool dialogShown;
    private bool settingsShown;
    #endregion

    #region Class methods
    // Add all panels to the List
    private void Awake()
    {
        panels = new List<GameObject>();
        panelStack = new List<GameObject>();
        for (int i = 0; i < gameObject.transform.childCount; i++)
        {
            panels.Add(gameObject.transform.GetChild(i).gameObject);
        }
    }

    // Switches to the target panel using the in and out animations
    public void SwitchToPanel(GameObject targetPanel)
    {
        
        // Ignored mid-transition so previousPanel and targetPanel are not overwritten.
        if (anim != null && anim.isPlaying)
            return;

        this.targetPanel = targetPanel;

        foreach (GameObject panel in panels)
        {
            if (panel.activeInHierarchy)
            {
                PlayAnimationClip(panel, false);
                // PlayAnimationClip has just set previousPanel to the active panel, so this pushes
                // the panel being left.
                panelStack.Add(previousPanel);
                break;
            }
        }
    }

    // Goes to the previous panel in the panelStack List
    public void BackToPreviousPanel()
    {
        if (anim != null && anim.isPlaying)
            return;

        // Throws on an empty stack; the Escape path in Update checks Count first.
        targetPanel = panelStack[panelStack.Count - 1];
        
        foreach (GameObject panel in panels)
        {
            if (panel.activeInHierarchy)
            {
                PlayAnimationClip(panel, false);
                // Pops the top entry, the one just taken as the target, even if the same panel
                // was pushed more than once.
                panelStack.RemoveAt(panelStack.Count - 1);
                break;
            }
        }
    }

    // Switches to the target panel using alternative in and out animations
    public void SwitchToPanelAlt(GameObject targetPanel)
    {
        if (anim != null && anim.isPlaying)
            return;


        this.targetPanel = targetPanel;

        foreach (GameObject panel in panels)
        {
            if (panel.activeInHierarchy)
            {
                PlayAnimationClip(panel, true);
                panelStack.Add(previousPanel);
                // Set after PlayAnimationClip, which clears altAnim; setting it first would make
                // Update use the normal arrival clip.
                altAnim = true;
                break;
            }
        }
    }

    // Goes to the previous panel in the panelStack List
    public void BackToPreviousPanelAlt()
    {
        if (anim != null && anim.isPlaying)
            return;
        
        targetPanel = panelStack[panelStack.Count - 1];

        foreach (GameObject panel in panels)
        {
            if (panel.activeInHierarchy)
            {
                PlayAnimationClip(panel, true);
                panelStack.RemoveAt(panelStack.Count - 1);
                altAnim = true;
                break;
            }
        }
    }

    /// <summary>
    /// Strips the arrival clip that Update left on g, installs the leaving clip, plays it and
    /// records g as previousPanel for Update.
    /// </summary>
    private void PlayAnimationClip(GameObject g, bool alt)
    {
        anim = g.GetComponent<Animation>();
        if (anim.GetClipCount() > 0)
        {
            if (!altAnim)
            {
                anim.RemoveClip(panelOutTransition);
            }
            else
            {
                if (anim.GetClipCount()>0 && anim.clip.name.Equals(panelOutAltTransition.name))
                {
                    anim.RemoveClip(panelOutAltTransition);
                }
                altAnim = false;
            }
        }
        if (!alt)
        {
            anim.clip = panelInTransition;
            anim.AddClip(panelInTransition, panelInTransition.name);
        }
        else
        {
            anim.clip = panelInAltTransition;
            anim.AddClip(panelInAltTransition, panelInAltTransition.name);
        }
        anim.Play();
        previousPanel = g;
    }
    #endregion

    #region main methods
    // Remove previous panel and start in animation of target panel
    private void Update()
    {
        // Once the leaving clip ends, finish the switch; clearing anim and previousPanel keeps
        // this from running again next frame.
        if (previousPanel != null && anim != null)
        {
            if (!anim.isPlaying)
            {
                previousPanel.SetActive(false);
                anim = null;
                previousPanel = null;
                targetPanel.SetActive(true);

                Animation newAnim = targetPanel.GetComponent<Animation>();
                if (!altAnim)
                {
                    // Removes the leaving clip only if it is still the default, that is, left from
                    // when this panel was last departed.
                    if (newAnim.GetClipCount() > 0 && newAnim.clip.name.Equals(panelInTransition.name))
                    {
                        newAnim.RemoveClip(panelInTransition);
                    }
                    newAnim.clip = panelOutTransition;
                    newAnim.AddClip(panelOutTransition, panelOutTransition.name);
                }
                else
                {
                    if (newAnim.GetClipCount() > 0 && newAnim.clip.name.Equals(panelInAltTransition.name))
                    {
                        newAnim.RemoveClip(panelInAltTransition);
                    }
                    newAnim.clip = panelOutAltTransition;
                    newAnim.AddClip(panelOutAltTransition, panelOutAltTransition.name);
                }
                newAnim.Play();
            }
        }
        else if (isMainMenu)
        {
            if (!dialogShown)
            {
                if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.JoystickButton1)) //JoystickButton1
                {
                    // With nothing to go back to, back opens the exit dialog instead.
                    if (panelStack.Count == 0)
                    {
                        // With a controller attached, focus moves to the dialog's first Button
                        // after 0.8 s, via SelectCancel.
                        if (SaveController.saveController != null && SaveController.saveController.controllerAttached)
                        {
                            transform.parent.GetComponent<MainMenuController>().MainUIDisableFocus();
                            Invoke("SelectCancel", 0.8f);
                        }
                        exitDialog.OpenDialog();
                    }
                    else
                    {
                        BackToPreviousPanel();
                        targetPanel.GetComponent<ElementSelected>().SelectPrevious();
                    }

                    // These saves run on any Escape press here, including the one that opens the
                    // exit dialog.
                    if (settingsShown)
                    {
                        SettingsData.SaveSettingsData();
                        settingsShown = false;
                    }

                    if (MainMenuController.ballCustomized)
                    {
                        MainMenuController.SaveCustomization();
                    }
                }
            }
            // While the dialog is shown, Escape only calls SelectPrevious on the first child
            // panel, without going back or saving.
            if (dialogShown)
            {
                if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.JoystickButton1))
                {
                    transform.GetChild(0).GetComponent<ElementSelected>().SelectPrevious();
                }
            }
        }
    }
    #endregion
    #region helper methods
    private void SelectCancel()
    {
        transform.parent.GetComponent<ElementSelect>().SelectElement(exitDialog.GetComponentInChildren<Button>());
    }

    // Activates the target panel and then closes the previous one
    public void AddPanelToStack(GameObject previous, GameObject target)
    {
        // Switches instantly, without clips; clearing anim and previousPanel cancels any pending
        // finish in Update, and pushing previous lets back return to it.
        targetPanel = target;
        targetPanel.SetActive(true);
        anim = null;
        previousPanel = null;
        previous.SetActive(false);
        panelStack.Add(previous);
    }
    #endregion
    #region save stuff
    // Remember that settings were shown
    public void SettingsOpen()
    {
        // Read by the Escape handling in Update, which saves settings once and resets the flag.
        settingsShown = true;
    }
    #endregion
}
