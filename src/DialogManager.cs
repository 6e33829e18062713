using UnityEngine;

/// <summary>
/// A dialog over the menu. OpenDialog shows it and CloseDialog hides it, and both keep the menu's
/// PanelManager.dialogShown in step, which the back key and the menu ball read.
/// </summary>
public class DialogManager : MonoBehaviour {

    public void OpenDialog () {
        gameObject.SetActive(true);

        Animation anim = GetComponent<Animation>();
        if (anim != null) {
            anim.Play();
        }

        FindObjectOfType<PanelManager>().dialogShown = true;
    }

    /// <summary>
    /// Called by the dialog's buttons.
    /// </summary>
    public void CloseDialog () {
        gameObject.SetActive(false);

        FindObjectOfType<PanelManager>().dialogShown = false;
    }

    /// <summary>
    /// Called by the exit dialog's quit button.
    /// </summary>
    public void ExitGame () {
        Application.Quit();
    }
}
