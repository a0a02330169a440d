/*
 * Keeps the ordered table of map layers, each tying a layer ID to a source, an optional style and
 * a minimum zoom, and drives an IMapboxMethods object from it. AddLayers awaits the creation of
 * every source the table uses, each starting empty, before passing the whole table to the map, so
 * layers are handed over only after their sources. RemoveLayers hands the same table back. The
 * show and hide methods toggle fixed groups of layer IDs for a selected line, a selected station
 * and the across lines and stations. IsLayerVisible compares a zoom with a layer's MinZoom.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TransportMap.Map;
using TransportMap.Model;

namespace TransportMap.Map
{
	public class LayerManager
	{
		/// <summary>
		/// Set once by the constructor and used for every map call; the constructor does not check
		/// it, so it must be non-null before AddLayers or any show or hide method runs.
		/// </summary>
		private IMapboxMethods Mapbox { get; set; }
		/// <summary>
		/// Getter-only, yet callers can still change the list and each entry's settable MinZoom and
		/// IsVisible, and IsLayerVisible, AddLayers and RemoveLayers read the current contents.
		/// Entries built without a zoom argument keep MinZoom 0. BUS_ZOOM_LEVEL and RAIL_ZOOM_LEVEL
		/// are declared below this initializer, which works because they are compile-time
		/// constants. Example: the bus line layers get MinZoom 14 and the zoom-13 label layers get
		/// MIN_ZOOM + 3 = 13.
		/// </summary>
		public List<LayerParameters> Layers { get; } = new List<LayerParameters>
		{
			new LayerParameters(MapConst.SOURCE_STATION_CONNECTIONS, MapConst.LAYER_STATION_CONNECTIONS, null, MapConst.MIN_ZOOM + 3),
			new LayerParameters(MapConst.SOURCE_STATION_SELECTED, MapConst.LAYER_STATION_SELECTED, null),
			
			new LayerParameters(MapConst.SOURCE_LINES, MapConst.LAYER_LINE_WATER, MapConst.STYLE_WATER),
			new LayerParameters(MapConst.SOURCE_LINES_ACROSS, MapConst.LAYER_LINE_WATER_ACROSS, MapConst.STYLE_WATER),
			
			new LayerParameters(MapConst.SOURCE_LINES, MapConst.LAYER_LINE_BUS, MapConst.STYLE_BUS, LayerManager.BUS_ZOOM_LEVEL),
			new LayerParameters(MapConst.SOURCE_LINES, MapConst.LAYER_LINE_BUS_DASH, MapConst.STYLE_BUS, LayerManager.BUS_ZOOM_LEVEL),
			new LayerParameters(MapConst.SOURCE_LINES_ACROSS, MapConst.LAYER_LINE_BUS_ACROSS, MapConst.STYLE_BUS),
			new LayerParameters(MapConst.SOURCE_LINES_ACROSS, MapConst.LAYER_LINE_BUS_DASH_ACROSS, MapConst.STYLE_BUS),
			
			new LayerParameters(MapConst.SOURCE_LINES, MapConst.LAYER_LINE_RAIL, MapConst.STYLE_RAIL, LayerManager.RAIL_ZOOM_LEVEL),
			new LayerParameters(MapConst.SOURCE_LINES, MapConst.LAYER_LINE_RAIL_DASH, MapConst.STYLE_RAIL, LayerManager.RAIL_ZOOM_LEVEL),
			new LayerParameters(MapConst.SOURCE_LINES_ACROSS, MapConst.LAYER_LINE_RAIL_ACROSS, MapConst.STYLE_RAIL),
			new LayerParameters(MapConst.SOURCE_LINES_ACROSS, MapConst.LAYER_LINE_RAIL_DASH_ACROSS, MapConst.STYLE_RAIL),

			new LayerParameters(MapConst.SOURCE_LINES, MapConst.LAYER_LINE_FUNICABLE, MapConst.STYLE_FUNICABLE),
			new LayerParameters(MapConst.SOURCE_LINES_ACROSS, MapConst.LAYER_LINE_FUNICABLE_ACROSS, MapConst.STYLE_FUNICABLE),

			new LayerParameters(MapConst.SOURCE_LINES, MapConst.LAYER_LINE_METRO, MapConst.STYLE_METRO),
			new LayerParameters(MapConst.SOURCE_LINES_ACROSS, MapConst.LAYER_LINE_METRO_ACROSS, MapConst.STYLE_METRO),

			new LayerParameters(MapConst.SOURCE_LINES, MapConst.LAYER_LINE_LABEL_16, MapConst.STYLE_ZOOM_16, MapConst.MIN_ZOOM + 6),
			new LayerParameters(MapConst.SOURCE_LINES, MapConst.LAYER_LINE_LABEL_15, MapConst.STYLE_ZOOM_15, MapConst.MIN_ZOOM + 5),
			new LayerParameters(MapConst.SOURCE_LINES, MapConst.LAYER_LINE_LABEL_14, MapConst.STYLE_ZOOM_14, MapConst.MIN_ZOOM + 4),
			new LayerParameters(MapConst.SOURCE_LINES, MapConst.LAYER_LINE_LABEL_13, MapConst.STYLE_ZOOM_13, MapConst.MIN_ZOOM + 3),
			new LayerParameters(MapConst.SOURCE_LINES, MapConst.LAYER_LINE_LABEL_12, MapConst.STYLE_ZOOM_12, MapConst.MIN_ZOOM + 2),
			new LayerParameters(MapConst.SOURCE_LINES, MapConst.LAYER_LINE_LABEL_11, MapConst.STYLE_ZOOM_11, MapConst.MIN_ZOOM + 1),

			new LayerParameters(MapConst.SOURCE_STATIONS, MapConst.LAYER_STATION_WATER, MapConst.STYLE_WATER, MapConst.MIN_ZOOM + 1),

			new LayerParameters(MapConst.SOURCE_STATIONS, MapConst.LAYER_STATION_BUS, MapConst.STYLE_BUS, LayerManager.BUS_ZOOM_LEVEL),

			new LayerParameters(MapConst.SOURCE_STATIONS, MapConst.LAYER_STATION_FUNICABLE, MapConst.STYLE_FUNICABLE),

			new LayerParameters(MapConst.SOURCE_STATIONS, MapConst.LAYER_STATION_RAIL, MapConst.STYLE_RAIL, LayerManager.RAIL_ZOOM_LEVEL),
			new LayerParameters(MapConst.SOURCE_STATIONS, MapConst.LAYER_STATION_RAIL_LAST, MapConst.STYLE_RAIL_LAST, LayerManager.RAIL_ZOOM_LEVEL),
			
			new LayerParameters(MapConst.SOURCE_STATIONS, MapConst.LAYER_STATION_METRO, MapConst.STYLE_METRO),
			new LayerParameters(MapConst.SOURCE_STATIONS, MapConst.LAYER_STATION_METRO_TRANSIT, MapConst.STYLE_METRO_TRANSIT),
			new LayerParameters(MapConst.SOURCE_STATIONS, MapConst.LAYER_STATION_METRO_TRANSIT_2, MapConst.STYLE_METRO_TRANSIT),
			new LayerParameters(MapConst.SOURCE_STATIONS, MapConst.LAYER_STATION_METRO_LAST, MapConst.STYLE_METRO_LAST),
			
			new LayerParameters(MapConst.SOURCE_STATION_SECONDARY, MapConst.LAYER_STATION_SECONDARY, null, MapConst.MIN_ZOOM + 3),

			new LayerParameters(MapConst.SOURCE_LINE_SELECTED, MapConst.LAYER_LINE_BUS_SELECTED, MapConst.STYLE_BUS),
			new LayerParameters(MapConst.SOURCE_LINE_SELECTED, MapConst.LAYER_LINE_BUS_DASH_SELECTED, MapConst.STYLE_BUS),
			new LayerParameters(MapConst.SOURCE_LINE_SELECTED, MapConst.LAYER_LINE_FUNICABLE_SELECTED, MapConst.STYLE_FUNICABLE),
			new LayerParameters(MapConst.SOURCE_LINE_SELECTED, MapConst.LAYER_LINE_METRO_SELECTED, MapConst.STYLE_METRO),
			new LayerParameters(MapConst.SOURCE_LINE_SELECTED, MapConst.LAYER_LINE_RAIL_SELECTED, MapConst.STYLE_RAIL),
			new LayerParameters(MapConst.SOURCE_LINE_SELECTED, MapConst.LAYER_LINE_RAIL_DASH_SELECTED, MapConst.STYLE_RAIL),
			new LayerParameters(MapConst.SOURCE_LINE_SELECTED, MapConst.LAYER_LINE_WATER_SELECTED, MapConst.STYLE_WATER),

			new LayerParameters(MapConst.SOURCE_STATIONS, MapConst.LAYER_ICON_STATION, null, MapConst.MIN_ZOOM + 4),
			new LayerParameters(MapConst.SOURCE_STATION_SECONDARY, MapConst.LAYER_ICON_STATION_SECONDARY, null, MapConst.MIN_ZOOM + 4),

			new LayerParameters(MapConst.SOURCE_STATIONS, MapConst.LAYER_LABEL_STATION_BUS, MapConst.STYLE_BUS, MapConst.MIN_ZOOM + 4),
			new LayerParameters(MapConst.SOURCE_STATIONS, MapConst.LAYER_LABEL_STATION_FUNICABLE, MapConst.STYLE_FUNICABLE, MapConst.MIN_ZOOM + 2),
			new LayerParameters(MapConst.SOURCE_STATIONS, MapConst.LAYER_LABEL_STATION_RAIL, MapConst.STYLE_RAIL, MapConst.MIN_ZOOM + 2),
			new LayerParameters(MapConst.SOURCE_STATIONS, MapConst.LAYER_LABEL_STATION_METRO, MapConst.STYLE_METRO, MapConst.MIN_ZOOM + 1),
			new LayerParameters(MapConst.SOURCE_STATIONS, MapConst.LAYER_LABEL_STATION_METRO_TRANSIT, MapConst.STYLE_METRO_TRANSIT),
			new LayerParameters(MapConst.SOURCE_STATIONS, MapConst.LAYER_LABEL_STATION_RAIL_LAST, MapConst.STYLE_RAIL_LAST, MapConst.MIN_ZOOM + 1),
			new LayerParameters(MapConst.SOURCE_STATIONS, MapConst.LAYER_LABEL_STATION_METRO_LAST, MapConst.STYLE_METRO_LAST),

			new LayerParameters(MapConst.SOURCE_LINES_ACROSS, MapConst.LAYER_LINE_LABEL_16_ACROSS, MapConst.STYLE_ZOOM_16, MapConst.MIN_ZOOM + 6),
			new LayerParameters(MapConst.SOURCE_LINES_ACROSS, MapConst.LAYER_LINE_LABEL_15_ACROSS, MapConst.STYLE_ZOOM_15, MapConst.MIN_ZOOM + 5),
			new LayerParameters(MapConst.SOURCE_LINES_ACROSS, MapConst.LAYER_LINE_LABEL_14_ACROSS, MapConst.STYLE_ZOOM_14, MapConst.MIN_ZOOM + 4),
			new LayerParameters(MapConst.SOURCE_LINES_ACROSS, MapConst.LAYER_LINE_LABEL_13_ACROSS, MapConst.STYLE_ZOOM_13, MapConst.MIN_ZOOM + 3),
			new LayerParameters(MapConst.SOURCE_LINES_ACROSS, MapConst.LAYER_LINE_LABEL_12_ACROSS, MapConst.STYLE_ZOOM_12, MapConst.MIN_ZOOM + 2),
			new LayerParameters(MapConst.SOURCE_LINES_ACROSS, MapConst.LAYER_LINE_LABEL_11_ACROSS, MapConst.STYLE_ZOOM_11, MapConst.MIN_ZOOM + 1),

			new LayerParameters(MapConst.SOURCE_LINE_SELECTED, MapConst.LAYER_LINE_LABEL_16_SELECTED, MapConst.STYLE_ZOOM_16, MapConst.MIN_ZOOM + 6),
			new LayerParameters(MapConst.SOURCE_LINE_SELECTED, MapConst.LAYER_LINE_LABEL_15_SELECTED, MapConst.STYLE_ZOOM_15, MapConst.MIN_ZOOM + 5),
			new LayerParameters(MapConst.SOURCE_LINE_SELECTED, MapConst.LAYER_LINE_LABEL_14_SELECTED, MapConst.STYLE_ZOOM_14, MapConst.MIN_ZOOM + 4),
			new LayerParameters(MapConst.SOURCE_LINE_SELECTED, MapConst.LAYER_LINE_LABEL_13_SELECTED, MapConst.STYLE_ZOOM_13, MapConst.MIN_ZOOM + 3),
			new LayerParameters(MapConst.SOURCE_LINE_SELECTED, MapConst.LAYER_LINE_LABEL_12_SELECTED, MapConst.STYLE_ZOOM_12, MapConst.MIN_ZOOM + 2),
			new LayerParameters(MapConst.SOURCE_LINE_SELECTED, MapConst.LAYER_LINE_LABEL_11_SELECTED, MapConst.STYLE_ZOOM_11, MapConst.MIN_ZOOM + 1),

			new LayerParameters(MapConst.SOURCE_LINE_STATIONS_SELECTED, MapConst.LAYER_STATION_WATER_SELECTED, MapConst.STYLE_WATER),
			new LayerParameters(MapConst.SOURCE_LINE_STATIONS_SELECTED, MapConst.LAYER_STATION_BUS_SELECTED, MapConst.STYLE_BUS),
			new LayerParameters(MapConst.SOURCE_LINE_STATIONS_SELECTED, MapConst.LAYER_STATION_FUNICABLE_SELECTED, MapConst.STYLE_FUNICABLE),
			new LayerParameters(MapConst.SOURCE_LINE_STATIONS_SELECTED, MapConst.LAYER_STATION_RAIL_SELECTED, MapConst.STYLE_RAIL),
			new LayerParameters(MapConst.SOURCE_LINE_STATIONS_SELECTED, MapConst.LAYER_STATION_RAIL_LAST_SELECTED, MapConst.STYLE_RAIL_LAST),
			new LayerParameters(MapConst.SOURCE_LINE_STATIONS_SELECTED, MapConst.LAYER_STATION_METRO_SELECTED, MapConst.STYLE_METRO),
			new LayerParameters(MapConst.SOURCE_LINE_STATIONS_SELECTED, MapConst.LAYER_STATION_METRO_TRANSIT_SELECTED, MapConst.STYLE_METRO_TRANSIT),
			new LayerParameters(MapConst.SOURCE_LINE_STATIONS_SELECTED, MapConst.LAYER_STATION_METRO_TRANSIT_2_SELECTED, MapConst.STYLE_METRO_TRANSIT),
			new LayerParameters(MapConst.SOURCE_LINE_STATIONS_SELECTED, MapConst.LAYER_STATION_METRO_LAST_SELECTED, MapConst.STYLE_METRO_LAST),

			new LayerParameters(MapConst.SOURCE_LINE_STATIONS_SELECTED, MapConst.LAYER_LABEL_STATION_BUS_SELECTED, MapConst.STYLE_BUS),
			new LayerParameters(MapConst.SOURCE_LINE_STATIONS_SELECTED, MapConst.LAYER_LABEL_STATION_FUNICABLE_SELECTED, MapConst.STYLE_FUNICABLE),
			new LayerParameters(MapConst.SOURCE_LINE_STATIONS_SELECTED, MapConst.LAYER_LABEL_STATION_RAIL_SELECTED, MapConst.STYLE_RAIL),
			new LayerParameters(MapConst.SOURCE_LINE_STATIONS_SELECTED, MapConst.LAYER_LABEL_STATION_METRO_SELECTED, MapConst.STYLE_METRO),
			new LayerParameters(MapConst.SOURCE_LINE_STATIONS_SELECTED, MapConst.LAYER_LABEL_STATION_METRO_TRANSIT_SELECTED, MapConst.STYLE_METRO_TRANSIT),
			new LayerParameters(MapConst.SOURCE_LINE_STATIONS_SELECTED, MapConst.LAYER_LABEL_STATION_RAIL_LAST_SELECTED, MapConst.STYLE_RAIL_LAST),
			new LayerParameters(MapConst.SOURCE_LINE_STATIONS_SELECTED, MapConst.LAYER_LABEL_STATION_METRO_LAST_SELECTED, MapConst.STYLE_METRO_LAST),
			new LayerParameters(MapConst.SOURCE_LINE_STATIONS_SELECTED, MapConst.LAYER_ICON_STATION_SELECTED, null, MapConst.MIN_ZOOM + 4),
			
			new LayerParameters(MapConst.SOURCE_LINE_STATIONS_SECONDARY_SELECTED, MapConst.LAYER_STATION_SECONDARY_SELECTED, null, MapConst.MIN_ZOOM + 3),
			new LayerParameters(MapConst.SOURCE_LINE_STATIONS_SECONDARY_SELECTED, MapConst.LAYER_ICON_STATION_SECONDARY_SELECTED, null, MapConst.MIN_ZOOM + 4),

			new LayerParameters(MapConst.SOURCE_STATIONS_ACROSS, MapConst.LAYER_STATION_ACROSS, null),
			new LayerParameters(MapConst.SOURCE_STATIONS_ACROSS, MapConst.LAYER_LABEL_STATION_AB, null),
			new LayerParameters(MapConst.SOURCE_STATIONS_ACROSS, MapConst.LAYER_LABEL_STATION_ACROSS, MapConst.STYLE_DEFAULT),
			new LayerParameters(MapConst.SOURCE_STATIONS_ACROSS, MapConst.LAYER_LABEL_STATION_RAIL_LAST_ACROSS, MapConst.STYLE_RAIL_LAST),
			new LayerParameters(MapConst.SOURCE_STATIONS_ACROSS, MapConst.LAYER_LABEL_STATION_METRO_LAST_ACROSS, MapConst.STYLE_METRO_LAST),
			
			new LayerParameters(MapConst.SOURCE_USER_LOCATION, MapConst.LAYER_USER_LOCATION, null)
		};
		/// <summary>
		/// MinZoom shared by the bus line, bus dash and bus station layers on the main sources:
		/// MIN_ZOOM + 4 = 14, so IsLayerVisible(LAYER_LINE_BUS, 13.9) is false and at 14 it is
		/// true. The across and selected bus layers are built without it and keep MinZoom 0.
		/// </summary>
		public const double BUS_ZOOM_LEVEL = MapConst.MIN_ZOOM+4;
		/// <summary>
		/// MIN_ZOOM + 1 = 11, shared by the rail line, rail dash, rail station and last rail
		/// station layers on the main sources; IsLayerVisible returns false for them at zoom 10.5.
		/// </summary>
		public const double RAIL_ZOOM_LEVEL = MapConst.MIN_ZOOM+1;

		/// <summary>
		/// Only stores the map object; no map call happens until AddLayers or another method runs.
		/// </summary>
		public LayerManager(IMapboxMethods mapbox)
		{ 
			Mapbox = mapbox;
		}

		/// <summary>
		/// Looks up the table entry with this ID and returns zoom &gt;= MinZoom, so the threshold
		/// itself counts as visible. An ID not in the table, including null, gives true, as does
		/// any zoom of 0 or above for entries built without a zoom argument. The IsVisible flag is
		/// not consulted. Example: LAYER_LINE_LABEL_15 has MinZoom 15, so 14.99 gives false and
		/// 15.0 gives true.
		/// </summary>
		public bool IsLayerVisible(string layerID, double zoom) 
		{
			// List.Find scans in order and returns the first match, comparing IDs with ordinal,
			// case-sensitive string equality; if an ID were listed twice, only the first entry's
			// MinZoom would count.
			var layer = Layers.Find(x => x.LayerID == layerID);
			if (layer != null)
				return zoom >= layer.MinZoom;
			return true;
		}

		/// <summary>
		/// Each of the eleven source IDs referenced in Layers is created here, three as line
		/// sources and eight as point sources, and all start with no features. Every call is
		/// awaited in turn, so all sources exist before Mapbox.AddLayers receives the table; adding
		/// a layer with a new SourceID means adding its source here too.
		/// </summary>
		public async Task AddLayers()
		{
			// Each source gets its own new empty list rather than a shared one.
			await Mapbox.SetLineFeatureSource(new List<TLineFeature>(), MapConst.SOURCE_LINES);
			await Mapbox.SetLineFeatureSource(new List<TLineFeature>(), MapConst.SOURCE_LINES_ACROSS);
			await Mapbox.SetLineFeatureSource(new List<TLineFeature>(), MapConst.SOURCE_LINE_SELECTED);

			await Mapbox.SetPointFeatureSource(new List<TPointFeature>(), MapConst.SOURCE_STATION_CONNECTIONS, false);
			await Mapbox.SetPointFeatureSource(new List<TPointFeature>(), MapConst.SOURCE_STATION_SECONDARY, false);
			await Mapbox.SetPointFeatureSource(new List<TPointFeature>(), MapConst.SOURCE_STATIONS_ACROSS, false);
			await Mapbox.SetPointFeatureSource(new List<TPointFeature>(), MapConst.SOURCE_STATIONS, false);
			await Mapbox.SetPointFeatureSource(new List<TPointFeature>(), MapConst.SOURCE_LINE_STATIONS_SELECTED, false);

			await Mapbox.SetPointFeatureSource(new List<TPointFeature>(), MapConst.SOURCE_LINE_STATIONS_SECONDARY_SELECTED, false);
			await Mapbox.SetPointFeatureSource(new List<TPointFeature>(), MapConst.SOURCE_STATION_SELECTED, false);

			await Mapbox.SetPointFeatureSource(new List<TPointFeature>(), MapConst.SOURCE_USER_LOCATION, false);

			// Runs only after every source above has been awaited and passes the full table in one
			// call.
			Mapbox.AddLayers(Layers);
		}

		/// <summary>
		/// Hands over the same table that AddLayers added; the sources AddLayers created are not
		/// touched here.
		/// </summary>
		public void RemoveLayers() 
		{
			Mapbox.RemoveLayers(Layers);
		}

		/// <summary>
		/// Shows every layer fed by the three selected-line sources: seven line layers and six
		/// zoom-banded labels from SOURCE_LINE_SELECTED, seventeen station, label and icon layers
		/// from SOURCE_LINE_STATIONS_SELECTED and both layers from
		/// SOURCE_LINE_STATIONS_SECONDARY_SELECTED, 32 IDs in all.
		/// </summary>
		public void ShowSelectedLine() 
		{
			Mapbox.ShowLayers(new []{
				MapConst.LAYER_LINE_BUS_SELECTED, MapConst.LAYER_LINE_BUS_DASH_SELECTED,
				MapConst.LAYER_LINE_FUNICABLE_SELECTED, MapConst.LAYER_LINE_METRO_SELECTED,
				MapConst.LAYER_LINE_RAIL_SELECTED, MapConst.LAYER_LINE_RAIL_DASH_SELECTED,
				MapConst.LAYER_LINE_WATER_SELECTED,
				MapConst.LAYER_ICON_STATION_SELECTED,
				MapConst.LAYER_STATION_WATER_SELECTED, MapConst.LAYER_STATION_BUS_SELECTED,
				MapConst.LAYER_STATION_FUNICABLE_SELECTED, MapConst.LAYER_STATION_RAIL_SELECTED,
				MapConst.LAYER_STATION_RAIL_LAST_SELECTED, MapConst.LAYER_STATION_METRO_SELECTED,
				MapConst.LAYER_STATION_METRO_TRANSIT_SELECTED, MapConst.LAYER_STATION_METRO_TRANSIT_2_SELECTED,
				MapConst.LAYER_STATION_METRO_LAST_SELECTED, MapConst.LAYER_LABEL_STATION_BUS_SELECTED,
				MapConst.LAYER_LABEL_STATION_FUNICABLE_SELECTED, MapConst.LAYER_LABEL_STATION_RAIL_SELECTED,
				MapConst.LAYER_LABEL_STATION_METRO_SELECTED, MapConst.LAYER_LABEL_STATION_METRO_TRANSIT_SELECTED,
				MapConst.LAYER_LABEL_STATION_RAIL_LAST_SELECTED, MapConst.LAYER_LABEL_STATION_METRO_LAST_SELECTED,
				MapConst.LAYER_STATION_SECONDARY_SELECTED, MapConst.LAYER_ICON_STATION_SECONDARY_SELECTED,
				MapConst.LAYER_LINE_LABEL_11_SELECTED,
				MapConst.LAYER_LINE_LABEL_12_SELECTED, MapConst.LAYER_LINE_LABEL_13_SELECTED, MapConst.LAYER_LINE_LABEL_14_SELECTED,
				MapConst.LAYER_LINE_LABEL_15_SELECTED, MapConst.LAYER_LINE_LABEL_16_SELECTED
			});
		}

		/// <summary>
		/// Toggles the single layer on SOURCE_STATION_SELECTED; HideSelectedStation undoes it.
		/// </summary>
		public void ShowSelectedStation() 
		{
			Mapbox.ShowLayers(new []
			{
				MapConst.LAYER_STATION_SELECTED
			});
		}

		/// <summary>
		/// Hides the same 32 IDs that ShowSelectedLine shows, listed in another order; a
		/// selected-line layer added to one list must be added to the other, or it stays shown or
		/// hidden. LAYER_STATION_SECONDARY_SELECTED is also toggled by ShowStationsAcross and
		/// RemoveStationsAcross, so calling those changes it as well.
		/// </summary>
		public void HideSelectedLine() 
		{
			Mapbox.HideLayers(new []{
				MapConst.LAYER_LINE_BUS_SELECTED, MapConst.LAYER_LINE_BUS_DASH_SELECTED,
				MapConst.LAYER_LINE_FUNICABLE_SELECTED, MapConst.LAYER_LINE_METRO_SELECTED,
				MapConst.LAYER_LINE_RAIL_SELECTED, MapConst.LAYER_LINE_RAIL_DASH_SELECTED,
				MapConst.LAYER_LINE_WATER_SELECTED,
				MapConst.LAYER_ICON_STATION_SELECTED,
				MapConst.LAYER_LABEL_STATION_BUS_SELECTED, MapConst.LAYER_LABEL_STATION_FUNICABLE_SELECTED,
				MapConst.LAYER_LABEL_STATION_METRO_SELECTED, MapConst.LAYER_LABEL_STATION_METRO_LAST_SELECTED,
				MapConst.LAYER_LABEL_STATION_METRO_TRANSIT_SELECTED, MapConst.LAYER_LABEL_STATION_RAIL_SELECTED,
				MapConst.LAYER_LABEL_STATION_RAIL_LAST_SELECTED, MapConst.LAYER_STATION_BUS_SELECTED,
				MapConst.LAYER_STATION_FUNICABLE_SELECTED, MapConst.LAYER_STATION_METRO_SELECTED,
				MapConst.LAYER_STATION_METRO_LAST_SELECTED, MapConst.LAYER_STATION_METRO_TRANSIT_SELECTED,
				MapConst.LAYER_STATION_METRO_TRANSIT_2_SELECTED, MapConst.LAYER_STATION_RAIL_SELECTED,
				MapConst.LAYER_STATION_RAIL_LAST_SELECTED, MapConst.LAYER_STATION_WATER_SELECTED,
				MapConst.LAYER_STATION_SECONDARY_SELECTED, MapConst.LAYER_ICON_STATION_SECONDARY_SELECTED,
				MapConst.LAYER_LINE_LABEL_11_SELECTED,
				MapConst.LAYER_LINE_LABEL_12_SELECTED, MapConst.LAYER_LINE_LABEL_13_SELECTED, MapConst.LAYER_LINE_LABEL_14_SELECTED,
				MapConst.LAYER_LINE_LABEL_15_SELECTED, MapConst.LAYER_LINE_LABEL_16_SELECTED
			});
		}

		/// <summary>
		/// Counterpart of ShowSelectedStation, hiding the same one layer.
		/// </summary>
		public void HideSelectedStation()
		{
			Mapbox.HideLayers(new []
			{
				MapConst.LAYER_STATION_SELECTED
			});
		}

		/// <summary>
		/// Shows twelve layers from SOURCE_LINES_ACROSS: the water, bus, bus dash, rail, rail dash
		/// and metro line layers plus the six label layers for zooms 11 to 16.
		/// </summary>
		public void ShowLinesAcross() 
		{
			Mapbox.ShowLayers(new []
			{
				MapConst.LAYER_LINE_WATER_ACROSS, MapConst.LAYER_LINE_BUS_ACROSS,
				MapConst.LAYER_LINE_BUS_DASH_ACROSS, MapConst.LAYER_LINE_RAIL_ACROSS,
				MapConst.LAYER_LINE_RAIL_DASH_ACROSS, MapConst.LAYER_LINE_METRO_ACROSS,
				MapConst.LAYER_LINE_LABEL_11_ACROSS,
				MapConst.LAYER_LINE_LABEL_12_ACROSS, MapConst.LAYER_LINE_LABEL_13_ACROSS, MapConst.LAYER_LINE_LABEL_14_ACROSS,
				MapConst.LAYER_LINE_LABEL_15_ACROSS, MapConst.LAYER_LINE_LABEL_16_ACROSS
			});
		}
		/// <summary>
		/// Shows nine layers spread over four sources: all five on SOURCE_STATIONS_ACROSS, both on
		/// SOURCE_STATION_SECONDARY, the connections layer, and LAYER_STATION_SECONDARY_SELECTED
		/// from the selected-line secondary source. RemoveStationsAcross hides the same nine IDs in
		/// the same order.
		/// </summary>
		public void ShowStationsAcross() 
		{
			Mapbox.ShowLayers(new []
			{
				MapConst.LAYER_STATION_CONNECTIONS, MapConst.LAYER_STATION_SECONDARY,
				MapConst.LAYER_STATION_SECONDARY_SELECTED, MapConst.LAYER_STATION_ACROSS,
				MapConst.LAYER_ICON_STATION_SECONDARY, MapConst.LAYER_LABEL_STATION_AB,
				MapConst.LAYER_LABEL_STATION_ACROSS, MapConst.LAYER_LABEL_STATION_RAIL_LAST_ACROSS,
				MapConst.LAYER_LABEL_STATION_METRO_LAST_ACROSS
			});
		}

		/// <summary>
		/// Calls HideLayers, not RemoveLayers, on the nine IDs ShowStationsAcross shows, so the
		/// table and the sources are left as they are.
		/// </summary>
		public void RemoveStationsAcross() 
		{
			Mapbox.HideLayers(new string[]
			{
				MapConst.LAYER_STATION_CONNECTIONS, MapConst.LAYER_STATION_SECONDARY,
				MapConst.LAYER_STATION_SECONDARY_SELECTED, MapConst.LAYER_STATION_ACROSS,
				MapConst.LAYER_ICON_STATION_SECONDARY, MapConst.LAYER_LABEL_STATION_AB,
				MapConst.LAYER_LABEL_STATION_ACROSS, MapConst.LAYER_LABEL_STATION_RAIL_LAST_ACROSS,
				MapConst.LAYER_LABEL_STATION_METRO_LAST_ACROSS
			});
		}
	}
}
