/*
 * Platform hook to show, start and stop device location.
 */
namespace TransportMap
{
    public interface ILocation
    {
        void ShowLocation();
        void StartLocation();
        void StopLocation();
    }
}
