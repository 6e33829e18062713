/*
 * Records in PlayerPrefs that the consent screen was shown, then loads the main menu
 * asynchronously while a slider shows the loading progress. Pressing Escape quits the application.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ConsentController : MonoBehaviour {

    public Slider loadingSlider;

    public void LoadMainMenu()
    {
        PlayerPrefs.SetInt("ConsentShown", 1);
        StartCoroutine(AsynchronousLoad("MainMenu"));
    }

    IEnumerator AsynchronousLoad(string scene)
    {
        // Waits one frame before the load starts.
        yield return null;

        AsyncOperation ao = SceneManager.LoadSceneAsync(scene);
        // Activation is held back so the slider can show progress. Unity then stops progress at
        // 0.9 until activation is allowed.
        ao.allowSceneActivation = false;

        loadingSlider.value = 0;

        while (!ao.isDone)
        {
            // Rescales progress to 0..1: a progress of 0.45 shows as 0.5, and 0.9 fills the
            // slider.
            float progress = Mathf.Clamp01(ao.progress / 0.9f);
            loadingSlider.value = progress;

            if (ao.progress == 0.9f)
            {
                ao.allowSceneActivation = true;
            }

            yield return null;
        }
    }

    // Update is called once per frame
    void Update()
    {
        //Close game when pressing back button
        if (Input.GetKeyDown(KeyCode.Escape)){
            Application.Quit();
        }
    }

}
