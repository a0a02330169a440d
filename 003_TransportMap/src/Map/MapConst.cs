/*
 * Holds the string IDs and numeric settings that tie the map together: layer and source IDs used
 * by LayerManager's table and its show and hide lists, style IDs stored on each layer, feature
 * property keys, and zoom limits. Every nonzero zoom threshold in LayerManager is built as
 * MIN_ZOOM plus an offset, so changing MIN_ZOOM shifts all of them.
 */
namespace TransportMap.Map
{
	/// <summary>
	/// All members are const, so C# copies their values into each place that uses them; code
	/// compiled against an older value keeps that value until it is rebuilt.
	/// </summary>
	public class MapConst
	{
		/// <summary>
		/// Base for LayerManager's zoom thresholds: MIN_ZOOM + 1 through + 6 give 11 through 16,
		/// matching the label layers that use STYLE_ZOOM_11 to STYLE_ZOOM_16. Raising it to 12, for
		/// example, moves the bus threshold from 14 to 16.
		/// </summary>
		public const int MIN_ZOOM = 10;
		public const int MAX_CLUSTER_ZOOM = 14;
		/// <summary>
		/// Equals MIN_ZOOM + 6, the highest threshold any table entry uses.
		/// </summary>
		public const int MAX_ZOOM = 16;
		public const int ZOOM_TIME_MS = 2000;

		public const float DARKEN_COLOR = 0.4f;
		public const float FADED_OPACITY = 0.2f;
		public const float FADED_OPACITY_STATIONS = 0.3f;

		/// <summary>
		/// Feature property keys; Mapbox property lookups match keys exactly, so each key must be
		/// spelled and cased the same wherever features are written and read.
		/// </summary>
		public const string PROP_FEATURE_TYPE = "TYPE";
		public const string PROP_ICON_NAME = "ICONNAME";
		public const string PROP_ICON_ANCHOR = "ICONANCH";
		public const string PROP_LINE_ID = "LINEID";
		public const string PROP_LINE_ID_SEC = "LINEIDSEC";
		public const string PROP_LINE_NAME = "LINENAME";
		public const string PROP_LINE_WIDTH_STYLE = "LINEWIDTHSTYLE";
		public const string PROP_LINES_ACROSS = "LINESACROSSID";
		public const string PROP_LINES_ACROSS_NAMES = "LINESACROSSNAMES";
		public const string PROP_LABEL_ID = "LABELID";
		public const string PROP_STATION_AB = "AB";
		public const string PROP_STATION_AB_COLOR = "ABCOLOR";
		public const string PROP_STATION_ID = "STATIONID";
		public const string PROP_STATION_NAME = "STATIONNAME";
		public const string PROP_STATION_RADIUS_1 = "STATIONRADIUS1";
		public const string PROP_STATION_RADIUS_2 = "STATIONRADIUS2";
		public const string PROP_STYLE = "STYLE";
		public const string PROP_ZOOM_ID = "ZOOMID";

		public const string FEATURE_TYPE_LINE = "line";
		public const string FEATURE_TYPE_STATION = "station";

		/// <summary>
		/// Source IDs. AddLayers creates a source for each of these except SOURCE_ID_MAP_BORDER,
		/// which LayerManager's table does not use.
		/// </summary>
		public const string SOURCE_ID_MAP_BORDER = "s-map-border";
		public const string SOURCE_LINE_SELECTED = "s-line-sel";
		public const string SOURCE_LINE_STATIONS_SELECTED = "s-line-stations-sel";
		public const string SOURCE_LINE_STATIONS_SECONDARY_SELECTED = "s-line-stations-sec-sel";
		public const string SOURCE_STATION_SELECTED = "s-station-sel";
		public const string SOURCE_LINES = "s-lines";
		/// <summary>
		/// The map only receives the value, so renaming this constant leaves the map unchanged,
		/// while editing the value changes the source that every line ACROSS layer reads.
		/// </summary>
		public const string SOURCE_LINES_ACROSS = "s-sd-lines-hl";
		public const string SOURCE_STATION_CONNECTIONS = "s-stations-cons";
		public const string SOURCE_STATION_SECONDARY = "s-stations-sec";
		public const string SOURCE_STATIONS = "s-stations";
		public const string SOURCE_STATIONS_ACROSS = "s-sd-stations-selected";
		public const string SOURCE_USER_LOCATION = "s-user-location";
		
