/*
 * Returns the Android Unity Ads mediation client singleton through the common IUnityAdsClient
 * interface.
 */
using GoogleMobileAds.Android.Mediation.UnityAds;
using GoogleMobileAds.Common.Mediation.UnityAds;

namespace GoogleMobileAds.Mediation
{
    public class UnityAdsClientFactory
    {
        public UnityAdsClientFactory()
        {
        }

        public static IUnityAdsClient UnityAdsInstance()
        {
            return UnityAdsClient.Instance;
        }
    }
}
