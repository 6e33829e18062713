/*
 * Animates switches between the child panels of this object using one pair of clips, with a stack
 * of left panels for going back. SwitchToPanel and BackToPreviousPanel play the in clip on the
 * active panel and record it. Update waits for that clip to end, hides the panel, shows the target
 * and plays the out clip on it. Calls made while a clip plays are ignored.
 */
using System.Collections.Generic;
using UnityEngine;

public class PanelManagerAlt : MonoBehaviour
{
    
    public AnimationClip panelInTransition;
    public AnimationClip panelOutTransition;

    private List<GameObject> panels;
    private Animation anim;
    private GameObject previousPanel;
    private GameObject targetPanel;

    /// <summary>
    /// Panels left by SwitchToPanel, newest last; BackToPreviousPanel targets and removes the last
    /// entry.
    /// </summary>
    private List<GameObject> panelStack;

    // Add all panels to the List
    private void Awake()
    {
        panels = new List<GameObject>();
        panelStack = new List<GameObject>();
        for(int i = 0; i < gameObject.transform.childCount; i++)
        {
            panels.Add(gameObject.transform.GetChild(i).gameObject);
        }
    }

    // Switches to the target panel using the in and out animations
    public void SwitchToPanel(GameObject targetPanel)
    {
        if (anim != null && anim.isPlaying)
            return;


        this.targetPanel = targetPanel;

        foreach (GameObject panel in panels)
        {
            if (panel.activeInHierarchy)
            {
                anim = panel.GetComponent<Animation>();
                // A panel that has arrived before still carries the out clip from Update, so it is
                // removed before the in clip is added.
                if (anim.GetClipCount() > 0)
                {
                    anim.RemoveClip(panelOutTransition);
                }
                anim.clip = panelInTransition;
                anim.AddClip(panelInTransition, panelInTransition.name);
                anim.Play();

                previousPanel = panel;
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
        
        // The stack must be non-empty; indexing its last entry throws otherwise.
        targetPanel = panelStack[panelStack.Count - 1];

        foreach (GameObject panel in panels)
        {
            if (panel.activeInHierarchy)
            {
                anim = panel.GetComponent<Animation>();
                if (anim.GetClipCount() > 0)
                {
                    anim.RemoveClip(panelOutTransition);
                }
                anim.clip = panelInTransition;
                anim.AddClip(panelInTransition, panelInTransition.name);
                anim.Play();

                previousPanel = panel;
                panelStack.RemoveAt(panelStack.Count - 1);
                break;
            }
        }
    }

    // Remove previous panel and start in animation of target panel
    private void Update()
    {
        // Once the in clip ends, hide the old panel, show the target and play the out clip on it;
        // clearing anim and previousPanel stops this from repeating.
        if (previousPanel != null && anim != null && !anim.isPlaying)
        {
            previousPanel.SetActive(false);
            anim = null;
            previousPanel = null;
            targetPanel.SetActive(true);

            Animation newAnim = targetPanel.GetComponent<Animation>();
            if (newAnim.GetClipCount() > 0)
            {
                newAnim.RemoveClip(panelInTransition);
            }
            newAnim.clip = panelOutTransition;
            newAnim.AddClip(panelOutTransition, panelOutTransition.name);
            newAnim.Play();
        }
    }
}
