// Stand-in for the ad service's UnityAds mediation client (plain: one instance, no members)
namespace GoogleMobileAds.Common.Mediation.UnityAds
{
    public interface IUnityAdsClient
    {
    }
}

namespace GoogleMobileAds.Android.Mediation.UnityAds
{
    public class UnityAdsClient : GoogleMobileAds.Common.Mediation.UnityAds.IUnityAdsClient
    {
        public static readonly UnityAdsClient Instance = new UnityAdsClient();
    }
}
