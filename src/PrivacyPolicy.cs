using UnityEngine;

/// <summary>
/// Handles the external url for the privacy policy button.
/// </summary>
public class PrivacyPolicy : MonoBehaviour
{
    /// <summary>
    /// Global var with url value.
    /// </summary>
    private static string privacy_policy_url = "https://www.studio.example/privacy-policy/";

    /// <summary>
    /// Open the privacy policy url.
    /// </summary>
    public void OpenPrivacyPolicy()
    {
        // The link opens in the platform's external browser or handler.
        Application.OpenURL(privacy_policy_url);
    }
}
