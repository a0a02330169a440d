/*
 * Receives the result of creating a Mapbox offline region. On success it starts the download and
 * attaches an observer that reports progress to MapVM; errors are ignored.
 */
using System;
using Com.Mapbox.Mapboxsdk.Offline;
namespace TransportMap.Droid
{
    class OfflineRegionCallback : Java.Lang.Object, OfflineManager.ICreateOfflineRegionCallback
    {
        public OfflineRegionCallback(){}

        public void OnCreate(OfflineRegion offlineRegion)
        {
            offlineRegion.SetDownloadState(
                OfflineRegion.StateActive);
            // Each region gets a new observer, and that observer's constructor immediately marks
            // MapVM as busy and downloading.
            offlineRegion.SetObserver(
                new OfflineRegionObserver());
        }
        public void OnError(String error) { }
    }
}
