// Stands in for the Mapbox Android SDK's style sources (Com.Mapbox.Mapboxsdk.Style.Sources): a
// GeoJSON source keeps its data as GeoJSON text.
using System;
using System.Collections.Generic;
using System.Linq;
using Com.Mapbox.Geojson;
using Com.Mapbox.Mapboxsdk.Style.Expressions;

namespace Com.Mapbox.Mapboxsdk.Style.Sources
{
    public abstract class Source
    {
        protected Source(string id)
        {
            Id = id;
        }

        public string Id { get; }
    }

    public class GeoJsonSource : Source
    {
        readonly GeoJsonOptions options;
        string json;

        public GeoJsonSource(string id, FeatureCollection features) : this(id, features, null)
        {
        }

        public GeoJsonSource(string id, FeatureCollection features, GeoJsonOptions options) : base(id)
        {
            json = features.ToJson();
            this.options = options;
        }

        public void SetGeoJson(FeatureCollection features)
        {
            json = features.ToJson();
        }

        /// <summary>
        /// Features are read back by parsing the stored GeoJSON text; the SDK's GeoJsonSource has
        /// no such call and gives features through querySourceFeatures, which reads what the map
        /// has loaded.
        /// </summary>
        internal IList<Feature> Features() => FeatureCollection.FromJson(json).Features();

        public override string ToString() => $"{Id}: {Features().Count} features"
            + (options == null ? "" : " " + string.Join(" ", options.Select(o => o.Key + "=" + Expression.Format(o.Value))));
    }

    public class GeoJsonOptions : Dictionary<string, object>
    {
        public GeoJsonOptions WithCluster(bool cluster)
        {
            this["cluster"] = cluster;
            return this;
        }

        public GeoJsonOptions WithClusterMaxZoom(int clusterMaxZoom)
        {
            this["clusterMaxZoom"] = clusterMaxZoom;
            return this;
        }

        public GeoJsonOptions WithClusterRadius(int clusterRadius)
        {
            this["clusterRadius"] = clusterRadius;
            return this;
        }
    }

    public class CannotAddSourceException : Exception
    {
        public CannotAddSourceException(string message) : base(message)
        {
        }
    }
}
