/*
 * Implements IMapboxMethods for Android, and the assembly attribute registers it with the
 * Xamarin.Forms DependencyService so shared code can drive a Mapbox map through it. Point and line
 * models are converted to GeoJSON features on a worker task and stored in named GeoJsonSources.
 * AddLayers then builds one style layer per LayerParameters through GetLayer. GetLayer's
 * expressions read feature properties such as LINEID, STYLE and ICONANCH, and look values up in
 * the colour and anchor tables held in fields. Because layers copy those tables when built,
 * offsets are prepared in the constructor and SetColors must run before AddLayers; the remaining
 * methods toggle visibility or opacity and move the camera.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using Android.Graphics;
using Com.Mapbox.Geojson;
using Com.Mapbox.Mapboxsdk.Geometry;
using TransportMap.Map;
using TransportMap.Model;
using Com.Mapbox.Mapboxsdk.Maps;
using Com.Mapbox.Mapboxsdk.Style.Layers;
using Com.Mapbox.Mapboxsdk.Style.Sources;
using static Com.Mapbox.Mapboxsdk.Style.Expressions.Expression;
using static Com.Mapbox.Mapboxsdk.Style.Layers.PropertyFactory;
using Color = Android.Graphics.Color;
using Plugin.CurrentActivity;
using Com.Mapbox.Mapboxsdk.Camera;
using Com.Mapbox.Mapboxsdk.Style.Expressions;
using static Com.Mapbox.Mapboxsdk.Style.Layers.Layer;

[assembly: Xamarin.Forms.Dependency(typeof(TransportMap.Droid.MapBoxMapCustom))]
namespace TransportMap.Droid
{
    // override all required methods for MapBox
    public class MapBoxMapCustom : IMapboxMethods
    {
        /// <summary>
        /// Resolved on every access from the current activity, so it follows activity recreation.
        /// If that activity is not a MainActivity, the `as` cast yields null and reading `.map`
        /// throws NullReferenceException. If the activity exists but its map is not ready, the
        /// result is null, which AddLayers and RemoveLayers check for.
        /// </summary>
        private MapboxMap Map { get => (CrossCurrentActivity.Current.Activity as MainActivity).map; }

        /// <summary>
        /// Parallel match tables keyed by the line identifier as a string, filled by SetColors. The
        /// darkened table is used for strokes, rail lines and label text.
        /// </summary>
        private Expression.Stop[] colors, darkenColors; // colors of all lines by identifier
        /// <summary>
        /// Keyed by the ICONANCH feature property. They are consumed by Match expressions in
        /// GetLayer, which fall back to "EE" or a fixed offset when a key is absent.
        /// </summary>
        private Expression.Stop[] iconAnchors, iconOffsets, iconOffsetsAcross, textOffsets; // symbol parameters by anchor direction (north, south, etc.)

        /// <summary>
        /// The offset tables are filled at construction, so every label layer built later can
        /// reference them without a separate setup call.
        /// </summary>
        public MapBoxMapCustom()
        {
            SetUpOffsets();
        }

        /// <summary>
        /// Each table is built only while its field is null, so repeated calls keep the existing
        /// arrays instead of rebuilding them.
        /// </summary>
        public void SetUpOffsets()
        {
            if (iconAnchors == null)
            {
                // The anchor is the side of the label that touches the point, so the label sits on
                // the opposite side. For example, "NNE" uses bottom-left and places the text above
                // and to the right of the station.
                iconAnchors = new Stop[]
                {
                    CreateStop("NNW","bottom-right"),
                    CreateStop("NNE","bottom-left"),
                    CreateStop("NE","bottom-left"),
                    CreateStop("EE","left"),
                    CreateStop("SE","top-left"),
                    CreateStop("SSE","top-left"),
                    CreateStop("SSW","top-right"),
                    CreateStop("SW","top-right"),
                    CreateStop("WW","right"),
                    CreateStop("NW","bottom-right"),
                };
            }
            // Icon offsets are in pixels. North keys shift the icon 10 up, south keys 10 down, and
            // EE/WW shift it 14 sideways, which opens a gap in the direction the anchor already
            // points.
            if (iconOffsets == null)
            {
                iconOffsets = new Stop[]
                {
                    CreateStop("NNW", new Java.Lang.Float[] { 0.0f, -10.0f }),
                    CreateStop("NNE", new Java.Lang.Float[] { 0.0f, -10.0f }),
                    CreateStop("NE", new Java.Lang.Float[] { 0.0f, -10.0f }),
                    CreateStop("EE", new Java.Lang.Float[] { 14.0f, 0.0f }),
                    CreateStop("SE", new Java.Lang.Float[] { 0.0f, 10.0f }),
                    CreateStop("SSE", new Java.Lang.Float[] { 0.0f, 10.0f }),
                    CreateStop("SSW", new Java.Lang.Float[] { 0.0f, 10.0f }),
                    CreateStop("SW", new Java.Lang.Float[] { 0.0f, 10.0f }),
                    CreateStop("WW", new Java.Lang.Float[] { -14.0f, 0.0f }),
                    CreateStop("NW", new Java.Lang.Float[] { 0.0f, -10.0f }),
                };
            }
            // A wider variant (16 vertical, 20 horizontal) used only by the "-hl" terminus label
            // layers, so highlighted icons stand further from their station than the normal ones.
            if (iconOffsetsAcross == null)
            {
                iconOffsetsAcross = new Stop[]
                {
                    CreateStop("NNW", new Java.Lang.Float[] { 0.0f, -16.0f }),
                    CreateStop("NNE", new Java.Lang.Float[] { 0.0f, -16.0f }),
                    CreateStop("NE", new Java.Lang.Float[] { 0.0f, -16.0f }),
                    CreateStop("EE", new Java.Lang.Float[] { 20.0f, 0.0f }),
                    CreateStop("SE", new Java.Lang.Float[] { 0.0f, 16.0f }),
                    CreateStop("SSE", new Java.Lang.Float[] { 0.0f, 16.0f }),
                    CreateStop("SSW", new Java.Lang.Float[] { 0.0f, 16.0f }),
                    CreateStop("SW", new Java.Lang.Float[] { 0.0f, 16.0f }),
                    CreateStop("WW", new Java.Lang.Float[] { -20.0f, 0.0f }),
                    CreateStop("NW", new Java.Lang.Float[] { 0.0f, -16.0f }),
                };
            }
            // Text offsets are in ems. South keys use 0.7 rather than 1.0, so labels below a
            // station sit slightly closer than labels above it.
            if (textOffsets == null)
            {
                textOffsets = new Stop[]
                {
                    CreateStop("NNW", new Java.Lang.Float[] { 0.0f, -1.0f }),
                    CreateStop("NNE", new Java.Lang.Float[] { 0.0f, -1.0f }),
                    CreateStop("NE", new Java.Lang.Float[] { 0.0f, -1.0f }),
                    CreateStop("EE", new Java.Lang.Float[] { 1.0f, 0.0f }),
                    CreateStop("SE", new Java.Lang.Float[] { 0.0f, 0.7f }),
                    CreateStop("SSE", new Java.Lang.Float[] { 0.0f, 0.7f }),
                    CreateStop("SSW", new Java.Lang.Float[] { 0.0f, 0.7f }),
                    CreateStop("SW", new Java.Lang.Float[] { 0.0f, 0.7f }),
                    CreateStop("WW", new Java.Lang.Float[] { -1.0f, 0.0f }),
                    CreateStop("NW", new Java.Lang.Float[] { 0.0f, -1.0f }),
                };
            }
        }

        // list of building point features as Mapbox feature list (e.g. for clusters)
        private List<Feature> CastToPointFeatureList(List<TPointFeature> list)
        {
            // Runs inside a worker task started by SetPointFeatureSource. It only builds Feature
            // objects and never touches the map.
            List<Feature> featureList = new List<Feature>();
            // Forces "." as the decimal separator so that coordinates stay valid JSON numbers
            // under cultures that write decimals with a comma.
            NumberFormatInfo nfi = new NumberFormatInfo { NumberDecimalSeparator = "." };

            list.ForEach(x =>
            {
                // GeoJSON order is [longitude, latitude]. For example, Lon 14.42 and Lat 50.08
                // produce "coordinates: [14.42, 50.08]", with the name set to "point" followed by
                // the identifier.
                var feature = Feature.FromJson("{'type': 'Feature', 'properties': {'name': 'point" + x.Identifier.ToString() + "' }, 'geometry': { 'type': 'Point', 'coordinates': [" + x.Lon.ToString(nfi) + ", " + x.Lat.ToString(nfi) + "] } }");

                // Every model attribute is copied as a string property, which is how layer
                // expressions later read keys such as STYLE, LINEID, ICONANCH or AB.
                foreach (var atr in x.Attributes)
                {
                    feature.AddStringProperty(atr.Key, atr.Value);
                }
                // Added after the attributes, so the model's Identifier supplies STATIONID. The
                // "-last" label layers use this value as their icon image name.
                feature.AddStringProperty("STATIONID", x.Identifier.ToString());

                featureList.Add(feature);
            });

            return featureList;
        }

        // list of building line features as Mapbox feature list
        private List<Feature> CastToLineFeatureList(List<TLineFeature> list)
        {
            // Mirrors CastToPointFeatureList for polylines and likewise runs off the UI thread.
            List<Feature> featureList = new List<Feature>();
            NumberFormatInfo nfi = new NumberFormatInfo { NumberDecimalSeparator = "." };
            // Declared outside the lambda and reset for each feature, so text from the previous
            // line never leaks into the next one.
            string coordinates = "";
            list.ForEach(x =>
            {
                // building coordinates
                coordinates = "";
                // The loop runs over the length of Lat and indexes Lon in step with it, so the two
                // arrays are expected to have equal length.
                for (int i = 0; i < x.Lat.Length; i++)
                {
                    // Two points (Lon 14.42/14.43, Lat 50.08/50.09) build "[14.42, 50.08],[14.43,
                    // 50.09],", and the trailing comma is trimmed next.
                    coordinates += "[" + x.Lon[i].ToString(nfi) + ", " + x.Lat[i].ToString(nfi) + "],";
                }
                // A feature with no points leaves the string empty, and Remove(-1) then throws
                // ArgumentOutOfRangeException.
                coordinates = coordinates.Remove(coordinates.Length - 1);

                // The name is taken from the LINEID attribute, so a model without that key throws
                // KeyNotFoundException from the dictionary indexer.
                Feature feature = Feature.FromJson("{ 'type': 'Feature', 'properties': {'name': 'line" + x.Attributes["LINEID"] + "' }, 'geometry': { 'type': 'LineString', 'coordinates': [" + coordinates + "] } }");

                foreach (var atr in x.Attributes)
                {
                    feature.AddStringProperty(atr.Key, atr.Value);
                }

                // Added after the attribute copy, so the Identifier value is what the Match
                // expressions in GetLayer compare against the keys built by SetColors.
                feature.AddStringProperty("LINEID", x.Identifier.ToString());

                featureList.Add(feature);
            });

            return featureList;
        }

        // sets point features from TPointFeature list to GeoJsonSource based on SourceID, it check if that source already exists and only update the content for performance reasons
        // cluster is enabled only for bigger number of point
        public async Task SetPointFeatureSource(List<TPointFeature> customPointFeatures, String pointSourceId, bool cluster = false)
        {
            // Feature conversion is done on a worker task via Task.Factory.StartNew. The code
            // after the await then talks to the map style, which it does on the context that
            // called this method.
            List<Feature> pointFeatures = new List<Feature>();

            await Task.Factory.StartNew(() =>
            {
                pointFeatures = CastToPointFeatureList(customPointFeatures);
            });

            // The explicit cast assumes any source with this ID is a GeoJsonSource; a source of
            // another type makes it throw InvalidCastException.
            GeoJsonSource source = (GeoJsonSource)Map.Style.GetSource(pointSourceId);

            // Reusing an existing source only replaces its data, so layers bound to that ID keep
            // rendering without being re-added.
            if (source != null)
            {
                source.SetGeoJson(FeatureCollection.FromFeatures(pointFeatures));
            }
            else
            {
                // Clustering options apply only when the source is first created. Later calls with
                // a different cluster flag update the data but keep the original clustering.
                if (cluster)
                {
                    // Points within a 50 pixel radius merge into clusters until the zoom passes
                    // MapConst.MAX_CLUSTER_ZOOM, after which individual points are shown.
                    GeoJsonOptions geoJsonOptions = new GeoJsonOptions()
                        .WithCluster(true)
                        .WithClusterMaxZoom(MapConst.MAX_CLUSTER_ZOOM)
                        .WithClusterRadius(50);

                    Map.Style.AddSource(new GeoJsonSource(pointSourceId, FeatureCollection.FromFeatures(pointFeatures), geoJsonOptions));
                }
                else
                {
                    Map.Style.AddSource(new GeoJsonSource(pointSourceId, FeatureCollection.FromFeatures(pointFeatures)));
                }
            }
        }

        // sets line features from TLineFeature list to GeoJsonSource based on SourceID, it check if that source already exists and only update the content for performance reasons
        public async Task SetLineFeatureSource(List<TLineFeature> customLineFeatures, string lineSourceId)
        {
            // Same flow as SetPointFeatureSource, but without clustering options.
            List<Feature> lineFeatures = new List<Feature>();

            await Task.Factory.StartNew(() =>
            {
                lineFeatures = CastToLineFeatureList(customLineFeatures);
            });

            // The same GeoJsonSource cast applies, so an existing source of another type with this
            // ID throws InvalidCastException.
            GeoJsonSource source = (GeoJsonSource)Map.Style.GetSource(lineSourceId);

            if (source != null)
            {
                source.SetGeoJson(FeatureCollection.FromFeatures(lineFeatures));
            }
            else
            {
                Map.Style.AddSource(new GeoJsonSource(lineSourceId, FeatureCollection.FromFeatures(lineFeatures)));
            }
        }

        // styling colors - styling must know all colors before and re-SetColors and Add Layers if colors are changed
        public void SetColors(Dictionary<int, string> colorList)
        {
            // Both arrays are replaced whole, so colours from an earlier call disappear. Layers
            // that already exist keep the colours they were built with, because AddLayers only
            // re-creates missing layers.
            colors = new Stop[colorList.Count];
            darkenColors = new Stop[colorList.Count];
            int i = 0;

            // Each key is turned into a string so it can match the string LINEID property set on
            // features.
            foreach (var color in colorList)
            {
                // The stored colour omits the hash sign, which is prepended here; an invalid hex
                // value makes ParseColor throw.
                Color c = Color.ParseColor("#" + color.Value);
                colors[i] = CreateStop(color.Key.ToString(), Com.Mapbox.Mapboxsdk.Style.Expressions.Expression.Color(c));
                // Alpha is forced to 255, and each RGB channel is multiplied by
                // MapConst.DARKEN_COLOR and truncated. For example, with a factor of 0.8 a red
                // channel of 200 becomes 160.
                darkenColors[i] = CreateStop(color.Key.ToString(), Com.Mapbox.Mapboxsdk.Style.Expressions.Expression.Color(Color.Argb(255, (int)(Color.GetRedComponent(c) * MapConst.DARKEN_COLOR), (int)(Color.GetGreenComponent(c) * MapConst.DARKEN_COLOR), (int)(Color.GetBlueComponent(c) * MapConst.DARKEN_COLOR))));
                i++;
            }
        }

        public void AddLayers(List<LayerParameters> layers)
        {
            // Returns quietly when the activity's map is not ready yet.
            if (Map == null) { return; }

            // Runs on every call, so base-map layers are hidden again even after the style has
            // been reloaded.
            HideSystemLayers(); // hide system layers

            for (int i = 0; i < layers.Count; i++)
            {
                // A layer is processed only once its source exists, so SetPointFeatureSource or
                // SetLineFeatureSource must have run first; entries whose source is missing are
                // skipped silently.
                if (Map.Style.GetSource(layers[i].SourceID) != null)
                {
                    // An existing layer only has its visibility updated; its paint and filter are
                    // not rebuilt, even if colours or parameters have changed since.
                    if (Map.Style.GetLayer(layers[i].LayerID) != null)
                    {
                        Map.Style.GetLayer(layers[i].LayerID).SetProperties(Visibility(layers[i].IsVisible ? "visible" : "none"));
                    }
                    else
                    {
                        // Any exception thrown while building or adding a layer is swallowed and
                        // the loop continues with the next entry. This includes the null that
                        // GetLayer returns for an unknown ID.
                        try
                        {
                            // StyleID becomes the filter value that GetLayer compares against the
                            // feature's STYLE or ZOOMID property.
                            var layer = GetLayer(layers[i].LayerID, layers[i].SourceID, layers[i].StyleID);

                            // A MinZoom of 0 or less leaves the layer's default minimum zoom
                            // unchanged.
                            if (layers[i].MinZoom > 0)
                            {
                                layer.MinZoom = (float)layers[i].MinZoom;
                            }

                            // Placing a layer below another lets list order and BelowLayerID
                            // together decide the draw order; otherwise the layer goes on top of
                            // everything added so far.
                            if (layers[i].BelowLayerID != null)
                            {
                                Map.Style.AddLayerBelow(layer, layers[i].BelowLayerID);
                            }
                            else
                            {
                                Map.Style.AddLayer(layer);
                            }
                        }
                        catch (Exception) { }
                    }
                }
            }
        }

        public void RemoveLayers(List<LayerParameters> layers)
        {
            // Returns quietly when the activity's map is not ready.
            if (Map == null) { return; }

            foreach (var layer in layers)
            {
                // Removal is also gated on the source existing, so a layer whose source has
                // already been removed stays in the style. Sources themselves are never removed
                // here.
                if (Map.Style.GetSource(layer.SourceID) != null)
                {
                    var mapboxLayer = Map.Style.GetLayer(layer.LayerID);

                    if (mapboxLayer != null)
                    {
                        Map.Style.RemoveLayer(mapboxLayer);
                    }
                }
            }
        }

        // hides base map layers that overlap the transport network
        private void HideSystemLayers()
        {
            // These IDs are looked up in whatever base style is loaded; any that are absent are
            // simply skipped by the null-conditional call below.
            string[] systemLayers = new string[] { "ferry", "ferry_auto", "waterway-river-canal", "waterway-small", "waterway-label", "rail-label", "road-label-small", "ferry-aerialway-label", "transit-label" };

            foreach (var layerId in systemLayers)
            {
                Map.Style.GetLayer(layerId)?.SetProperties(Visibility("none"));
            }
        }

        /// <summary>
        /// Unlike AddLayers, this does not check whether Map is null. Unknown layer IDs are
        /// ignored.
        /// </summary>
        public void HideLayers(string[] layerToHide)
        {
            foreach (var layerId in layerToHide)
            {
                if (Map.Style.GetLayer(layerId) != null)
                {
                    Map.Style.GetLayer(layerId).SetProperties(Visibility("none"));
                }
            }
        }

        /// <summary>
        /// Reverse of HideLayers, with the same behaviour for unknown IDs and for a null Map.
        /// </summary>
        public void ShowLayers(string[] layers)
        {
            foreach (var layerId in layers)
            {
                if (Map.Style.GetLayer(layerId) != null)
                {
                    Map.Style.GetLayer(layerId).SetProperties(Visibility("visible"));
                }
            }
        }

        /// <summary>
        /// Raster opacity is set on every layer found, whatever its type. Symbol, circle and line
        /// layers then also get their own opacity properties, and other layer types receive only
        /// the raster call.
        /// </summary>
        public void SetOpacity(string[] layerToSet, float opacityVal)
        {
            foreach (var layerId in layerToSet)
            {
                if (Map.Style.GetLayer(layerId) != null)
                {
                    Map.Style.GetLayer(layerId).SetProperties(RasterOpacity(opacityVal));

                    var layer = Map.Style.GetLayer(layerId);

                    // Symbol layers carry both text and icons, so both opacities are set so that
                    // labels and icon labels fade together.
                    if (layer is SymbolLayer)
                    {
                        layer.SetProperties(TextOpacity(opacityVal));
                        layer.SetProperties(IconOpacity(opacityVal));
                    }
                    else if (layer is CircleLayer)
                    {
                        layer.SetProperties(CircleOpacity(opacityVal));
                        layer.SetProperties(CircleStrokeOpacity(opacityVal));
                    }
                    else if (layer is LineLayer)
                    {
                        layer.SetProperties(LineOpacity(opacityVal));
                    }
                }
            }
        }

        /// <summary>
        /// Per-layer variant: opacityVal is read at the same index as layerToSet, so a shorter
        /// opacity array throws IndexOutOfRangeException.
        /// </summary>
        public void SetOpacity(string[] layerToSet, float[] opacityVal)
        {
            for (int i = 0; i < layerToSet.Length; i++)
            {
                if (Map.Style.GetLayer(layerToSet[i]) != null)
                {
                    Map.Style.GetLayer(layerToSet[i]).SetProperties(RasterOpacity(opacityVal[i]));

                    var layer = Map.Style.GetLayer(layerToSet[i]);

                    if (layer is SymbolLayer)
                    {
                        layer.SetProperties(TextOpacity(opacityVal[i]));
                        layer.SetProperties(IconOpacity(opacityVal[i]));
                    }
                    else if (layer is CircleLayer)
                    {
                        layer.SetProperties(CircleOpacity(opacityVal[i]));
                        layer.SetProperties(CircleStrokeOpacity(opacityVal[i]));
                    }
                    else if (layer is LineLayer)
                    {
                        layer.SetProperties(LineOpacity(opacityVal[i]));
                    }
                }
            }
        }

        // parameters of different layers(Source, fonts, parameters, etc.)
        private Layer GetLayer(string layerID, string sourceID, string filter)
        {
            // Maps a layer ID to a layer definition. Families of IDs such as x, x-sel and x-hl
            // share one definition and differ only by the filter value passed in, so several
            // layers can draw from one source with different feature subsets.
            switch (layerID)
            {
                // Drawn with constant width and colour, with no zoom interpolation or filter.
                case "l-map-border": // map border
                    return new LineLayer(layerID, sourceID).WithProperties(
                        LineColor(Color.Blue),
                        LineWidth(4.0f),
                        LineOpacity(0.6f),
                        LineCap("round"),
                        LineJoin("round"));
                // Radius and stroke use GetLineWidths, so the radius grows from 10 at zoom 10 to
                // 15 at zoom 18.
                case "l-station-sel": // station points
                    return new CircleLayer(layerID, sourceID).WithProperties(
                        CircleColor(Color.ParseColor("#0288D1")),
                        CircleOpacity(0.7f),
                        CircleRadius(Interpolate(Linear(), Zoom(), GetLineWidths(10))),
                        CircleStrokeColor(Color.White),
                        CircleStrokeWidth(Interpolate(Linear(), Zoom(), GetLineWidths(0.75f))));
                // Shows only features whose STYLE equals the filter value. Colour comes from
                // darkenColors by LINEID, and lines with no matching entry fall back to OrangeRed.
                case "l-line-b-sel":
                case "l-line-b":
                case "l-line-b-hl":
                    // Width interpolates linearly between the GetLineWidths stops. For example,
                    // with m = 2 the width is 2.4 at zoom 12 and 2.5 at zoom 13, so 2.45 at zoom
                    // 12.5.
                    return new LineLayer(layerID, sourceID).WithFilter(Eq(Get("STYLE"), filter)).WithProperties(LineColor(Match(Get("LINEID"), Expression.Color(Color.OrangeRed), darkenColors)), LineWidth(Interpolate(Linear(), Zoom(), GetLineWidths(2f))), LineJoin("round"), LineCap("round"));
                // Same filter and fallback as the solid variant above, but uses the undarkened
                // colours and a thinner base width of 1.4.
                case "l-line-b-dash":
                case "l-line-b-dash-hl":
                case "l-line-b-dash-sel":
                    return new LineLayer(layerID, sourceID).WithFilter(Eq(Get("STYLE"), filter)).WithProperties(LineColor(Match(Get("LINEID"), Expression.Color(Color.OrangeRed), colors)), LineWidth(Interpolate(Linear(), Zoom(), GetLineWidths(1.4f))), LineJoin("round"), LineCap("round"));
                // The dash array is given in multiples of the line width, so the pattern widens as
                // the zoom-interpolated width grows.
                case "l-line-funicable":
                case "l-line-funicable-hl":
                case "l-line-funicable-sel":
                    return new LineLayer(layerID, sourceID).WithFilter(Eq(Get("STYLE"), filter)).WithProperties(LineColor(Match(Get("LINEID"), Expression.Color(Color.LightGray), colors)), LineDasharray(new Java.Lang.Float[] { 1.0f, 0.25f }), LineJoin("round"), LineWidth(Interpolate(Linear(), Zoom(), GetLineWidths(6f)))); // Funicular line
                // The widest line family, with a base width of 7, coloured per line from the
                // undarkened table with a LightGray fallback.
                case "l-line-m-sel":
                case "l-line-m":
                case "l-line-m-hl":
                    return new LineLayer(layerID, sourceID).WithFilter(Eq(Get("STYLE"), filter)).WithProperties(LineCap("round"), LineColor(Match(Get("LINEID"), Expression.Color(Color.LightGray), colors)), LineJoin("round"), LineWidth(Interpolate(Linear(), Zoom(), GetLineWidths(7f)))); // Underground line
                // Uses the darkened colours with a White fallback. The dash layers below draw a
                // thin white dash at base width 0.8 with square caps, and can sit on top of these.
                case "l-line-r-sel":
                case "l-line-r":
                case "l-line-r-hl":
                    return new LineLayer(layerID, sourceID).WithFilter(Eq(Get("STYLE"), filter)).WithProperties(LineCap("round"), LineColor(Match(Get("LINEID"), Expression.Color(Color.White), darkenColors)), LineJoin("round"), LineWidth(Interpolate(Linear(), Zoom(), GetLineWidths(2f)))); // Rail line
                case "l-line-r-dash":
                case "l-line-r-dash-hl":
                case "l-line-r-dash-sel":
                    return new LineLayer(layerID, sourceID).WithFilter(Eq(Get("STYLE"), filter)).WithProperties(LineCap("square"), LineColor(Color.White), LineDasharray(new Java.Lang.Float[] { 4, 3.2f }), LineWidth(Interpolate(Linear(), Zoom(), GetLineWidths(0.8f)))); // Rail line dash
                // The unselected water style ignores line colours entirely, while the -sel and -hl
                // variants below colour by LINEID.
                case "l-line-w": // water transport
                    return new LineLayer(layerID, sourceID).WithFilter(Eq(Get("STYLE"), filter)).WithProperties(LineCap("square"), LineColor(Color.LightSeaGreen), LineDasharray(new Java.Lang.Float[] { 4, 3.2f }), LineWidth(Interpolate(Linear(), Zoom(), GetLineWidths(0.8f))));
                case "l-line-w-sel":
                case "l-line-w-hl":
                    return new LineLayer(layerID, sourceID).WithFilter(Eq(Get("STYLE"), filter)).WithProperties(LineCap("square"), LineColor(Match(Get("LINEID"), Expression.Color(Color.LightGray), darkenColors)), LineDasharray(new Java.Lang.Float[] { 4, 3.2f }), LineWidth(Interpolate(Linear(), Zoom(), GetLineWidths(0.8f))));
                // Label layers filter on ZOOMID instead of STYLE, so each layer of this family
                // shows only the labels whose ZOOMID equals its filter value.
                case "l-line-label":
                case "l-line-label-12":
                case "l-line-label-13":
                case "l-line-label-14":
                case "l-line-label-15":
                case "l-line-label-16":
                case "l-line-label-hl":
                case "l-line-label-12-hl":
                case "l-line-label-13-hl":
                case "l-line-label-14-hl":
                case "l-line-label-15-hl":
                case "l-line-label-16-hl":
                case "l-line-label-selected":
                case "l-line-label-12-selected":
                case "l-line-label-13-selected":
                case "l-line-label-14-selected":
                case "l-line-label-15-selected":
                case "l-line-label-16-selected":
                    // The icon image is named by each feature's LABELID property. Line-center
                    // placement puts one label at the midpoint of each line, and keep-upright
                    // stops it from rendering upside down.
                    return
                        new SymbolLayer(layerID, sourceID).WithFilter(Eq(Get("ZOOMID"), filter))
                        .WithProperties(
                            IconImage("{LABELID}"),
                            IconKeepUpright(true),
                            SymbolPlacement("line-center")); // Line labels - icon image
                // Radius interpolates with base 2 between the per-feature numeric STATIONRADIUS1
                // at zoom 13 and STATIONRADIUS2 at zoom 16, so each station carries its own size.
                case "l-station-cons":
                    return new CircleLayer(layerID, sourceID)
                        .WithProperties(
                            CircleBlur(0.02f),
                            CircleColor("#0288D1"),
                            CircleOpacity(0.2f),
                            CircleRadius(Interpolate(
                                Exponential(2f),
                                Zoom(),
                                new Stop[]{
                                    CreateStop(13, ToNumber(Get("STATIONRADIUS1"))),
                                    CreateStop(16, ToNumber(Get("STATIONRADIUS2")))
                                })));
                // The stops jump from 2.6 at zoom 13.9 to 6.0 at zoom 14, so stations grow almost
                // at once when zoom 14 is crossed. The same pattern is used by the -b, -r and -w
                // station layers.
                case "l-station-sec":
                case "l-station-sec-sel":
                    return new CircleLayer(layerID, sourceID).WithProperties(
                        CircleColor(Match(Get("LINEID"), Expression.Color(Color.OrangeRed), colors)),
                        CircleRadius(Interpolate(Linear(), Zoom(),
                            new Stop[]
                            {
                                CreateStop(10,2.0f),
                                CreateStop(13.9,2.6f),
                                CreateStop(14,6.0f)
                            })),
                        CircleStrokeColor(Match(Get("LINEID"), Expression.Color(Color.OrangeRed), darkenColors)),
                        CircleStrokeWidth(Interpolate(Linear(), Zoom(), GetStationSizes(0.4f))));
                // Highlight circles are larger (8 to 12) and use a fixed thin stroke. Fill and
                // stroke come from the plain and darkened colour tables.
                case "l-station-hl":
                    return new CircleLayer(layerID, sourceID).WithProperties(
                        CircleColor(Match(Get("LINEID"), Expression.Color(Color.LightGray), colors)),
                        CircleRadius(Interpolate(Linear(), Zoom(),
                            new Stop[]
                            {
                                CreateStop(10,8.0f),
                                CreateStop(15,12.0f)
                            })),
                        CircleStrokeColor(Match(Get("LINEID"), Expression.Color(Color.LightGray), darkenColors)),
                        CircleStrokeWidth(0.3f));
                // No filter is applied, and text overlaps and ignores placement, so these AB
                // labels are drawn even where other symbols collide. Each feature sets its own
                // colour through ABCOLOR.
                case "l-label-station-ab":
                    return new SymbolLayer(layerID, sourceID).WithProperties(
                        TextField("{AB}"),
                        TextSize(Interpolate(Linear(), Zoom(),
                            new Stop[]
                            {
                                CreateStop(10,10.0f),
                                CreateStop(15,15.0f)
                            })),
                        TextFont(new string[]{ "Open Sans Bold" , "Open Sans Regular", "Arial Unicode MS Regular" }),
                        TextJustify("center"),
                        TextOptional(true),
                        TextAllowOverlap(true),
                        TextIgnorePlacement(true),
                        TextTransform("uppercase"),
                        TextColor(Expression.Get("ABCOLOR")));
                // The text side and offset come from ICONANCH through the tables built in
                // SetUpOffsets. Unknown keys fall back to the "EE" anchor with a 0.8 em rightward
                // offset.
                case "l-label-station-hl":
                    return new SymbolLayer(layerID, sourceID).WithFilter(Eq(Get("STYLE"), filter)).WithProperties(
                        TextField("{STATIONNAME}"),
                        TextSize(Interpolate(Linear(), Zoom(),
                            GetLineWidths(10f))),
                        TextFont(new string[]{ "Open Sans Bold" , "Open Sans Regular", "Arial Unicode MS Regular" }),
                        TextAnchor(Match(Get("ICONANCH"),Literal("EE"), iconAnchors)),
                        TextOffset(Match(Get("ICONANCH"),Literal(new Java.Lang.Float[]{ 0.8f , 0 }), textOffsets)),
                        TextJustify("center"),
                        TextOptional(true),
                        TextHaloColor("#FFFFFF"),
                        TextHaloWidth(0.6f),
                        TextTransform("uppercase"),
                        TextColor(Color.Black));
                // No filter is applied, so this family draws every feature in the source, each
                // with the icon named by its ICONNAME property.
                case "l-i-station-r":
                case "l-i-station-r-sel":
                case "l-i-station-r-sec":
                case "l-i-station-r-sec-sel":
                    return new SymbolLayer(layerID, sourceID).WithProperties(
                      IconAllowOverlap(true), IconImage("{ICONNAME}"));
                case "l-station-b":
                case "l-station-b-sel":
                    return new CircleLayer(layerID, sourceID).WithFilter(Eq(Get("STYLE"), filter)).WithProperties(
                        CircleStrokeColor(Match(Get("LINEID"), Expression.Color(Color.OrangeRed), darkenColors)),
                        CircleStrokeWidth(Interpolate(Linear(), Zoom(), GetStationSizes(0.75f))),
                        CircleColor(Match(Get("LINEID"), Expression.Color(Color.OrangeRed), colors)),
                        CircleRadius(Interpolate(Linear(), Zoom(),
                         new Stop[]
                          {
                                CreateStop(10,2.0f),
                                CreateStop(13.9,2.6f),
                                CreateStop(14,6.0f)
                          })));
                case "l-station-funicable":
                case "l-station-funicable-sel":
                    return new CircleLayer(layerID, sourceID).WithFilter(Eq(Get("STYLE"), filter)).WithProperties(
                        CircleColor(Match(Get("LINEID"), Expression.Color(Color.LightGray), colors)),
                        CircleRadius(Interpolate(Linear(), Zoom(), GetStationSizes(4.8f))));
                // A white centre with a coloured ring. The ring widens with zoom through
                // GetStationSizes, for example 2.5 × 1.1 = 2.75 at zoom 14.
                case "l-station-m":
                case "l-station-m-sel":
                    return new CircleLayer(layerID, sourceID).WithFilter(Eq(Get("STYLE"), filter)).WithProperties(
                        CircleColor(Color.White),
                        CircleRadius(Interpolate(Linear(), Zoom(), GetStationSizes(3.5f))),
                        CircleStrokeColor(Match(Get("LINEID"), Expression.Color(Color.LightGray), colors)),
                        CircleStrokeWidth(Interpolate(Linear(), Zoom(), GetStationSizes(2.5f))));
                // Terminus variant of the metro station: same white centre, with a thicker ring in
                // the darkened line colour.
                case "l-station-m-last":
                case "l-station-m-last-sel":
                    return new CircleLayer(layerID, sourceID).WithFilter(Eq(Get("STYLE"), filter)).WithProperties(
                        CircleColor(Color.White),
                        CircleRadius(Interpolate(Linear(), Zoom(), GetStationSizes(3.5f))),
                        CircleStrokeColor(Match(Get("LINEID"), Expression.Color(Color.LightGray), darkenColors)),
                        CircleStrokeWidth(Interpolate(Linear(), Zoom(), GetStationSizes(3f))));
                case "l-station-m-transit":
                case "l-station-m-transit-sel":
                    return new CircleLayer(layerID, sourceID).WithFilter(Eq(Get("STYLE"), filter)).WithProperties(
                        CircleColor(Match(Get("LINEID"), Expression.Color(Color.LightGray), colors)),
                        CircleRadius(Interpolate(Linear(), Zoom(), GetStationSizes(6f))));
                // Coloured by LINEIDSEC rather than LINEID. This small dot takes the second line's
                // colour, and with a white stroke it can sit over the larger transit circle drawn
                // by the layer above.
                case "l-station-m-transit-2":
                case "l-station-m-transit-2-sel":
                    return new CircleLayer(layerID, sourceID).WithFilter(Eq(Get("STYLE"), filter)).WithProperties(
                        CircleColor(Match(Get("LINEIDSEC"), Expression.Color(Color.LightGray), colors)),
                        CircleRadius(Interpolate(Linear(), Zoom(), GetStationSizes(2.8f))),
                        CircleStrokeColor(Color.White),
                        CircleStrokeWidth(Interpolate(Linear(), Zoom(), GetStationSizes(1f))));
                case "l-station-r":
                case "l-station-r-sel":
                    return new CircleLayer(layerID, sourceID).WithFilter(Eq(Get("STYLE"), filter)).WithProperties(
                        CircleColor(Color.ParseColor("#212121")),
                        CircleRadius(Interpolate(Linear(), Zoom(),
                            new Stop[]
                            {
                                CreateStop(10,2.0f),
                                CreateStop(13.9,2.6f),
                                CreateStop(14,6.0f)
                            })),
                        CircleStrokeColor(Color.White),
                        CircleStrokeWidth(0.2f));
                // Terminus rail stations start slightly larger than ordinary ones (2.4 and 3.0
                // before zoom 14), then join them at 6.0.
                case "l-station-r-last":
                case "l-station-r-last-sel":
                    return new CircleLayer(layerID, sourceID).WithFilter(Eq(Get("STYLE"), filter)).WithProperties(
                        CircleColor(Color.Black),
                        CircleRadius(Interpolate(Linear(), Zoom(),
                            new Stop[]
                            {
                                CreateStop(10,2.4f),
                                CreateStop(13.9,3.0f),
                                CreateStop(14,6.0f)
                            })),
                        CircleStrokeColor(Color.White),
                        CircleStrokeWidth(0.2f));
                case "l-station-w":
                case "l-station-w-sel":
                    return new CircleLayer(layerID, sourceID).WithFilter(Eq(Get("STYLE"), filter)).WithProperties(
                        CircleColor(Color.LightSeaGreen),
                        CircleRadius(Interpolate(Linear(), Zoom(),
                            new Stop[]
                            {
                                CreateStop(10,2.0f),
                                CreateStop(13.9,2.6f),
                                CreateStop(14,6.0f)
                            })));
                // Text size uses GetLineWidths with base 6, while the metro and rail labels below
                // use GetStationSizes with base 8, so bus-style labels scale less at low zoom.
                case "l-label-station-b":
                case "l-label-station-b-sel":
                    return new SymbolLayer(layerID, sourceID).WithFilter(Eq(Get("STYLE"), filter)).WithProperties(
                        TextField("{STATIONNAME}"),
                        TextAnchor(Match(Get("ICONANCH"),Literal("EE"), iconAnchors)),
                        TextOffset(Match(Get("ICONANCH"),Literal(new Java.Lang.Float[]{ 0.8f , 0 }), textOffsets)),
                        TextSize(Interpolate(Linear(), Zoom(), GetLineWidths(6f))),
                        TextJustify("center"),
                        TextOptional(true),
                        TextHaloColor("#FFFFFF"),
                        TextHaloWidth(0.6f),
                        TextTransform("uppercase"),
                        TextColor("#000000"));
                // Text colour comes from the darkened line colour, so each label matches its line.
                // Lines without a colour entry fall back to LightGray.
                case "l-label-station-m":
                case "l-label-station-m-sel":
                case "l-label-station-funicable":
                case "l-label-station-funicable-sel":
                    return new SymbolLayer(layerID, sourceID).WithFilter(Eq(Get("STYLE"), filter)).WithProperties(
                        TextField("{STATIONNAME}"),
                        TextAnchor(Match(Get("ICONANCH"),Literal("EE"), iconAnchors)),
                        TextOffset(Match(Get("ICONANCH"),Literal(new Java.Lang.Float[]{ 0.8f , 0 }), textOffsets)),
                        TextSize(Interpolate(Linear(), Zoom(), GetStationSizes(8f))),
                        TextJustify("center"),
                        TextOptional(true),
                        TextHaloColor("#FFFFFF"),
                        TextHaloWidth(0.6f),
                        TextTransform("uppercase"),
                        TextColor(Match(Get("LINEID"), Expression.Color(Color.LightGray), darkenColors)));
                case "l-label-station-m-transit":
                case "l-label-station-m-transit-sel":
                    return new SymbolLayer(layerID, sourceID).WithFilter(Eq(Get("STYLE"), filter)).WithProperties(
                        TextField("{STATIONNAME}"),
                        TextAnchor(Match(Get("ICONANCH"),Literal("EE"), iconAnchors)),
                        TextOffset(Match(Get("ICONANCH"),Literal(new Java.Lang.Float[]{ 0.8f , 0 }), textOffsets)),
                        TextSize(Interpolate(Linear(), Zoom(), GetStationSizes(8f))),
                        TextJustify("center"),
                        TextOptional(true),
                        TextHaloColor("#FFFFFF"),
                        TextHaloWidth(0.6f),
                        TextTransform("uppercase"),
                        TextColor(Match(Get("LINEID"), Expression.Color(Color.LightGray), darkenColors)));
                case "l-label-station-r":
                case "l-label-station-r-sel":
                    return new SymbolLayer(layerID, sourceID).WithFilter(Eq(Get("STYLE"), filter)).WithProperties(
                        TextField("{STATIONNAME}"),
                        TextAnchor(Match(Get("ICONANCH"),Literal("EE"), iconAnchors)),
                        TextOffset(Match(Get("ICONANCH"),Literal(new Java.Lang.Float[]{ 0.8f , 0 }), textOffsets)),
                        TextSize(Interpolate(Linear(), Zoom(), GetStationSizes(8f))),
                        TextJustify("center"),
                        TextOptional(true),
                        TextHaloColor("#FFFFFF"),
                        TextHaloWidth(0.6f),
                        TextTransform("uppercase"),
                        TextColor(Match(Get("LINEID"), Expression.Color(Color.LightGray), darkenColors)));
                // The terminus labels are icons whose image is named by STATIONID, the Identifier
                // value set in CastToPointFeatureList. Offsets use the normal table, and the -hl
                // case below uses the wider iconOffsetsAcross.
                case "l-label-station-m-last":
                case "l-label-station-m-last-sel":
                    return new SymbolLayer(layerID, sourceID).WithFilter(Eq(Get("STYLE"), filter)).WithProperties(
                        IconImage("{STATIONID}"),
                        IconAnchor(Match(Get("ICONANCH"),Literal("EE"), iconAnchors)),
                        IconSize(Interpolate(Linear(), Zoom(), GetMetroLabelSizes())),
                        IconOffset(Match(Get("ICONANCH"),Literal(new Java.Lang.Float[]{ 10 , 0 }), iconOffsets)));
                case "l-label-station-m-last-hl":
                    return new SymbolLayer(layerID, sourceID).WithFilter(Eq(Get("STYLE"), filter)).WithProperties(
                        IconImage("{STATIONID}"),
                        IconAnchor(Match(Get("ICONANCH"),Literal("EE"), iconAnchors)),
                        IconSize(Interpolate(Linear(), Zoom(), GetMetroLabelSizes())),
                        IconOffset(Match(Get("ICONANCH"),Literal(new Java.Lang.Float[]{ 10 , 0 }), iconOffsetsAcross)));
                // Same as the metro terminus labels, but the icon scale follows GetRailLabelSizes,
                // which starts smaller at low zoom.
                case "l-label-station-r-last":
                case "l-label-station-r-last-sel":
                    return new SymbolLayer(layerID, sourceID).WithFilter(Eq(Get("STYLE"), filter)).WithProperties(
                        IconImage("{STATIONID}"),
                        IconAnchor(Match(Get("ICONANCH"),Literal("EE"), iconAnchors)),
                        IconSize(Interpolate(Linear(), Zoom(), GetRailLabelSizes())),
                        IconOffset(Match(Get("ICONANCH"),Literal(new Java.Lang.Float[]{ 10 , 0 }), iconOffsets)));
                case "l-label-station-r-last-hl":
                    return new SymbolLayer(layerID, sourceID).WithFilter(Eq(Get("STYLE"), filter)).WithProperties(
                        IconImage("{STATIONID}"),
                        IconAnchor(Match(Get("ICONANCH"),Literal("EE"), iconAnchors)),
                        IconSize(Interpolate(Linear(), Zoom(), GetRailLabelSizes())),
                        IconOffset(Match(Get("ICONANCH"),Literal(new Java.Lang.Float[]{ 10 , 0 }), iconOffsetsAcross)));
                // Same look as "l-station-sel", but registered under its own layer ID.
                case "l-user-location-custom":
                    return new CircleLayer(layerID, sourceID).WithProperties(
                        CircleColor(Color.ParseColor("#0288D1")),
                        CircleOpacity(0.7f),
                        CircleRadius(Interpolate(Linear(), Zoom(), GetLineWidths(10f))),
                        CircleStrokeColor(Color.White),
                        CircleStrokeWidth(Interpolate(Linear(), Zoom(), GetLineWidths(0.75f))));
                // Unknown IDs yield null. AddLayers relies on its catch block when that null
                // reaches the map.
                default:
                    return null;
            }
        }

        // Get layers for example for HIDING
        public String[] GetLayers()
        {
            return GetLayers(Map);
        }

        /// <summary>
        /// Gets all layers of a mapbox map
        /// </summary>
        /// <param name="map">The mapbox map</param>
        /// <returns>List of all layer IDs</returns>
        public static String[] GetLayers(MapboxMap map)
        {
            // IDs are returned in the order the style reports its layers, with base-map and custom
            // layers together.
            String[] list = new String[map.Style.Layers.Count];
            for (int i = 0; i < list.Length; i++)
            {
                list[i] = map.Style.Layers[i].Id;
            }
            return list;
        }

        /// <summary>
        /// Icon scale factors rise from 0.7 at zoom 10 to 1.0 from zoom 16 onward, and interpolate
        /// linearly in between; for example, 0.825 at zoom 12.5.
        /// </summary>
        private Stop[] GetMetroLabelSizes()
        {
            return new Stop[]{
                CreateStop(10, 0.7f),
                CreateStop(11, 0.75f),
                CreateStop(12, 0.8f),
                CreateStop(13, 0.85f),
                CreateStop(14, 0.9f),
                CreateStop(15, 0.95f),
                CreateStop(16, 1f),
                CreateStop(17, 1f),
                CreateStop(18, 1f) };
        }

        /// <summary>
        /// Flatter at the start than the metro sizes (0.5 at both zoom 10 and 11), so rail terminus
        /// icons stay small until zoom 12.
        /// </summary>
        private Stop[] GetRailLabelSizes()
        {
            return new Stop[]{
                CreateStop(10, 0.5f),
                CreateStop(11, 0.5f),
                CreateStop(12, 0.6f),
                CreateStop(13, 0.7f),
                CreateStop(14, 0.8f),
                CreateStop(15, 0.9f),
                CreateStop(16, 1f),
                CreateStop(17, 1f),
                CreateStop(18, 1f) };
        }

        /// <summary>
        /// Multiplies a base size by factors from 1.0 at zoom 10 to 1.5 at zoom 18. Below zoom 10
        /// or above 18 the interpolation holds the end values.
        /// </summary>
        private Stop[] GetLineWidths(float m)
        {
            return new Stop[]{
                CreateStop(10, 1 * m),
                CreateStop(11, 1.1f * m),
                CreateStop(12, 1.2f * m),
                CreateStop(13, 1.25f * m),
                CreateStop(14, 1.3f * m),
                CreateStop(15, 1.35f * m),
                CreateStop(16, 1.4f * m),
                CreateStop(17, 1.45f * m),
                CreateStop(18, 1.5f * m) };
        }

        /// <summary>
        /// Station sizes start below the base size (0.8 × m at zoom 10) and reach 1.5 × m at zoom
        /// 18. For example, GetStationSizes(3.5) gives 2.8 at zoom 10 and 3.85 at zoom 14.
        /// </summary>
        private Stop[] GetStationSizes(float m)
        {
            return new Stop[]{
                CreateStop(10, 0.8f * m),
                CreateStop(11, 0.85f * m),
                CreateStop(12, 0.9f * m),
                CreateStop(13, 1f * m),
                CreateStop(14, 1.1f * m),
                CreateStop(15, 1.2f * m),
                CreateStop(16, 1.3f * m),
                CreateStop(17, 1.4f * m),
                CreateStop(18, 1.5f * m) };
        }

        public void SetMapViewBounds(double northLatitude, double eastLongitude, double southLatitude, double westLongitude)
        {
            // Used only when the box has zero height or width, so a single point still produces a
            // box with some area.
            double minBorderWidth = 0.01;

            // Each side is padded by a fifth of the span. For example, north 50.10 and south 50.00
            // give 0.02, so the box becomes 50.12 to 49.98.
            double latitudeToAdd = Math.Abs(northLatitude - southLatitude) / 5;
            double longitudeToAdd = Math.Abs(westLongitude - eastLongitude) / 5;

            // For a box with no height, such as a single station, padding becomes 1% of the
            // northern latitude; at latitude 50 that is 0.5 degrees on each side.
            if (latitudeToAdd == 0)
                latitudeToAdd = northLatitude * minBorderWidth;

            if (longitudeToAdd == 0)
                longitudeToAdd = eastLongitude * minBorderWidth;

            // The builder only needs the two padded corners; it derives the full bounds from them.
            LatLngBounds latLngBounds = new LatLngBounds.Builder()
                .Include(new LatLng(northLatitude + latitudeToAdd, eastLongitude + longitudeToAdd))
                .Include(new LatLng(southLatitude - latitudeToAdd, westLongitude - longitudeToAdd))
                .Build();

            // A further 80 pixels of screen padding keeps the box clear of the map edges while the
            // camera animates.
            Map.AnimateCamera(CameraUpdateFactory.NewLatLngBounds(latLngBounds, 80));
        }

        public bool IsLocationVisible(double latitude, double longitude)
        {
            // Tests the point against the bounds of the region currently on screen.
            return Map.Projection.GetVisibleRegion(true).LatLngBounds.Contains(new LatLng(latitude, longitude));
        }

        public void SetMapViewZoom(double newZoom)
        {
            // Changes smaller than 0.01 zoom levels are skipped, so repeated calls with the
            // current zoom do not start new animations.
            if (Math.Abs(Map.CameraPosition.Zoom - newZoom) > 0.01)
            {
                Map.AnimateCamera(CameraUpdateFactory.ZoomTo((float)newZoom), MapConst.ZOOM_TIME_MS);
            }
        }

        public void SetCenter(double lat, double lon, double newZoom)
        {
            // A latitude or longitude of exactly 0 is treated as "no position", and the call is
            // ignored.
            if (lat == 0 || lon == 0)
                return;
            // Compares with exact equality, so any difference in either coordinate starts the
            // fixed 3000 ms animation, even if the zoom is already correct.
            if (!object.Equals(lat, Map.CameraPosition.Target.Latitude) || !object.Equals(lon, Map.CameraPosition.Target.Longitude))
            {
                Map.AnimateCamera(CameraUpdateFactory
                                .NewCameraPosition(new CameraPosition.Builder()
                                .Target(new LatLng(lat, lon))
                                .Zoom(newZoom)
                                .Build()), 3000);
            }
        }

        public void MoveTo(double lat, double lon, double zoom, double durationInSec)
        {
            // The duration is converted from seconds to milliseconds and truncated, so 1.5 becomes
            // 1500. Unlike SetCenter, this moves even for zero coordinates or an unchanged target.
            Map.EaseCamera(CameraUpdateFactory
                .NewCameraPosition(new CameraPosition.Builder()
                .Target(new LatLng(lat, lon))
                .Zoom(zoom)
                .Build()), (int)(durationInSec * 1000), false);
        }
    }
}
