// Stands in for the Mapbox Android SDK's style layers (Com.Mapbox.Mapboxsdk.Style.Layers): a layer
// keeps its source, filter and properties with their arguments.
using System;
using System.Collections.Generic;
using Com.Mapbox.Geojson;
using Com.Mapbox.Mapboxsdk.Style.Expressions;

namespace Com.Mapbox.Mapboxsdk.Style.Layers
{
    public abstract class Layer
    {
        readonly string type;
        readonly Dictionary<string, PropertyValue> properties = new Dictionary<string, PropertyValue>();

        protected Layer(string type, string id, string sourceId)
        {
            this.type = type;
            Id = id;
            SourceId = sourceId;
        }

        public string Id { get; }

        internal string SourceId { get; }

        internal Expression Filter { get; set; }

        public float MinZoom { get; set; }

        public void SetProperties(params PropertyValue[] properties)
        {
            foreach (var property in properties)
            {
                this.properties[property.Name] = property;
            }
        }

        /// <summary>Drawn at this zoom: not below its minimum zoom and not made invisible.</summary>
        internal bool IsRendered(double zoom) => zoom >= MinZoom && !(properties.TryGetValue("visibility", out var v) && Equals(v.Value, "none"));

        internal bool Draws(Feature feature) => Filter == null || Equals(Filter.Evaluate(feature), true);

        internal string Summary => $"{Id} ({type}) source {SourceId}" + (Filter == null ? "" : " filter " + Filter)
            + (MinZoom > 0 ? " minzoom " + Expression.Format(MinZoom) : "")
            + (properties.TryGetValue("visibility", out var v) ? " " + v.Value : "");

        public override string ToString() => Summary + ": " + string.Join(", ", properties.Values);
    }

    public class CircleLayer : Layer
    {
        public CircleLayer(string layerId, string sourceId) : base("circle", layerId, sourceId)
        {
        }

        public CircleLayer WithFilter(Expression filter)
        {
            Filter = filter;
            return this;
        }

        public CircleLayer WithProperties(params PropertyValue[] properties)
        {
            SetProperties(properties);
            return this;
        }
    }

    public class LineLayer : Layer
    {
        public LineLayer(string layerId, string sourceId) : base("line", layerId, sourceId)
        {
        }

        public LineLayer WithFilter(Expression filter)
        {
            Filter = filter;
            return this;
        }

        public LineLayer WithProperties(params PropertyValue[] properties)
        {
            SetProperties(properties);
            return this;
        }
    }

    public class SymbolLayer : Layer
    {
        public SymbolLayer(string layerId, string sourceId) : base("symbol", layerId, sourceId)
        {
        }

        public SymbolLayer WithFilter(Expression filter)
        {
            Filter = filter;
            return this;
        }

        public SymbolLayer WithProperties(params PropertyValue[] properties)
        {
            SetProperties(properties);
            return this;
        }
    }

    public class CannotAddLayerException : Exception
    {
        public CannotAddLayerException(string message) : base(message)
        {
        }
    }

    public class PropertyValue
    {
        public PropertyValue(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }

        public object Value { get; }

        public override string ToString() => Name + "=" + Expression.Format(Value);
    }

    /// <summary>
    /// Each property by its style name. A colour given as an int is kept as Mapbox writes it,
    /// "rgba(r, g, b, a)"; strings, numbers, arrays and expressions are kept as given.
    /// </summary>
    public static class PropertyFactory
    {
        static string Rgba(int color) => $"rgba({(color >> 16) & 0xFF}, {(color >> 8) & 0xFF}, {color & 0xFF}, {Expression.Format(((color >> 24) & 0xFF) / 255f)})";

        public static PropertyValue Visibility(string value) => new PropertyValue("visibility", value);
        public static PropertyValue RasterOpacity(float value) => new PropertyValue("raster-opacity", value);

