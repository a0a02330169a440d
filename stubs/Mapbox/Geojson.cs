// Stands in for the Mapbox Android SDK's GeoJSON types (Com.Mapbox.Geojson): a feature is kept as
// its GeoJSON object.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Com.Mapbox.Geojson
{
    /// <summary>
    /// A feature here is only its parsed JSON, with accessors for its properties. The SDK's Feature
    /// also exposes its geometry, id and bounding box as typed values, which this class does not.
    /// </summary>
    public class Feature
    {
        internal readonly JObject Json;

        internal Feature(JObject json)
        {
            Json = json;
        }

        public static Feature FromJson(string json)
        {
            return new Feature(JObject.Parse(json));
        }

        public string ToJson()
        {
            return Json.ToString(Formatting.None);
        }

        JObject Properties => Json["properties"] as JObject ?? (JObject)(Json["properties"] = new JObject());

        public void AddStringProperty(string key, string value)
        {
            Properties[key] = value;
        }

        public bool HasProperty(string key)
        {
            return Properties.ContainsKey(key);
        }

        public string GetStringProperty(string key)
        {
            return (string)Properties[key];
        }

        internal object GetProperty(string key)
        {
            return (Properties[key] as JValue)?.Value;
        }

        public override string ToString()
        {
            return ToJson();
        }
    }

    public class FeatureCollection
    {
        readonly List<Feature> features;

        FeatureCollection(List<Feature> features)
        {
            this.features = features;
        }

        public static FeatureCollection FromFeatures(IList<Feature> features)
        {
            return new FeatureCollection(features.ToList());
        }

        public static FeatureCollection FromJson(string json)
        {
            return new FeatureCollection(((JArray)JObject.Parse(json)["features"]).Select(f => new Feature((JObject)f)).ToList());
        }

        public IList<Feature> Features()
        {
            return features;
        }

        public string ToJson()
        {
            return new JObject(new JProperty("type", "FeatureCollection"),
                new JProperty("features", new JArray(features.Select(f => f.Json)))).ToString(Formatting.None);
        }

        public override string ToString()
        {
            return ToJson();
        }
    }
}
