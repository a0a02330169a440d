/*
 * Plain data holder for what a map tap hit: its coordinates, line and station IDs, a priority,
 * names and label data. It has no behaviour of its own.
 */
namespace TransportMap
{
    public class ClickResult
    {
        public double Lat { get; set; }
        public double Lon { get; set; }
        public int LineID { get; set; }
        public int Priority { get; set; }
        public int StationID { get; set; }
        public string LineName { get; set; }
        public string LinesAcrossID { get; set; }
        public string FeatureType { get; set; }
        public string LabelName { get; set; }
        public string LabelZoom { get; set; }
    }
}
