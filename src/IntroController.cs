/*
 * Runs the start-up screens and then loads the first real scene. Update presses the developer
 * view's button after delayToSplashScreen or any key, and it keeps doing so each frame until
 * SwitchedToSplash or LoadMainMenu sets the flag. The splash view's button is then pressed after
 * delayToLoadingScreen, counted from the switch. LoadMainMenu waits delayToStartLoading, then
 * loads MainMenu asynchronously, or Consent if ConsentShown is not 1 in PlayerPrefs, while
 * updating the loading slider.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class IntroController : MonoBehaviour
{
    public float delayToSplashScreen = 3f;
    public float delayToLoadingScreen = 3f;
    public float delayToStartLoading = 2f;
    public Slider loadingSlider;
    float initialTime;
    bool switchedToSplash;
    bool loadMenu;
    Button developerView;
    Button splashView;

    private void Start()
    {
        // Keeps the screen from dimming while the screens wait.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        initialTime = Time.time;

        developerView = transform.GetChild(0).GetChild(0).GetComponent<Button>();
        splashView = transform.GetChild(0).GetChild(1).GetComponent<Button>();
    }

    void Update()
    {
        if (!switchedToSplash)
        {
            if (Time.time > initialTime + delayToSplashScreen || Input.anyKeyDown)
            {
                developerView.onClick.Invoke();
            }
        }

        if (!loadMenu && switchedToSplash)
        {
            if (Time.time > initialTime + delayToLoadingScreen || Input.anyKeyDown)
            {
                splashView.onClick.Invoke();
            }
        }
    }

    public void SwitchedToSplash()
    {
        switchedToSplash = true;
        // Restarts the clock, so the loading delay counts from the switch rather than from Start.
        initialTime = Time.time;
    }

    public void LoadMainMenu()
    {
        switchedToSplash = true;

        // Guards against scheduling the load more than once.
        if (!loadMenu)
        {
            loadMenu = true;
            Invoke("LoadScene", delayToStartLoading);
        }
    }

    void LoadScene()
    {
        if (PlayerPrefs.GetInt("ConsentShown", 0) == 1)
        {
            StartCoroutine(AsynchronousLoad("MainMenu"));
        }
        else
        {
            StartCoroutine(AsynchronousLoad("Consent"));
        }
    }

    IEnumerator AsynchronousLoad(string scene)
    {
        // Waits one frame before starting the load.
        yield return null;

        AsyncOperation ao = SceneManager.LoadSceneAsync(scene);
        // With activation held back, Unity stops progress at 0.9, which is why the slider is
        // scaled by 0.9. A progress of 0.45 shows as 0.5.
        ao.allowSceneActivation = false;

        loadingSlider.value = 0f;

        while (!ao.isDone)
        {
            // [0, 0.9] > [0, 1]
            float progress = Mathf.Clamp01(ao.progress / 0.9f);
            loadingSlider.value = progress;

            // Loading completed
            if (ao.progress == 0.9f)
            {
                // Letting activation through allows isDone to become true, which ends the loop.
                ao.allowSceneActivation = true;
            }

            yield return null;
        }
    }
}
