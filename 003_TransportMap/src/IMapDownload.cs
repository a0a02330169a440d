/*
 * Platform hook that starts downloading the offline map.
 */
namespace TransportMap
{
    public interface IMapDownload
    {
        void StartDownloadOfflineMap();
    }
}
