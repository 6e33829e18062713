// Stand-in for the ad service's Tapjoy mediation client (plain: one instance, no members)
namespace GoogleMobileAds.Common.Mediation.Tapjoy
{
    public interface ITapjoyClient
    {
    }
}

namespace GoogleMobileAds.Android.Mediation.Tapjoy
{
    public class TapjoyClient : GoogleMobileAds.Common.Mediation.Tapjoy.ITapjoyClient
    {
        public static readonly TapjoyClient Instance = new TapjoyClient();
    }
}
