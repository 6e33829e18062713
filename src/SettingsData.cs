/*
 * Process-wide static settings backed by PlayerPrefs. LoadSettingsData must run before other code
 * reads them; SaveController calls it on Start. Loading also applies graphics quality, resolution
 * and frame rate, and counts launches toward a rating prompt. The power-badge and PlayPlus setters
 * persist their flags immediately, while the other values are written only by SaveSettingsData.
 */
using UnityEngine;

public class SettingsData : MonoBehaviour
{
    public static int sensitivity = 3;
    public static int control = 4;
    public static int music = 0;
    public static int sound = 0;

    public static string languageName = "English";

    public static int graphicsLevel = QualitySettings.GetQualityLevel();
    public static int initialScreenWidth = 1280;
    public static int initialScreenHeight = 720;
    
    public static int levelID = -1;
    public static int worldID = -1;

    public static bool cutScene = false;

    public static bool showRateDialog = false;

    // Test variables
    public static bool unlockAllLevels = false;
    public static bool unlockAllBalls = false;
    public static bool showTestControls = false;
    public static bool skipSequence = false;

    // Balls
    public static bool showPowersBadge = true;
    public static bool showPowersDialog = false;
    public static bool showPlayPlus = false;

    // Unity IAP
    public static int IAPCounter = 0;

    public static BallController.BallType ballType = BallController.BallType.Normal;

    public static void LoadSettingsData()
    {
        sensitivity = PlayerPrefs.GetInt("TiltSensitivity", 3);
        control = PlayerPrefs.GetInt("ControlScheme", 4);
        // Without an accelerometer, the stored control scheme is replaced with 2.
        if(!SystemInfo.supportsAccelerometer)
        {
            control = 2;
        }
        music = PlayerPrefs.GetInt("Music", 0);
        sound = PlayerPrefs.GetInt("Sound", 0);

        languageName = PlayerPrefs.GetString("Language", "English");
        
        graphicsLevel = PlayerPrefs.GetInt("GraphicsLevel", GetDeviceQuality());
        // -1 is Unity's default target frame rate, used when no battery-saver value has been
        // stored.
        Application.targetFrameRate = PlayerPrefs.GetInt("BatterySaver", -1);

        QualitySettings.SetQualityLevel(graphicsLevel);
        initialScreenWidth = Screen.width;
        initialScreenHeight = Screen.height;
        // Below level 3 the resolution is halved in full screen; for example, 1920x1080 becomes
        // 960x540.
        if(graphicsLevel < 3)
        {
            Screen.SetResolution(initialScreenWidth / 2, initialScreenHeight / 2, true);
        }

        unlockAllLevels = PlayerPrefs.GetInt("UnlockAllLevels", 0) == 1;
        unlockAllBalls = PlayerPrefs.GetInt("UnlockAllBalls", 0) == 1;
        showTestControls = PlayerPrefs.GetInt("ShowTestControls", 0) == 1;

        IAPCounter = 0;

        showPowersBadge = PlayerPrefs.GetInt("ShowPowersBadge", 1) == 1;
        showPowersDialog = PlayerPrefs.GetInt("ShowPowersDialog", 0) == 1;
        showPlayPlus = PlayerPrefs.GetInt("ShowPlayPlus", 0) == 1;

        // -1 means the prompt was switched off for good. Otherwise the counter rises by one per
        // load until it reaches 15. The next load, the 16th on a fresh install, raises
        // showRateDialog, and the counter stops rising.
        int rateCounter = PlayerPrefs.GetInt("RateCounter", 0);
        if(rateCounter == -1)
            return;

        if(rateCounter >= 15)
        {
            showRateDialog = true;
        }
        else
            PlayerPrefs.SetInt("RateCounter", rateCounter + 1);
    }

    private static int GetDeviceQuality()
    {
        // systemMemorySize is in megabytes: 2048 or less maps to level 1, anything larger to level
        // 3.
        int totalRam = SystemInfo.systemMemorySize;

        if(totalRam <= 2048)
            return 1;

        return 3;
    }

    public static void SaveSettingsData()
    {
        PlayerPrefs.SetInt("ControlScheme", control);
        PlayerPrefs.SetInt("TiltSensitivity", sensitivity);
        PlayerPrefs.SetInt("Music", music);
        PlayerPrefs.SetInt("Sound", sound);
        PlayerPrefs.SetString("Language", languageName);
        PlayerPrefs.SetInt("GraphicsLevel", graphicsLevel);
        // Stores the current target frame rate, so a value set elsewhere survives restarts.
        PlayerPrefs.SetInt("BatterySaver", Application.targetFrameRate);

        PlayerPrefs.SetInt("UnlockAllLevels", unlockAllLevels ? 1 : 0);
        PlayerPrefs.SetInt("UnlockAllBalls", unlockAllBalls ? 1 : 0);
        PlayerPrefs.SetInt("ShowTestControls", showTestControls ? 1 : 0);
    }

    public static void DisableRateDialog()
    {
        showRateDialog = false;
        PlayerPrefs.SetInt("RateCounter", -1);
    }

    public static void ResetSettings()
    {
        // Deletes every key, including the rate counter and badge flags. The static values keep
        // their current state until the next LoadSettingsData.
        PlayerPrefs.DeleteAll();
    }

    public static void EnablePowersBadge(bool showDialogToo)
    {
        showPowersBadge = true;
        PlayerPrefs.SetInt("ShowPowersBadge", 1);

        if(showDialogToo)
        {
            showPowersDialog = true;
            PlayerPrefs.SetInt("ShowPowersDialog", 1);
        }
    }

    public static void DisablePowersBadge()
    {
        showPowersBadge = false;
        PlayerPrefs.SetInt("ShowPowersBadge", 0);
    }

    public static void DisablePowersDialog()
    {
        showPowersDialog = false;
        PlayerPrefs.SetInt("ShowPowersDialog", 0);
    }

    public static void EnablePlayPlus()
    {
        showPlayPlus = true;
        PlayerPrefs.SetInt("ShowPlayPlus", 1);
    }

    public static void DisablePlayPlus()
    {
        showPlayPlus = false;
        PlayerPrefs.SetInt("ShowPlayPlus", 0);
    }
}
