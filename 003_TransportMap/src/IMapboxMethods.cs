/*
 * Map operations that shared code calls on a platform map. These cover installing point and line
 * feature sources by id, with optional point clustering, and setting colours by line id. They also
 * cover adding, removing, hiding and showing layers, and setting opacity from one value or an
 * array. Finally there is moving, bounding, zooming and centring the view, and a check whether a
 * coordinate is visible.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TransportMap.Map;
using TransportMap.Model;

namespace TransportMap
{
    public interface IMapboxMethods
    {
        Task SetPointFeatureSource(List<TPointFeature> customPointFeatures, string pointSourceId, bool cluster = false);
        Task SetLineFeatureSource(List<TLineFeature> customLineFeatures, string lineSourceId);
        void SetColors(Dictionary<int, string> colorList);
        void AddLayers(List<LayerParameters> layers);
        void RemoveLayers(List<LayerParameters> layers);
        void HideLayers(string[] layers);
        void ShowLayers(string[] layers);
        void SetOpacity(string[] layerToSet, float opacityVal);
        void SetOpacity(string[] layerToSet, float[] opacityVal);
        void MoveTo(double lat, double lon, double zoom, double durationInSec);
        void SetMapViewBounds(double northLatitude, double eastLongitude, double southLatitude, double westLongitude);
        void SetMapViewZoom(double newZoom);
        void SetCenter(double lat, double lon, double newZoom);

        bool IsLocationVisible(double latitude, double longitude);
    }
}
