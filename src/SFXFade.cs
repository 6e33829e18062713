using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine;
using System.Collections;

/// <summary>
/// Manages the volume of SFX as an AudioMixer exposed variable.
/// Added manually to the pause gui controller to control the volume of music and sfx.
/// </summary>
public class SFXFade : MonoBehaviour {

    /// <summary>
    /// Duration of the volume fades.
    /// </summary>
    private static float stopDelay = 1f;

    /// <summary>
    /// Coroutine to increase volume after delay.
    /// </summary>
    /// <param name="audioMixer">Target audio mixer.</param>
    /// <returns></returns>
    private IEnumerator FadeIn(AudioMixer audioMixer)
    {
        // The fade in uses scaled time, so it stalls if it is started while the time scale is 0.
        float start = Time.time;
        float timePassed;
        do
        {
            //Check delta time of processing
            timePassed = Time.time - start;

            //Will fade between -80 (Silence) and 0 (Full volume)
            float value = Mathf.Lerp(-80, 0, timePassed / stopDelay);
            // Only the "WorldVol" parameter is faded. Music and SFX volumes stay as the toggles
            // set them.
            audioMixer.SetFloat("WorldVol", value);

            yield return null;

        } while (timePassed < stopDelay);
        // The final value is set after the loop, because the last lerp step can stop short of 0.
        audioMixer.SetFloat("WorldVol", 0f);
    }

    /// <summary>
    /// Fade volume up.
    /// </summary>
    /// <param name="audioMixer">Target audio mixer.</param>
    public void DoFadeIn(AudioMixer audioMixer)
    {
        StartCoroutine(FadeIn(audioMixer));
    }

    /// <summary>
    /// Coroutine to reduce volume after delay.
    /// </summary>
    /// <param name="audioMixer">Target audio mixer.</param>
    /// <param name="delay">Amount to delay.</param>
    /// <returns></returns>
    private IEnumerator FadeOut(AudioMixer audioMixer, float delay)
    {
        //Short delay in case needed.
        yield return new WaitForSecondsRealtime(delay);

        // Realtime is used so the fade finishes even after time has been stopped by the pause.
        float start = Time.realtimeSinceStartup;
        float timePassed;
        do
        {
            timePassed = Time.realtimeSinceStartup - start;

            //Will fade from 0 (Full volume) to -80 (Silence)
            float value = Mathf.Lerp(0, -80, timePassed / stopDelay);
            audioMixer.SetFloat("WorldVol", value);

            yield return null;

        } while (timePassed < stopDelay);
        // The volume ends exactly at silence whatever the last frame's timing was.
        audioMixer.SetFloat("WorldVol", -80f);
    }

    /// <summary>
    /// Fade volume down with delay.
    /// </summary>
    /// <param name="audioMixer">Target audio mixer.</param>
    /// <param name="delay">Time in seconds.</param>
    public void DoFadeOut(AudioMixer audioMixer, float delay)
    {
        StartCoroutine(FadeOut(audioMixer, delay));
    }

    /// <summary>
    /// Triggers the Coroutine to load the selected scene.
    /// </summary>
    /// <param name="sceneName"></param>
    /// <param name="delay"></param>
    /// <param name="isCutscene"></param>
    /// <param name="isOutro"></param>
    public void LoadScene(string sceneName, float delay, bool isCutscene, bool isOutro)
    {
        bool cutsceneOutro = (isCutscene || isOutro);
        StartCoroutine(Load(sceneName, delay, cutsceneOutro));
    }

    /// <summary>
    /// Coroutine to load the scene by name.
    /// </summary>
    /// <param name="sceneName">Name of the scene to load.</param>
    /// <param name="delay">Delay before loading.</param>
    /// <param name="cutsceneOutro">Check if is cutscene or outro.</param>
    /// <returns></returns>
    private IEnumerator Load(string sceneName, float delay, bool cutsceneOutro)
    {
        yield return new WaitForSecondsRealtime(delay);
        // Before going back to the menu from a level, the world and level are recorded from the
        // scene name so the menu can reopen on them. The scene must be named "Level W-L" here.
        if (sceneName.Equals("MainMenu") && !cutsceneOutro)
        {
            string current = SceneManager.GetActiveScene().name;
            SettingsData.worldID = int.Parse(current.Split(' ')[1].Split('-')[0]) - 1;
            SettingsData.levelID = int.Parse(current.Split(' ')[1].Split('-')[1]) - 1;
        }

        SceneManager.LoadSceneAsync(sceneName);
    }

    /// <summary>
    /// Trigger the stop time coroutine with custom delay.
    /// </summary>
    /// <param name="delay">Delay in seconds.</param>
    public void StopTime(float delay)
    {
        StartCoroutine(StopTimeDelayed(delay));
    }

    /// <summary>
    /// Stops time after delay.
    /// </summary>
    /// <param name="stopDelay">Delay in seconds.</param>
    /// <returns></returns>
    private IEnumerator StopTimeDelayed(float stopDelay)
    {
        // WaitForSecondsRealtime lets the delay expire even if the time scale has already changed.
        yield return new WaitForSecondsRealtime(stopDelay);
        Time.timeScale = 0f;
    }

}