		/// <summary>
		/// Style IDs stored as each layer's StyleID; several table entries pass null instead, for
		/// example the station connection and user location layers.
		/// </summary>
		public const string STYLE_DEFAULT = "st-default";
		public const string STYLE_BUS = "st-b";
		public const string STYLE_FUNICABLE = "st-funicable";
		public const string STYLE_METRO = "st-m";
		public const string STYLE_METRO_LAST = "st-m-last";
		public const string STYLE_METRO_TRANSIT = "st-m-transit";
		public const string STYLE_LAST = "st-last";
		public const string STYLE_RAIL = "st-r";
		public const string STYLE_RAIL_LAST = "st-r-last";
		public const string STYLE_SECONDARY = "st-sec";
		public const string STYLE_WATER = "st-w";
		/// <summary>
		/// Zoom style IDs are the zoom numbers as strings, paired in LayerManager with a MinZoom of
		/// the same number: LAYER_LINE_LABEL_14 uses "14" and MIN_ZOOM + 4 = 14.
		/// </summary>
		public const string STYLE_ZOOM_11 = "11";
		public const string STYLE_ZOOM_12 = "12";
		public const string STYLE_ZOOM_13 = "13";
		public const string STYLE_ZOOM_14 = "14";
		public const string STYLE_ZOOM_15 = "15";
		public const string STYLE_ZOOM_16 = "16";

