using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Manages the transition of main menu panels between using buttons.
/// </summary>
public class TabManager : MonoBehaviour
{
    /// <summary>
    /// The panel animation that can start when loading.
    /// </summary>
    public AnimationClip panelInTransition;

    /// <summary>
    /// The panel animation that can shows after loading.
    /// </summary>
    public AnimationClip panelOutTransition;

    /// <summary>
    /// Button container.
    /// </summary>
    public GameObject buttonContainer;

    /// <summary>
    /// Panel container.
    /// </summary>
    public GameObject panelContainer;

    /// <summary>
    /// Private list of panels.
    /// </summary>
    private List<GameObject> panels;

    /// <summary>
    /// Animation instance.
    /// </summary>
    private Animation anim;

    /// <summary>
    /// Previous panel selected.
    /// </summary>
    private GameObject previousPanel;

    /// <summary>
    /// New active panel.
    /// </summary>
    private GameObject targetPanel;

    /// <summary>
    /// Initializes the behaviors.
    /// </summary>
    private void Awake()
    {
        if (panels == null)
        {
            Initialize();
        }
    }

    /// <summary>
    /// Creates a list of the panels in the panel container.
    /// </summary>
    void Initialize()
    {
        panels = new List<GameObject>();
        for (int i = 0; i < panelContainer.transform.childCount; i++)
        {
            panels.Add(panelContainer.transform.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// Shows the selected panel.
    /// </summary>
    /// <param name="targetPanel">Target panel.</param>
    public void SwitchToPanel(GameObject targetPanel)
    {
        if (anim != null)
        {
            if (anim.isPlaying)
            {
                // New tab switches are ignored while a transition is still playing.
                return;
            }
        }

        this.targetPanel = targetPanel;

        foreach (GameObject p in panels)
        {
            // Only the first active panel is animated out. The target is shown in Update once that
            // animation ends.
            if (p.activeInHierarchy)
            {
                //Custom panel animation
                anim = p.GetComponent<Animation>();
                if (anim.GetClipCount() > 0)
                {
                    // The out clip is swapped for the in clip, so each panel holds only the clip
                    // that will play next.
                    anim.RemoveClip(panelOutTransition);
                }
                anim.clip = panelInTransition;
                anim.AddClip(panelInTransition, panelInTransition.name);
                anim.Play();
                previousPanel = p;
                break;
            }
        }
    }

    /// <summary>
    /// Triggers the buttons  selectable behavior.
    /// </summary>
    /// <param name="clickedButton">Button container.</param>
    public void SwitchToButton(Button clickedButton)
    {
        for (int i = 0; i < buttonContainer.gameObject.transform.childCount; i++)
        {
            Button b = buttonContainer.transform.GetChild(i).GetComponent<Button>();
            //Deactivate the availability for other buttons
            if (!b.interactable)
            {
                // Each button that is currently non-interactable, which marks it as the selected
                // tab, is re-enabled.
                b.interactable = true;
                //Trigger selection explicitly to trigger any visual hints
                b.Select();
            }
        }
        //Activate the availability for new button
        clickedButton.interactable = false;
        //Trigger selection explicitly to trigger any visual hints
        clickedButton.Select();
    }

    /// <summary>
    /// Updates every frame.
    /// </summary>
    void Update()
    {
        //Check if transition is over
        if( previousPanel != null && anim != null)
        {
            if (!anim.isPlaying)
            {
                // Once the outgoing animation stops, the old panel is hidden and the target panel
                // is shown with its out transition.
                previousPanel.SetActive(false);
                this.anim = null;
                previousPanel = null;

                targetPanel.SetActive(true);
                Animation newAnim = targetPanel.GetComponent<Animation>();
                if (newAnim.GetClipCount() > 0)
                {
                    newAnim.RemoveClip(panelInTransition);
                }
                //Define clip for second animation
                newAnim.clip = panelOutTransition;
                newAnim.AddClip(panelOutTransition, panelOutTransition.name);
                newAnim.Play();
            }
        }
    }

    /// <summary>
    /// Reset the states after exiting game to main menu.
    /// Used by back buttons on cutscenes and outros.
    /// </summary>
    public void OpenStartView()
    {
        if (panels == null)
        {
            Initialize();
        }

        //Prepare the state of each panel
        foreach (GameObject p in panels)
        {
            anim = p.GetComponent<Animation>();
            if (anim.GetClipCount() > 0)
            {
                // The out clip is only removed when it is the current clip, so each panel is
                // prepared again for a fresh in transition.
                if (anim.clip.name.Equals(panelOutTransition.name))
                {
                    anim.RemoveClip(panelOutTransition);
                }
            }
            //Define clip for first animation
            anim.clip = panelInTransition;
            anim.AddClip(panelInTransition, panelInTransition.name);

            //Resets the alpha
            p.GetComponent<CanvasGroup>().alpha = 0f;

            //Deactivates the panel
            p.SetActive(false);            
            // anim is cleared so that Update and SwitchToPanel do not wait on a panel that has
            // been deactivated.
            anim = null;
        }

        //Show home button
        SwitchToButton(buttonContainer.transform.GetChild(0).GetComponent<Button>());

        //Show the main menu panel
        targetPanel = panels[0];
        targetPanel.SetActive(true);
        // The first panel is shown straight away at full alpha. Its out clip is only set up here
        // and not played.
        targetPanel.GetComponent<CanvasGroup>().alpha = 1f;

        //Define clips
        Animation newAnim = targetPanel.GetComponent<Animation>();
        if (newAnim.GetClipCount() > 0)
        {
            if (newAnim.clip.name.Equals(panelInTransition.name))
            {
                newAnim.RemoveClip(panelInTransition);
            }
        }
        //Define clip for second animation
        newAnim.clip = panelOutTransition;
        newAnim.AddClip(panelOutTransition, panelOutTransition.name);        
    }
}
