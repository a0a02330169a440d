/*
 * Platform hook that shows an interstitial advertisement on request.
 */
namespace TransportMap
{
    public interface IAdInterstitial
    {
        void ShowAd();
    }
}