		/// <summary>
		/// Layer IDs. LayerManager finds entries by these values and IsLayerVisible uses the first
		/// match, so each value must stay distinct; the ACROSS variants end in "-hl" and the
		/// SELECTED variants in "-sel" or "-selected".
		/// </summary>
		public const string LAYER_ID_MAP_BORDER = "l-map-border";
		public const string LAYER_LINE_BUS = "l-line-b";
		public const string LAYER_LINE_BUS_DASH = "l-line-b-dash";
		public const string LAYER_LINE_FUNICABLE = "l-line-funicable";
		public const string LAYER_LINE_METRO = "l-line-m";
		public const string LAYER_LINE_RAIL = "l-line-r";
		public const string LAYER_LINE_RAIL_DASH = "l-line-r-dash";
		public const string LAYER_LINE_WATER = "l-line-w";
		/// <summary>
		/// Unlike LAYER_LINE_LABEL_12 to _16, this value carries no zoom suffix, and the same holds
		/// for its ACROSS and SELECTED variants.
		/// </summary>
		public const string LAYER_LINE_LABEL_11 = "l-line-label";
		public const string LAYER_LINE_LABEL_12 = "l-line-label-12";
		public const string LAYER_LINE_LABEL_13 = "l-line-label-13";
		public const string LAYER_LINE_LABEL_14 = "l-line-label-14";
		public const string LAYER_LINE_LABEL_15 = "l-line-label-15";
		public const string LAYER_LINE_LABEL_16 = "l-line-label-16";
		public const string LAYER_LINE_LABEL_11_ACROSS = "l-line-label-hl";
		public const string LAYER_LINE_LABEL_12_ACROSS = "l-line-label-12-hl";
		public const string LAYER_LINE_LABEL_13_ACROSS = "l-line-label-13-hl";
		public const string LAYER_LINE_LABEL_14_ACROSS = "l-line-label-14-hl";
		public const string LAYER_LINE_LABEL_15_ACROSS = "l-line-label-15-hl";
		public const string LAYER_LINE_LABEL_16_ACROSS = "l-line-label-16-hl";
		public const string LAYER_LINE_LABEL_11_SELECTED = "l-line-label-selected";
		public const string LAYER_LINE_LABEL_12_SELECTED = "l-line-label-12-selected";
		public const string LAYER_LINE_LABEL_13_SELECTED = "l-line-label-13-selected";
		public const string LAYER_LINE_LABEL_14_SELECTED = "l-line-label-14-selected";
		public const string LAYER_LINE_LABEL_15_SELECTED = "l-line-label-15-selected";
		public const string LAYER_LINE_LABEL_16_SELECTED = "l-line-label-16-selected";
		/// <summary>
		/// All four icon layers, this one and its secondary and selected variants, are zoom-gated
		/// at MIN_ZOOM + 4 = 14 in LayerManager's table.
		/// </summary>
		public const string LAYER_ICON_STATION = "l-i-station-r";
		public const string LAYER_ICON_STATION_SECONDARY = "l-i-station-r-sec";
		public const string LAYER_ICON_STATION_SECONDARY_SELECTED = "l-i-station-r-sec-sel";
		public const string LAYER_LABEL_STATION_BUS = "l-label-station-b";
		public const string LAYER_LABEL_STATION_FUNICABLE = "l-label-station-funicable";
		public const string LAYER_LABEL_STATION_METRO = "l-label-station-m";
		public const string LAYER_LABEL_STATION_METRO_LAST = "l-label-station-m-last";
		public const string LAYER_LABEL_STATION_METRO_TRANSIT = "l-label-station-m-transit";
		public const string LAYER_LABEL_STATION_RAIL = "l-label-station-r";
		public const string LAYER_LABEL_STATION_RAIL_LAST = "l-label-station-r-last";
		public const string LAYER_STATION_BUS = "l-station-b";
		public const string LAYER_STATION_FUNICABLE = "l-station-funicable";
		public const string LAYER_STATION_METRO = "l-station-m";
		public const string LAYER_STATION_METRO_LAST = "l-station-m-last";
		public const string LAYER_STATION_METRO_TRANSIT = "l-station-m-transit";
		public const string LAYER_STATION_METRO_TRANSIT_2 = "l-station-m-transit-2";
		public const string LAYER_STATION_RAIL = "l-station-r";
		public const string LAYER_STATION_RAIL_LAST = "l-station-r-last";
		public const string LAYER_STATION_WATER = "l-station-w";
		public const string LAYER_LINE_BUS_ACROSS = "l-line-b-hl";
		public const string LAYER_LINE_BUS_DASH_ACROSS = "l-line-b-dash-hl";
		public const string LAYER_LINE_FUNICABLE_ACROSS = "l-line-funicable-hl";
		public const string LAYER_LINE_METRO_ACROSS = "l-line-m-hl";
		public const string LAYER_LINE_RAIL_ACROSS = "l-line-r-hl";
		public const string LAYER_LINE_RAIL_DASH_ACROSS = "l-line-r-dash-hl";
		public const string LAYER_LINE_WATER_ACROSS = "l-line-w-hl";
		public const string LAYER_STATION_ACROSS = "l-station-hl";
		/// <summary>
		/// Shown and hidden together with the across station layers by ShowStationsAcross and
		/// RemoveStationsAcross.
		/// </summary>
		public const string LAYER_LABEL_STATION_AB = "l-label-station-ab";
		public const string LAYER_LABEL_STATION_ACROSS = "l-label-station-hl";
		public const string LAYER_LABEL_STATION_METRO_LAST_ACROSS = "l-label-station-m-last-hl";
		public const string LAYER_LABEL_STATION_RAIL_LAST_ACROSS = "l-label-station-r-last-hl";
		public const string LAYER_LINE_BUS_SELECTED = "l-line-b-sel";
		public const string LAYER_LINE_BUS_DASH_SELECTED = "l-line-b-dash-sel";
		public const string LAYER_LINE_FUNICABLE_SELECTED = "l-line-funicable-sel";
		public const string LAYER_LINE_METRO_SELECTED = "l-line-m-sel";
		public const string LAYER_LINE_RAIL_SELECTED = "l-line-r-sel";
		public const string LAYER_LINE_RAIL_DASH_SELECTED = "l-line-r-dash-sel";
		public const string LAYER_LINE_WATER_SELECTED = "l-line-w-sel";
		public const string LAYER_ICON_STATION_SELECTED = "l-i-station-r-sel";
		public const string LAYER_LABEL_STATION_BUS_SELECTED = "l-label-station-b-sel";
		public const string LAYER_LABEL_STATION_FUNICABLE_SELECTED = "l-label-station-funicable-sel";
		public const string LAYER_LABEL_STATION_METRO_SELECTED = "l-label-station-m-sel";
		public const string LAYER_LABEL_STATION_METRO_LAST_SELECTED = "l-label-station-m-last-sel";
		public const string LAYER_LABEL_STATION_METRO_TRANSIT_SELECTED = "l-label-station-m-transit-sel";
		public const string LAYER_LABEL_STATION_RAIL_SELECTED = "l-label-station-r-sel";
		public const string LAYER_LABEL_STATION_RAIL_LAST_SELECTED = "l-label-station-r-last-sel";
		public const string LAYER_STATION_BUS_SELECTED = "l-station-b-sel";
		public const string LAYER_STATION_FUNICABLE_SELECTED = "l-station-funicable-sel";
		public const string LAYER_STATION_METRO_SELECTED = "l-station-m-sel";
		public const string LAYER_STATION_METRO_LAST_SELECTED = "l-station-m-last-sel";
		public const string LAYER_STATION_METRO_TRANSIT_SELECTED = "l-station-m-transit-sel";
		public const string LAYER_STATION_METRO_TRANSIT_2_SELECTED = "l-station-m-transit-2-sel";
		public const string LAYER_STATION_RAIL_SELECTED = "l-station-r-sel";
		public const string LAYER_STATION_RAIL_LAST_SELECTED = "l-station-r-last-sel";
		public const string LAYER_STATION_WATER_SELECTED = "l-station-w-sel";
		/// <summary>
		/// The one layer on SOURCE_STATION_SELECTED, toggled by ShowSelectedStation and
		/// HideSelectedStation.
		/// </summary>
		public const string LAYER_STATION_SELECTED = "l-station-sel";
		/// <summary>
		/// Shown and hidden with the across stations, and gated at MIN_ZOOM + 3 = 13 in
		/// LayerManager's table.
		/// </summary>
		public const string LAYER_STATION_CONNECTIONS = "l-station-cons";
		/// <summary>
		/// Also gated at 13, while its icon layer LAYER_ICON_STATION_SECONDARY needs 14.
		/// </summary>
		public const string LAYER_STATION_SECONDARY = "l-station-sec";
		public const string LAYER_STATION_SECONDARY_SELECTED = "l-station-sec-sel";
		/// <summary>
		/// User location layer on SOURCE_USER_LOCATION; it has no MinZoom, so IsLayerVisible
		/// returns true for it at any zoom of 0 or above.
		/// </summary>
		public const string LAYER_USER_LOCATION = "l-user-location-custom";
	}
}
