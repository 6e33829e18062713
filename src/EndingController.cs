/*
 * Runs an ending scene. On start it marks the outro as shown in the save, and in the first ending
 * it hides each friend not saved in its world. The first collider to enter the trigger starts the
 * credits: in the first ending after secondsToCredits, and in the other after the collider has
 * been drawn onto this spot. It also starts a fade of two mixer parameters to -80. BackToMenu
 * loads the main menu two seconds after it is called.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Audio;

public class EndingController : MonoBehaviour {

    public AudioMixer audioMixer;

    public Button creditsButton;
    public Button loadingButton;
    public float secondsToCredits = 4f;
    bool triggered;

    public bool isEnding1;
    public GameObject[] friends;


    void Start()
    {
        if (isEnding1)
            FriendsEnabler();

        if (SaveController.saveController != null)
        {
            SaveController.saveController.saveData.outroShown = true;
            SaveController.saveController.Save();
        }
    }

    void FriendsEnabler()
    {
        if (SaveController.saveController == null)
            return;
        
        for(int i = 0; i < friends.Length; i++)
        {
            // friends[i] pairs with worlds[i], so the worlds list must have at least as many
            // entries as friends.
            if (!SaveController.saveController.saveData.worlds[i].friendSaved)
                friends[i].gameObject.SetActive(false);
        }
    }

    void OnTriggerEnter(Collider collider)
    {
        // The triggered flag makes the trigger fire once; any collider counts, since there is no
        // tag check.
        if (triggered)
            return;

        if(!isEnding1)
            StartCoroutine(SetPosition(collider));
        else
            StartCoroutine(ShowCredits());

        triggered = true;
        StartCoroutine(DoFadeOut());
    }

    IEnumerator SetPosition(Collider col)
    {
        Rigidbody r = col.GetComponent<Rigidbody>();

        if (r != null)
        {
            // Making the body kinematic stops physics from moving it while the loop below places
            // it.
            r.isKinematic = true;
        }

        // Each frame moves 2% of the remaining gap, so the gap shrinks geometrically until it is
        // under 0.01 units. The rotation eases at 1% per frame and may not finish by then.
        while (Vector3.Distance(col.transform.position, transform.position) > 0.01f)
        {
            col.transform.position = Vector3.Lerp(col.transform.position, transform.position, 0.02f);
            col.transform.localRotation = Quaternion.Lerp(col.transform.localRotation, Quaternion.Euler(270,90,0), 0.01f);
            yield return new WaitForEndOfFrame();
        }
        StartCoroutine(ShowCredits());
    }

    IEnumerator ShowCredits()
    {
        yield return new WaitForSeconds(secondsToCredits);
        creditsButton.onClick.Invoke();
        GetComponent<AudioSource>().Play();
    }

    public void BackToMenu()
    {
        Invoke("LoadMenu", 2f);
    }

    void LoadMenu()
    {
        SettingsData.worldID = -1;
        SceneManager.LoadSceneAsync("MainMenu");
    }

    IEnumerator DoFadeOut()
    {
        // The delay counts from the trigger. With secondsToCredits 4 the fade starts after 12 s
        // and lasts 0.2 s, even if drawing the collider in postpones the credits.
        yield return new WaitForSeconds(secondsToCredits + 8f);

        var startTime = Time.time;
        float elapsedTime = 0;
        var stopDelay = 0.2f;

        do
        {
            elapsedTime = Time.time - startTime;
            // Lerp clamps its fraction, so the final pass writes exactly -80.
            float volume = Mathf.Lerp(0, -80, elapsedTime / stopDelay);
            audioMixer.SetFloat("SFXVol", volume);
            audioMixer.SetFloat("WorldVol", volume);
            yield return null;
        } while (elapsedTime < stopDelay);
    }

}
