/*
 * Turns transport data read from App.Database into map features: TPointFeature points for stations
 * and station groups, and TLineFeature polylines for line segments, each carrying string
 * attributes such as STYLE, LINEID and ICONNAME. The station methods read the stations, the line
 * colour table and the line-end list, then pick a style from the transport type and from whether
 * the station is a line end. The line methods take one of two routes. One joins station pairs into
 * continuous paths in GetLineFeaturesFromPairs. The other, used for a way with both end stations,
 * finds the station sequence with a breadth-first search through Solve and Graph. The class has no
 * fields, so each async method works only on what it reads from the database during that call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TransportMap.Model;
using TransportMap.Utils;
using Xamarin.Forms;

namespace TransportMap.Data
{
    public class FeatureProvider
    {
        /// <summary>
        /// Builds the point for one station, with the letter as AB and the given line id as LINEID.
        /// ABCOLOR is added only when topLineID parses to a positive number, and that number must
        /// then be a key in the colour table or the lookup throws KeyNotFoundException.
        /// </summary>
        public async Task<TPointFeature> GetStationFeatureAsync(TransportStation station, char letter, string topLineID)
        {
            Dictionary<int, string> colors = await App.Database.GetColorsAsync(false);
            List<TransportStation> lastStations = await App.Database.GetLastStationsAsync();
            var point = new TPointFeature(station.StationID, station.Lon, station.Lat);
            // STYLE is added first so that the line-end cases below can overwrite it through the
            // indexer; calling Add a second time would throw on the duplicate key.
            point.Attributes.Add("STYLE", "st-default");
            var transportType = station.GetTransportType();
            // Membership uses TransportStation's equality. A bus, ferry or other station type
            // keeps st-default even when it is a line end.
            if (lastStations.Contains(station))
            {
                switch (transportType)
                {
                    case TransportType.Metro:
                        point.Attributes["STYLE"] = "st-m-last"; //Line end on metro
                        break;
                    case TransportType.Tram:
                    case TransportType.Train:
                        point.Attributes["STYLE"] = "st-r-last"; //Line end (not metro or bus)
                        break;                    
                }
            }

            if (int.TryParse(topLineID, out var parsedTopLineID))
            {
                if (parsedTopLineID > 0)
                {
                    // ABCOLOR is white when the counter colour of the line's hex colour equals
                    // Color.White, and black for any other result.
                    point.Attributes.Add("ABCOLOR", Util.GetCounterColor(Color.FromHex(colors[parsedTopLineID])) == Color.White ? "white" : "black");
                }
            }

            point.Attributes.Add("STATIONID", station.StationID.ToString()); //ID of the station 
            // Commas become spaces, so "Main Square, North" becomes "Main Square  North" with two
            // spaces.
            point.Attributes.Add("STATIONNAME", station.Name.Replace(",", " ")); //Name of the station 
            point.Attributes.Add("AB", letter.ToString()); 
            point.Attributes.Add("LINEID", topLineID);                                                                   
            point.Attributes.Add("TYPE", "station");
            point.Attributes.Add("ICONANCH", Direction.GetDirection(station.NameShiftAngle));
            return point;
        }

        /// <summary>
        /// The icon name is built from the transport type's enum number and the contrast colour.
        /// Any colour other than exactly Color.White selects the black variant; for example, a type
        /// with value 3 on white gives ic_transport_3_white_8dp.
        /// </summary>
        private string GetTransportIcon(TransportType type, Color color)
        {
            if (color == Color.White)
                return $"ic_transport_{(int)type}_white_8dp";
            return $"ic_transport_{(int)type}_black_8dp";
        }

        //Get List of TPointFeature with station coordinates for a given line or if lineID equals -1 get list for all lines with fixed Style
        public async Task<List<TPointFeature>> GetStationFeaturesAsync(int lineID = -1,int mainStationID = -1)
        {
            // With a positive mainStationID the candidates are that station's children (stations
            // whose ParentID matches it); otherwise they are the main stations. A lineID of -1
            // keeps every candidate. Duplicates are removed at the end with Distinct, which relies
            // on TPointFeature's Equals and GetHashCode.
            List<TPointFeature> result = new List<TPointFeature>();
            List<TransportStation> stations;
            if (mainStationID>0)
            {
               stations = (await App.Database.GetStationsAsync(false)).FindAll(x => x.ParentID == mainStationID);
            }
            else
            {
                stations = await App.Database.GetMainStationsAsync();
            }
            Dictionary<int, string> colors = await App.Database.GetColorsAsync(false);
            List<TransportStation> lastStations = await App.Database.GetLastStationsAsync();
            foreach (TransportStation station in stations)
            {
                string sLineID = lineID.ToString();
                bool isLastStation = lastStations.Contains(station);
                // The first line ID becomes LINEID and the last becomes LINEIDSEC; a station with
                // no lines gets line 0 and a small style.
                int lineCount = station.GetLinesAcrossIDs().Count();
                // The line filter compares text, so a lineID of 5 matches the entry "5" but not
                // "05".
                if (lineID == -1 || station.GetLinesAcrossIDs().Contains(sLineID))
                {
                    var point = new TPointFeature(station.StationID, station.Lon, station.Lat);
                    point.Attributes.Add("STATIONID", station.StationID.ToString()); //ID of the station 
                    point.Attributes.Add("STATIONNAME", station.Name); //Name of the station 
                    point.Attributes.Add("TYPE", "station");
                    point.Attributes.Add("LINEID", lineCount > 0 ? station.GetLinesAcrossIDs()[0] : "0");
                    // The first matching branch sets the style. A non-main station is always
                    // st-sec; after that come metro line ends, then tram or train line ends, then
                    // the small per-type styles. A main station of any other type, such as metro,
                    // with two or more lines falls through to st-m-transit.
                    if (station.Main != 1)//Additional station
                    {
                        point.Attributes.Add("STYLE", "st-sec"); //Smaller white station
                    }
                    else if (isLastStation && station.GetTransportType() == TransportType.Metro)
                    {
                        point.Attributes.Add("STYLE", "st-m-last"); //Line end on metro
                    }
                    else if (isLastStation && (station.GetTransportType() == TransportType.Tram || station.GetTransportType() == TransportType.Train))
                    {
                        point.Attributes.Add("STYLE", "st-r-last"); //Line end (not metro or bus)
                    }
                    else if (station.GetTransportType() == TransportType.Bus || station.GetTransportType() == TransportType.Ferry || station.GetTransportType() == TransportType.River || station.GetTransportType() == TransportType.Train || station.GetTransportType() == TransportType.Tram || lineCount <= 1)
                    {                       
                        switch (station.GetTransportType())
                        {
                            case TransportType.Bus:
                                point.Attributes.Add("STYLE", "st-b"); //Bus station small
                                break;
                            case TransportType.Tram:
                            case TransportType.Train:
                                point.Attributes.Add("STYLE", "st-r"); //Train (Rail) station small                            
                                break;
                            case TransportType.Ferry:
                            case TransportType.River:
                                point.Attributes.Add("STYLE", "st-w"); //Water small station
                                break;
                            case TransportType.Funicular:
                            case TransportType.CableCar:
                                point.Attributes.Add("STYLE", "st-funicable"); 
                                break;
                            default:
                                point.Attributes.Add("STYLE", "st-m"); //Metro station small
                                break;
                        }
                    }
                    else
                    {
                        point.Attributes.Add("STYLE", "st-m-transit"); // transit (where lines overlap)
                        point.Attributes.Add("LINEIDSEC", station.GetLinesAcrossIDs()[lineCount-1]);
                    }

                    int topLineID;
                    // Icons go to non-main stations and to main stations that are not metro, so
                    // main metro stations get none. A LINEID of "0" fails the topLineID > 0 test,
                    // so stations with no lines get no icon either; a positive id that is missing
                    // from the colour table throws.
                    if (station.Main != 1 || station.GetTransportType() != TransportType.Metro)
                    {
                        if (int.TryParse(point.Attributes["LINEID"], out topLineID) && topLineID > 0)
                        {                            
                            var color = Util.GetCounterColor(Color.FromHex(colors[topLineID]));
                            var icon = GetTransportIcon(station.GetTransportType(), color);
                            point.Attributes.Add("ICONNAME", icon); //Ico to draw
                        }
                    }
                    point.Attributes.Add("ICONANCH", Direction.GetDirection(station.NameShiftAngle));

                    result.Add(point);
                }
            }
            return result.Distinct().ToList();
        }

        /// <summary>
        /// Builds one point for a station group, placed at the centre of its child stations'
        /// bounding box. LINEID is the main station's first line id, or 0 when it has no lines or
        /// that id does not parse. Two radii, for zoom 13 and zoom 16, come from the distance to
        /// the farthest child.
        /// </summary>
        public async Task<TPointFeature> GetStationConnectionFeaturesAsync(TransportStation mainStation)
        {
            List<TransportStation> stations = await App.Database.GetStationsAsync(false);
            var lineids = mainStation.GetLinesAcrossIDs();
            int lineID;
            if (lineids.Length == 0 || !int.TryParse(lineids[0], out lineID))
            { 
                lineID = 0;            
            }
         
            List<TransportStation> subStations = stations.FindAll(x => x.ParentID == mainStation.StationID);
         
            //Calculate the center of the substations of station
            List<double> Lats = new List<double>();
            List<double> Lons = new List<double>();
            foreach (TransportStation station in subStations)
            {
                Lats.Add(station.Lat);
                Lons.Add(station.Lon);
            }
            // This is the centre of the bounding box, not the mean; a station with no children is
            // its own centre.
            double midLat = Lats.Count > 0 ? (Lats.Max() + Lats.Min()) / 2 : mainStation.Lat;
            double midLon = Lons.Count > 0 ? (Lons.Max() + Lons.Min()) / 2 : mainStation.Lon;
            //Order substation by distance from center, nearest first:
            subStations = subStations.OrderBy(x => WebMercator.GetDistance(midLat, midLon, x.Lat, x.Lon)).ToList();
            double sr1 = 0;
            double sr2 = 0;
            // After the ascending sort, Last() is the farthest child, so both radii reach every
            // child. With no children both radii stay 0.
            if (subStations.Count > 0)
            {
                // ScaleDistanceToZoom divides by 65536, which is 2^16, so at zoom 16 the distance
                // is unchanged and at zoom 13 it is one eighth. A farthest distance of 800 gives
                // STATIONRADIUS1 = 100 and STATIONRADIUS2 = 800.
                sr1 = FeatureProvider.ScaleDistanceToZoom(WebMercator.GetDistance(midLat, midLon, subStations.Last().Lat, subStations.Last().Lon),13);
                sr2 = FeatureProvider.ScaleDistanceToZoom(WebMercator.GetDistance(midLat, midLon, subStations.Last().Lat, subStations.Last().Lon),16);
            }
            var point = new TPointFeature(mainStation.StationID,midLon,midLat);
            point.Attributes.Add("STATIONID", mainStation.StationID.ToString()); //ID of the station 
            point.Attributes.Add("LINEID", lineID.ToString());
            // double.ToString uses the current culture, so the decimal separator in these two
            // attributes follows it.
            point.Attributes.Add("STATIONRADIUS1", sr1.ToString());
            point.Attributes.Add("STATIONRADIUS2", sr2.ToString());
            return point;            
        }

        /// <summary>
        /// A pair equal to one already kept is dropped. When filterLineID is not -1, pairs of other
        /// lines are dropped as well. The remaining pairs keep their database order for joining.
        /// </summary>
        public static async Task<List<TLineFeature>> GetLineFeaturesAsync(int filterLineID = -1)
        {
            List<TransportPairWithLine> pairs = await App.Database.GetPairsAsync(false);
            List<TransportPairWithLine> unique_pairs = new List<TransportPairWithLine>();
            //Get Unique pairs
            foreach (TransportPairWithLine p in pairs)
            {
                if (!unique_pairs.Contains(p))
                {
                    if (filterLineID == -1 || p.LineID == filterLineID)
                        unique_pairs.Add(p);
                }
            }
            // Order matters here: GetLineFeaturesFromPairs extends a path only with a pair that
            // touches one of its current ends, so pairs that arrive in unbroken sequence produce
            // fewer, longer features.
            return GetLineFeaturesFromPairs(unique_pairs);
        }
        // Lines across stations
        public async Task<List<TLineFeature>> GetLineFeaturesAcrossAsync(IList<TransportWay> ways)
        {
            // Each way is handled on its own and the results are concatenated. When both end
            // stations are set, each line id of the way that parses and names an existing line
            // yields one polyline along the shortest station sequence from StationA to StationB
            // over that line's pairs. Otherwise all pairs of the way's lines are joined into
            // paths.
            var result = new List<TLineFeature>();

            foreach (TransportWay way in ways)
            {
                List<TransportLine> lines = await App.Database.GetLinesAsync(false);
                List<TransportPairWithLine> pairs = await App.Database.GetPairsAsync(false);
                string[] lineIDs = way.GetLinesAcrossIDs();

                List<double> Lats; 
                List<double> Lons;

                
                if (way.StationA != null && way.StationB != null) // station pair
                {
                    foreach (string id in lineIDs)
                    {
                        if (int.TryParse(id, out var lineID))
                        {
                            var l = (await App.Database.GetLinesAsync(false)).Find(x => x.ID == lineID);
                            if (l != null)
                            {
                                // The graph is built only from this line's de-duplicated pairs, so
                                // the route cannot switch to another line.
                                var pairsToUse = new List<TransportPairWithLine>();
                                foreach (TransportPairWithLine p in pairs)
                                {
                                    if (!pairsToUse.Contains(p) && p.LineID == lineID)
                                    {
                                        pairsToUse.Add(p);
                                    }
                                }

                                // Correct order of stations
                                Lats = new List<double>();
                                Lons = new List<double>();
                                // Anything thrown in this block is written to the console, and
                                // only this line's polyline is skipped. An example is the
                                // KeyNotFoundException raised when StationA is not among the pairs
                                // or StationB cannot be reached from it.
                                try
                                {
                                    string St_Style = string.Empty; 

                                    
                                    // Solve runs the breadth-first search from StationA once.
                                    // Invoking the result with StationB walks back and returns the
                                    // ids from A to B; for example, pairs (A,X), (X,B) and (A,Y)
                                    // give A, X, B.
                                    var stationIds= Solve(pairsToUse, way).Invoke(way.StationB.StationID);

                                    //Getting the actual coordinates in the CORRECT order.
                                    Dictionary<int, Tuple<double, double>> stationCoordinates = new Dictionary<int, Tuple<double, double>>();

                                    // add all coordinates to dictionary
                                    foreach (TransportPairWithLine pair in pairsToUse)
                                    {
                                        if (lineID == -1)
                                        {
                                            lineID = pair.LineID;
                                        }

                                        // A station's coordinates come from the first pair that
                                        // mentions it; later pairs with the same id are not
                                        // compared.
                                        if (!stationCoordinates.ContainsKey(pair.StationIDA))
                                        {
                                            stationCoordinates.Add(pair.StationIDA, Tuple.Create(pair.LatA, pair.LonA));
                                        }

                                        if (!stationCoordinates.ContainsKey(pair.StationIDB))
                                        {
                                            stationCoordinates.Add(pair.StationIDB, Tuple.Create(pair.LatB, pair.LonB));
                                        }
                                    }

                                    // Every id on the path is a vertex built from these same
                                    // pairs, so each lookup here finds its key.
                                    foreach (var stationId in stationIds)
                                    {
                                        Lons.Add(stationCoordinates[stationId].Item2);
                                        Lats.Add(stationCoordinates[stationId].Item1);
                                    }

                                    // This switch has no funicular or cable-car case, so those
                                    // lines get st-m here, while GetLineFeaturesFromPairs gives
                                    // them st-funicable.
                                    switch (l.GetTransportType())
                                    {
                                        case TransportType.Bus:
                                            St_Style = "st-b"; //Bus 
                                            break;
                                        case TransportType.Tram:
                                        case TransportType.Train:
                                            St_Style = "st-r"; //Train (Rail)
                                            break;
                                        case TransportType.Ferry:
                                        case TransportType.River:
                                            St_Style = "st-w"; //Boat (Water level)
                                            break;
                                        default:
                                            St_Style = "st-m"; //Metro
                                            break;
                                    }
                                    result.Add(TLineFeature.CreatePolyline(lineID, Lons.ToArray(), Lats.ToArray(), St_Style));
                                }
                                catch (Exception ex)
                                {
                                    System.Console.WriteLine(ex.Message);
                                }
                            }
                        }
                    }
                }
                else
                {

                    // All pairs that belong to the lines of the way.
                    var pairsToUse = new List<TransportPairWithLine>();
                    foreach (TransportPairWithLine p in pairs)
                    {
                        if (!pairsToUse.Contains(p))
                        {
                            if (lineIDs.Contains(p.LineID.ToString()))
                            {
                                pairsToUse.Add(p);
                            }
                        }
                    }

                    result.AddRange(GetLineFeaturesFromPairs(pairsToUse));
                }
            }

            return result;
        }

        /// <summary>
        /// Builds an undirected graph whose vertices are the distinct station ids in first-seen
        /// order and whose edges are the pairs, then runs the search from way.StationA and returns
        /// the path function. StationA must appear in the pairs, or building the search throws
        /// KeyNotFoundException.
        /// </summary>
        public Func<int, IEnumerable<int>> Solve (List<TransportPairWithLine> pairs, TransportWay way)
        {
            var stationIDs = new List<int>();
            foreach (TransportPairWithLine pair in pairs)
            {
                if (!stationIDs.Contains(pair.StationIDA))
                {
                    stationIDs.Add(pair.StationIDA);
                }

                if (!stationIDs.Contains(pair.StationIDB))
                {
                    stationIDs.Add(pair.StationIDB);
                }
            }

            var vertices = stationIDs.ToArray();

            Tuple<int, int>[] edges = new Tuple<int, int>[pairs.Count];

            for (int i = 0; i < pairs.Count; i++)
            {
                edges[i] = Tuple.Create(pairs[i].StationIDA, pairs[i].StationIDB);
            }

            Graph<int> graph = new Graph<int>(vertices, edges);

            var shortestPathFunction = graph.ShortestPathFunction(graph, way.StationA.StationID);
            return shortestPathFunction;
        }
        
        /// <summary>
        /// Join the transports into paths to create one TLineFeature with nodes
        /// </summary>
        /// <param name="pairs"></param>
        /// <returns></returns>
        private static List<TLineFeature> GetLineFeaturesFromPairs(List<TransportPairWithLine> pairs)
        {
            // Walks the pairs once, growing one coordinate path at a time and emitting a
            // TLineFeature whenever splitLine is true. Between pairs it keeps the current line,
            // both end station ids, and the previous pair's label name, minimum zoom and label
            // visibility. A path stays whole only while consecutive pairs share all of these and
            // each new pair touches one of its ends.
            var result = new List<TLineFeature>();

            bool lastShowLabel = false;

            TransportType pairType = TransportType.Bus;
            int lineID = 0;
            int lastStationID = 0;
            int firstStationID = 0;
            // These starting values only seed the first comparison. The first pair's split emits
            // nothing, because lineID is still 0 and the path is empty.
            int zoomID = 11;
            string lastLabelName = string.Empty;

            string St_Style = string.Empty;
            List<double> Lons = new List<double>();
            List<double> Lats = new List<double>();

            /// Loop going through all the pairs and creating as massive set of coordinates for each lines.
            foreach (TransportPairWithLine pair in pairs)
            {
                // A missing label flag counts as false.
                bool showLabel = pair.IsNeedToShowLabel().GetValueOrDefault();

                // A split happens when the line changes, or when a non-empty path has neither end
                // at either station of this pair. It also happens when the label name or
                // MinPlateZoom differs from the previous pair, or when label visibility flips in
                // either direction.
                bool splitLine = lineID != pair.LineID
                    || Lons.Count > 0 && lastStationID != pair.StationIDA && lastStationID != pair.StationIDB &&
                        firstStationID != pair.StationIDA && firstStationID != pair.StationIDB
                    || lastLabelName != pair.LabelName || zoomID != pair.MinPlateZoom
                    || (!lastShowLabel & showLabel) || (lastShowLabel && !showLabel);
                
                if (splitLine)

                {
                    // The flush runs before this pair's values are stored. The emitted feature
                    // therefore carries the previous pair's style, label name and zoom, which are
                    // the values its coordinates belong to.
                    if (lineID > 0 && Lons.Count > 0)
                    {
                        TLineFeature lineFeature = new TLineFeature(lineID, Lons.ToArray(), Lats.ToArray());
                        lineFeature.Attributes.Add("LINEID", lineID.ToString()); //ID of the line
                        lineFeature.Attributes.Add("STYLE", St_Style); //Style of the line bus, rail, water, metro
                        lineFeature.Attributes.Add("TYPE", "line");
                        // LABELID and ZOOMID are skipped only for a null label name; an empty name
                        // still adds both.
                        if (lastLabelName != null)
                        {
                            lineFeature.Attributes.Add("LABELID", lastLabelName);
                            lineFeature.Attributes.Add("ZOOMID", zoomID.ToString());
                        }  
                        result.Add(lineFeature);                        
                        Lons = new List<double>();
                        Lats = new List<double>();
                    }
                    lineID = pair.LineID;
                    // The style comes from the transport type of the first pair after each split
                    // and stays the same for the rest of that path.
                    switch (pair.GetTransportType())
                    {
                        case TransportType.Bus:
                            St_Style = "st-b"; //Bus 
                            break;
                        case TransportType.Tram:
                        case TransportType.Train:
                            St_Style = "st-r"; //Train (Rail)
                            break;
                        case TransportType.Ferry:
                        case TransportType.River:
                            St_Style = "st-w"; //Boat 
                            break;
                        case TransportType.Funicular:
                        case TransportType.CableCar:
                            St_Style = "st-funicable"; 
                            break;
                        default:
                            St_Style = "st-m"; //Metro
                            break;
                    }
                }

                // The extension rules are tried in order. An empty path takes A then B. A path
                // ending at A gets B appended, and one ending at B gets A appended. A path
                // starting at A gets B prepended, and one starting at B gets A prepended. Example
                // for one line: (1,2) gives [1,2], (2,3) appends to give [1,2,3], then (0,1)
                // prepends to give [0,1,2,3].
                if (Lons.Count == 0 || lastStationID == pair.StationIDA)
                {
                    if (Lons.Count == 0) {
                        //This is to include the start node
                        Lons.Add(pair.LonA);
                        Lats.Add(pair.LatA);
                        firstStationID = pair.StationIDA;
                    }

                    //This is for all connected lines, end to start, which is separated into a different member of the pair.
                    Lons.Add(pair.LonB);
                    Lats.Add(pair.LatB);
                    lastStationID = pair.StationIDB;
                }
                else if (lastStationID == pair.StationIDB)
                {
                    //If the pair is a mirror pair, both of the is added to the path.
                    Lons.Add(pair.LonA);
                    Lats.Add(pair.LatA);
                    lastStationID = pair.StationIDA;
                }
                else if (firstStationID == pair.StationIDA)
                {
                    //Same thing but for the other direction.
                    Lons.Insert(0, pair.LonB);
                    Lats.Insert(0, pair.LatB);
                    firstStationID = pair.StationIDB;
                }
                else if (firstStationID == pair.StationIDB)
                {
                    Lons.Insert(0, pair.LonA);
                    Lats.Insert(0, pair.LatA);
                    firstStationID = pair.StationIDA;
                }

                // These are stored after extending, so the next pair's split test and any flush
                // compare against this pair.
                lastLabelName = pair.LabelName;
                lastShowLabel = showLabel;
                zoomID = pair.MinPlateZoom;
            }
            // Emits the path left after the last pair, with the same attributes a split would give
            // it.
            if (Lons.Count > 0)
            {
                TLineFeature lineFeature = new TLineFeature(lineID, Lons.ToArray(), Lats.ToArray());
                lineFeature.Attributes.Add("LINEID", lineID.ToString()); //ID of the line
                lineFeature.Attributes.Add("STYLE", St_Style); //Style of the line bus, rail, water, metro
                lineFeature.Attributes.Add("TYPE", "line");
                if (lastLabelName != null)
                {
                    lineFeature.Attributes.Add("LABELID", lastLabelName);
                    lineFeature.Attributes.Add("ZOOMID", zoomID.ToString());
                }
                result.Add(lineFeature);
            }

            return result;
        }

        /// <summary>
        /// Cuts the value to at most maxLength characters and turns null or whitespace-only input
        /// into an empty string. With the default of 14, "Central Station Square" becomes "Central
        /// Statio".
        /// </summary>
        string SafeSubstring(string value, int maxLength = 14)
        {
            if (string.IsNullOrWhiteSpace(value))
                return string.Empty;
            return value.Length < maxLength ? value : value.Substring(0, maxLength);
        }

        /// <summary>
        /// The result doubles with each zoom step above a given zoom and equals the input distance
        /// at zoom 16.
        /// </summary>
        internal static double ScaleDistanceToZoom(double distance, double zoom)
        {
            return (distance * Math.Pow(2, zoom))/65536;
        }
    }
}
