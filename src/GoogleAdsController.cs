using UnityEngine;
using UnityEngine.SceneManagement;
using GoogleMobileAds.Api;

/// <summary>
/// Persistent singleton that loads one interstitial and shows it on request; the first instance
/// survives scene loads and later copies destroy themselves.
/// </summary>
public class GoogleAdsController : MonoBehaviour 
{
	[HideInInspector]
	public InterstitialAd rewardBasedInterstitial;
	[HideInInspector]
	public bool googleRewardedInterstitialReady;
	private InterstitialAd interstitial;
	public static GoogleAdsController googleAdsController;
	[HideInInspector]
	public bool adLoaded;
	[HideInInspector]
	public int counter;
	private bool cancelNextInterstitial = false;
	/// <summary>
	/// Not read by anything in this class, so the restart count is left to callers.
	/// </summary>
	public int showForcedAdAfterRestarts = 3; // Placed 'forced' interstitials show after the amount of chosen restarts

	private string adUnitId = "YOUR_ADMOB_AD_UNIT_ID"; // Ad unit id from AdMob

	private void Awake() 
	{
		// Makes this an unique instance and prevents multiple instances
		if (googleAdsController == null) 
		{
			googleAdsController = this;
			DontDestroyOnLoad (gameObject);
			// Initializes the interstitial slightly later to prevent possible bugs
			Invoke ("RequestInterstitial", 1);
		} 
		else 
		{
			// Destroys the additional copies
			Destroy (gameObject);
		}
	}

	// Simplified Google admob script
	public void RequestInterstitial() 
	{
		// Reset on every new request, so whatever counting uses it starts again from zero for each
		// loaded ad.
		counter = 0;
		interstitial = new InterstitialAd(adUnitId);
		interstitial.OnAdFailedToLoad += HandleAdFailedToLoad;
		interstitial.OnAdLoaded += HandleAdLoaded;
		// The closed handler destroys the ad and requests the next one.
		interstitial.OnAdClosed += HandleInterstitialClosed;
		AdRequest request = new AdRequest.Builder ().AddTestDevice ("YOUR_TEST_DEVICE_ID").Build();
		interstitial.LoadAd(request);
	}

	public void HandleAdFailedToLoad(object sender, AdFailedToLoadEventArgs args) 
	{
		adLoaded = false;
	}

	public void HandleInterstitialClosed(object sender, System.EventArgs args) 
	{
		if(interstitial != null) 
		{
			interstitial.Destroy ();
		}
		adLoaded = false;
		RequestInterstitial ();
	}

	public void HandleAdLoaded(object sender, System.EventArgs args) 
	{
		adLoaded = true;
	}

	public void ShowInterstitial() 
	{
		// A pending cancel swallows exactly one ShowInterstitial call and is cleared, so the call
		// after it shows normally.
		if (cancelNextInterstitial) 
		{
			cancelNextInterstitial = false;
			return;
		}
		// Showing only when IsLoaded is true makes an early call or a failed load a silent no-op.
		if (interstitial != null && interstitial.IsLoaded()) 
		{
			interstitial.Show();
		}
	}

	public void CancelInterstitial() 
	{
		cancelNextInterstitial = true;
	}

	private void OnApplicationQuit() 
	{
		if(interstitial != null) 
		{
			interstitial.Destroy ();
		}
	}
}
