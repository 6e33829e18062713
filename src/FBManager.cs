/*
 * Keeps one persistent Facebook SDK object across scenes. It initializes the SDK if needed and
 * logs an app activation on start and whenever the app resumes. A static method logs a
 * level-achieved app event carrying the level name.
 */
using Facebook.Unity;
using System.Collections.Generic;
using UnityEngine;

public class FBManager : MonoBehaviour
{
    public static FBManager Instance { get; private set; }

    void Awake()
    {
        // A second copy, for example from reloading a scene that holds this object, destroys
        // itself so Instance keeps the first one.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
        }
        else
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);

            if (FB.IsInitialized)
            {
                // Signal an app activation App Event
                FB.ActivateApp();
            }
            else
            {
                // Initialize the Facebook SDK
                FB.Init(() => { FB.ActivateApp(); });
            }
        }
    }

    void OnApplicationPause(bool pauseStatus)
    {
        // A pauseStatus of false means the app is resuming.
        if (!pauseStatus)
        {
            if (FB.IsInitialized)
            {
                FB.ActivateApp();
            }
            else
            {
                // Initialize the Facebook SDK
                FB.Init(() => { FB.ActivateApp(); });
            }
        }
    }

    public static void LogAchievedLevelEvent(string level)
    {
        // Returns without logging when there is no manager or the SDK is not ready yet, so such
        // events are dropped.
        if (Instance == null || !FB.IsInitialized)
            return;

        var customLevelEvent = new Dictionary<string, object>();
        customLevelEvent["fb_level"] = level;
        // The level name goes in the fb_level parameter, and no value to sum is passed.
        FB.LogAppEvent("fb_mobile_level_achieved", null, customLevelEvent);
    }
}
