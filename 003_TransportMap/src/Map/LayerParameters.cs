/*
 * Describes one map layer for LayerManager: its source, layer ID, optional style ID and minimum
 * zoom, with IsVisible starting true.
 */
namespace TransportMap.Map
{
	public class LayerParameters
	{
		public string BelowLayerID { get; }
		public bool IsVisible { get; set; } = true;
		public string LayerID { get; }
		public double MinZoom { get; set; }
		public string SourceID { get; }
		public string StyleID { get; }

		/// <summary>
		/// MinZoom is left at 0 here.
		/// </summary>
		public LayerParameters(string sourceID, string layerID, string styleID) {
			LayerID = layerID;
			SourceID = sourceID;
			StyleID = styleID;
		}

		public LayerParameters(string sourceID, string layerID, string styleID, double minZoom) {
			LayerID = layerID;
			MinZoom = minZoom;
			SourceID = sourceID;
			StyleID = styleID;
		}
	}
}
