// Stands in for the Mapbox Android SDK's offline regions (Com.Mapbox.Mapboxsdk.Offline): a region
// counts the tiles of its bounds and zoom range and reports its download to its observer on the
// main thread, one zoom level a step. No tile is fetched.
using System;
using Android.Content;
using Android.OS;
using Com.Mapbox.Mapboxsdk.Geometry;

namespace Com.Mapbox.Mapboxsdk.Offline
{
    public class OfflineManager
    {
        static OfflineManager instance;

        public interface ICreateOfflineRegionCallback
        {
            void OnCreate(OfflineRegion offlineRegion);

            void OnError(string error);
        }

        public static OfflineManager GetInstance(Context context)
        {
            return instance ?? (instance = new OfflineManager());
        }

        public void CreateOfflineRegion(OfflineTilePyramidRegionDefinition definition, byte[] metadata, ICreateOfflineRegionCallback callback)
        {
            var region = new OfflineRegion(definition);
            Looper.MainLooper.Post(() => callback.OnCreate(region));
        }
    }

    public class OfflineTilePyramidRegionDefinition
    {
        public OfflineTilePyramidRegionDefinition(string styleURL, LatLngBounds bounds, double minZoom, double maxZoom, float pixelRatio)
        {
            Bounds = bounds;
            MinZoom = minZoom;
            MaxZoom = maxZoom;
        }

        internal LatLngBounds Bounds { get; }
        internal double MinZoom { get; }
        internal double MaxZoom { get; }

        /// <summary>The tiles of each whole zoom level from the floor of MinZoom to the ceiling of MaxZoom.</summary>
        internal long TileCount(int zoom) => WebMercator.TileCount(Bounds, zoom);
    }

    public class OfflineRegion
    {
        public const int StateInactive = 0;
        public const int StateActive = 1;

        readonly OfflineTilePyramidRegionDefinition definition;
        readonly long required;
        IOfflineRegionObserver observer;
        int state = StateInactive;
        int nextZoom;
        long completed;

        internal OfflineRegion(OfflineTilePyramidRegionDefinition definition)
        {
            this.definition = definition;
            nextZoom = (int)Math.Floor(definition.MinZoom);
            for (int zoom = nextZoom; zoom <= (int)Math.Ceiling(definition.MaxZoom); zoom++)
            {
                required += definition.TileCount(zoom);
            }
        }

        public interface IOfflineRegionObserver
        {
            void OnStatusChanged(OfflineRegionStatus status);

            void OnError(OfflineRegionError error);

            void MapboxTileCountLimitExceeded(long count);
        }

        public void SetObserver(IOfflineRegionObserver observer)
        {
            this.observer = observer;
        }

        /// <summary>Active downloads the next zoom level on each main-thread step; inactive pauses.</summary>
        public void SetDownloadState(int state)
        {
            bool started = state == StateActive && this.state != StateActive;
            this.state = state;
            if (started)
            {
                Looper.MainLooper.Post(Step);
            }
        }

        void Step()
        {
            int maxZoom = (int)Math.Ceiling(definition.MaxZoom);
            if (state != StateActive || nextZoom > maxZoom)
            {
                return;
            }
            completed += definition.TileCount(nextZoom++);
            observer?.OnStatusChanged(new OfflineRegionStatus(state, completed, required));
            Looper.MainLooper.Post(Step);
        }
    }

    public class OfflineRegionStatus
    {
        internal OfflineRegionStatus(int downloadState, long completedResourceCount, long requiredResourceCount)
        {
            DownloadState = downloadState;
            CompletedResourceCount = completedResourceCount;
            RequiredResourceCount = requiredResourceCount;
        }

        public int DownloadState { get; }

        public long CompletedResourceCount { get; }

        public long RequiredResourceCount { get; }

        public bool IsComplete => CompletedResourceCount >= RequiredResourceCount;

        public bool IsRequiredResourceCountPrecise => true;

        public override string ToString() => $"{CompletedResourceCount} of {RequiredResourceCount} tiles";
    }

    /// <summary>Nothing is fetched, so no download fails; the observer's type names it.</summary>
    public class OfflineRegionError
    {
    }
}