        public static PropertyValue CircleBlur(float value) => new PropertyValue("circle-blur", value);
        public static PropertyValue CircleColor(int value) => new PropertyValue("circle-color", Rgba(value));
        public static PropertyValue CircleColor(object value) => new PropertyValue("circle-color", value);
        public static PropertyValue CircleOpacity(float value) => new PropertyValue("circle-opacity", value);
        /// <summary>
        /// Like several factories here, this one has a single overload. The SDK also offers typed
        /// overloads, such as a Float radius, that this class cannot take.
        /// </summary>
        public static PropertyValue CircleRadius(Expression value) => new PropertyValue("circle-radius", value);
        public static PropertyValue CircleStrokeColor(int value) => new PropertyValue("circle-stroke-color", Rgba(value));
        public static PropertyValue CircleStrokeColor(object value) => new PropertyValue("circle-stroke-color", value);
        public static PropertyValue CircleStrokeOpacity(float value) => new PropertyValue("circle-stroke-opacity", value);
        public static PropertyValue CircleStrokeWidth(object value) => new PropertyValue("circle-stroke-width", value);

        public static PropertyValue LineCap(string value) => new PropertyValue("line-cap", value);
        public static PropertyValue LineColor(int value) => new PropertyValue("line-color", Rgba(value));
        public static PropertyValue LineColor(object value) => new PropertyValue("line-color", value);
        public static PropertyValue LineDasharray(Java.Lang.Float[] value) => new PropertyValue("line-dasharray", value);
        public static PropertyValue LineJoin(string value) => new PropertyValue("line-join", value);
        public static PropertyValue LineOpacity(float value) => new PropertyValue("line-opacity", value);
        public static PropertyValue LineWidth(object value) => new PropertyValue("line-width", value);

        public static PropertyValue SymbolPlacement(string value) => new PropertyValue("symbol-placement", value);
        public static PropertyValue IconAllowOverlap(bool value) => new PropertyValue("icon-allow-overlap", value);
        public static PropertyValue IconAnchor(Expression value) => new PropertyValue("icon-anchor", value);
        public static PropertyValue IconImage(string value) => new PropertyValue("icon-image", value);
        public static PropertyValue IconKeepUpright(bool value) => new PropertyValue("icon-keep-upright", value);
        public static PropertyValue IconOffset(Expression value) => new PropertyValue("icon-offset", value);
        public static PropertyValue IconOpacity(float value) => new PropertyValue("icon-opacity", value);
        public static PropertyValue IconSize(Expression value) => new PropertyValue("icon-size", value);

        public static PropertyValue TextAllowOverlap(bool value) => new PropertyValue("text-allow-overlap", value);
        public static PropertyValue TextAnchor(Expression value) => new PropertyValue("text-anchor", value);
        public static PropertyValue TextColor(int value) => new PropertyValue("text-color", Rgba(value));
        public static PropertyValue TextColor(object value) => new PropertyValue("text-color", value);
        public static PropertyValue TextField(string value) => new PropertyValue("text-field", value);
        public static PropertyValue TextFont(string[] value) => new PropertyValue("text-font", value);
        /// <summary>
        /// The halo colour takes only a string here. The SDK also accepts an int colour and an
        /// expression.
        /// </summary>
        public static PropertyValue TextHaloColor(string value) => new PropertyValue("text-halo-color", value);
        public static PropertyValue TextHaloWidth(float value) => new PropertyValue("text-halo-width", value);
        public static PropertyValue TextIgnorePlacement(bool value) => new PropertyValue("text-ignore-placement", value);
        public static PropertyValue TextJustify(string value) => new PropertyValue("text-justify", value);
        public static PropertyValue TextOffset(Expression value) => new PropertyValue("text-offset", value);
        public static PropertyValue TextOpacity(float value) => new PropertyValue("text-opacity", value);
        public static PropertyValue TextOptional(bool value) => new PropertyValue("text-optional", value);
        public static PropertyValue TextSize(Expression value) => new PropertyValue("text-size", value);
        public static PropertyValue TextTransform(string value) => new PropertyValue("text-transform", value);
    }
}
