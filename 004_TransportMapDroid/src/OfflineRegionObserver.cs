/*
 * Reports one offline region's download progress into the MapVM singleton. Construction sets the
 * busy and downloading flags. Status updates turn completed and required resource counts into a
 * percentage. Completion or an error clears those flags again; tile-limit events are ignored.
 */
using System;
using Com.Mapbox.Mapboxsdk.Offline;
using TransportMap.Data;
using TransportMap.Logger;
using TransportMap.Utils;
namespace TransportMap.Droid
{
    class OfflineRegionObserver : Java.Lang.Object, OfflineRegion.IOfflineRegionObserver
    {
        public OfflineRegionObserver()
        {
            StartProgress();
        }
        private void StartProgress()
        {
            MapVM.Instance.IsBusy = true;
            MapVM.Instance.IsMapDownloading = true;
        }

        public void MapboxTileCountLimitExceeded(long count)
        {
        }

        public void OnError(OfflineRegionError error)
        {
            MapVM.Instance.IsBusy = false;
            MapVM.Instance.IsMapDownloaded = false;
            MapVM.Instance.IsMapDownloading = false;
        }
        public void OnStatusChanged(OfflineRegionStatus status)
        {
            // For example, 250 of 1000 resources gives 25.0, and the later int cast truncates it.
            // A negative required count gives 0.
            var progress = status.RequiredResourceCount >= 0
                ? 100.0 * status.CompletedResourceCount / status.RequiredResourceCount
                : 0.0;

            if (status.IsComplete)
            {
                // Completion is handled only while IsMapDownloading is true, and that flag is
                // cleared here. Repeated complete statuses therefore show the finished notice only
                // once.
                if (MapVM.Instance.IsMapDownloading)
                {
                    MapVM.Instance.SetProgress(100, string.Format(VResources.Get("map_downloading"), 100));
                    MapVM.Instance.IsBusy = false;
                    MapVM.Instance.IsMapDownloaded = true;
                    MapVM.Instance.IsMapDownloading = false;
                    MapVM.Instance.NotificationManager?.Notify(VResources.Get("dialog_map_download_finished_title"), null, 4000, "OK");
                }
            }
            else if (status.IsRequiredResourceCountPrecise)
            {
                MapVM.Instance.IsMapDownloading = true;
                MapVM.Instance.SetProgress((int)progress, string.Format(VResources.Get("map_downloading"), (int) progress));
            }
        } 
    }
}
