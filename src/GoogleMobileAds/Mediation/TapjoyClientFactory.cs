/*
 * Returns the Android Tapjoy mediation client singleton through the common ITapjoyClient
 * interface.
 */
using GoogleMobileAds.Android.Mediation.Tapjoy;
using GoogleMobileAds.Common.Mediation.Tapjoy;

namespace GoogleMobileAds.Mediation
{
    public class TapjoyClientFactory
    {
        public TapjoyClientFactory()
        {
        }

        public static ITapjoyClient TapjoyInstance()
        {
            return TapjoyClient.Instance;
        }
    }
}
