/*
 * Renders map label bitmaps with Android Canvas: station plates that show a station's line badges
 * beside or above its uppercase name, and line plates that join several line names into one
 * colored strip. Each drawing method reads its records from App.Database and groups them per
 * station or per label ID. It then measures the text with one shared Paint to size the bitmap and
 * draws background, segments and text in that order, because later drawing covers earlier drawing.
 * Every size is a base pixel value times the rounded screen density.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Graphics;
using TransportMap.Logger;
using TransportMap.Map;
using TransportMap.Model;
using TransportMap.Utils;
using Xamarin.Essentials;
using Xamarin.Forms.Platform.Android;
using Color = Android.Graphics.Color;

namespace TransportMap.Droid
{
    class PlateDrawer
    {
        private readonly int density = 1;
        public PlateDrawer(double density)
        {
            // Math.Round rounds half to even, so a density of 2.625 becomes 3 and 2.5 becomes 2.
            this.density = (int)Math.Round(density);
        }

        /// <summary>
        /// Passes the hex color through Util.GetCounterColor as a Xamarin.Forms color and converts
        /// the result to an Android color; DrawLinePlates uses it as the text color over each
        /// segment.
        /// </summary>
        public Color GetCounterColor(string hex)
        {
            return Util.GetCounterColor(Xamarin.Forms.Color.FromHex(hex)).ToAndroid();
        }

        /// <summary>
        /// Returns one bitmap per station with at least one matching line, keyed by station ID as a
        /// string. The first pass collects each station's lines and the second measures and draws
        /// them.
        /// </summary>
        public async Task<Dictionary<string, Bitmap>> DrawStationPlates()
        {
            int PlateRadius = 2 * density;
            int PlateHeight = 16 * density;
            int TextPadding = 5 * density;

            var plates = new Dictionary<string, Bitmap>();
            // Maps station ID to the lines that start there; records that share a StationID add to
            // the same list.
            Dictionary<int, List<TransportLine>> stations = new Dictionary<int, List<TransportLine>>();
            var lines = await App.Database.GetLinesAsync();
            // Prepare stations plates data
            var tr_stations = await App.Database.GetLastStationsAsync();
            foreach (var station in tr_stations)
            {
                // add all station+lines 
                foreach (var line in (station.LinesStarts?.Split(',') ?? new string[] { }))
                {
                    // Entries that are not integers are skipped, and a null LinesStarts yields no
                    // lines, so that station gets no plate.
                    if (Int32.TryParse(line, out int lineID))
                    {
                        // A line counts only if its ID matches and its transport type is similar
                        // to the station's.
                        var l = lines.Find(x => x.ID == lineID && TransportTypeComparer.IsSimilar(station.GetTransportType(), x.GetTransportType()));
                        if (l is object)
                        {
                            if (!stations.ContainsKey(station.StationID))
                                stations.Add(station.StationID, new List<TransportLine>());
                            stations[station.StationID].Add(l);
                        }
                    }
                }
            }

            // Text size is two thirds of the row height, using integer division: a 16 px row gives
            // 10 px text.
            Paint paintForPlates = new Paint(PaintFlags.AntiAlias) { TextSize = PlateHeight * 2 / 3 };
            Logger.Logger.Log($"Labeled stations count: {tr_stations.Count}", nameof(DrawStationPlates));
            foreach (var station in tr_stations)
            {
                // Second pass over the same stations; a station appearing twice is drawn once.
                if (!stations.ContainsKey(station.StationID) || plates.ContainsKey(station.StationID.ToString()))
                    continue;

                int PlateWidthW = 0;
                int PlateWidthC = 0;
                int PlateWidth = 0;

                // More than one line gives two rows, with badges on top and the name below; a
                // single line puts its badge and the name in one row.
                int linePlatesCnt = stations[station.StationID].Count > 1 ? 2 : 1;
                // Within a type, ordering by name length and then by name puts 2 before 10 before
                // 10A; the sorted list is stored back because the drawing loop reads it again.
                stations[station.StationID] = stations[station.StationID]
                        .OrderBy(l => l.TypeID)
                        .ThenBy(l => l.Name.Length)
                        .ThenBy(l => l.Name)
                        .ToList();
                var align = station.GetLabelAlign();

                foreach (var line in stations[station.StationID])
                {
                    PlateWidthC += 2 * TextPadding + (int)Math.Ceiling(paintForPlates.MeasureText(line.Name));
                }
                // Adds one pixel per gap between badges, which matches the separator step in the
                // drawing loop.
                PlateWidthC += stations[station.StationID].Count - 1;
                PlateWidth = PlateWidthC;
                PlateWidthW = 2 * TextPadding + (int)Math.Ceiling(paintForPlates.MeasureText(station.Name.ToUpper()));
                // Example at density 1: badges 16 and 22 wide give C = 39, and a name 50 wide
                // gives W = 60. A two-row plate is then max + 2 = 62 by 32 px, while one badge of
                // 16 with that name gives 16 + 60 + 2 = 78 by 16.
                if (linePlatesCnt > 1)
                {
                    PlateWidth = PlateWidth > PlateWidthW ? PlateWidth : PlateWidthW;
                }
                else
                {
                    PlateWidth += PlateWidthW;
                }
                PlateWidth += 2;

                // build plate
                Bitmap bitmap = Bitmap.CreateBitmap(PlateWidth, linePlatesCnt * PlateHeight, Bitmap.Config.Argb8888);
                Canvas cover = new Canvas(bitmap);
                paintForPlates.SetStyle(Paint.Style.Fill);

                if (linePlatesCnt > 1)
                {
                    // Together, the two black rectangles follow the stepped outline of a wide row
                    // and a narrow row, forming the border.
                    paintForPlates.Color = Color.Black;

                    // Left anchors both rows to the left edge; any other alignment anchors them
                    // to the right edge.
                    if (align == LabelAlign.Left)
                    {
                        if (PlateWidthC > PlateWidthW)
                        {
                            cover.DrawRoundRect(0, 0, PlateWidthW, linePlatesCnt * PlateHeight - 1, PlateRadius, PlateRadius, paintForPlates);
                            cover.DrawRoundRect(0, 0, PlateWidthC + 2, PlateHeight, PlateRadius, PlateRadius, paintForPlates);
                        }
                        else
                        {
                            cover.DrawRoundRect(0, 0, PlateWidthC + 2, linePlatesCnt * PlateHeight - 1, PlateRadius, PlateRadius, paintForPlates);
                            cover.DrawRoundRect(0, PlateHeight - 1, PlateWidthW, linePlatesCnt * PlateHeight - 1, PlateRadius, PlateRadius, paintForPlates);
                        }
                    }
                    else
                    {
                        if (PlateWidthC > PlateWidthW)
                        {
                            cover.DrawRoundRect(PlateWidth - PlateWidthW, 0, PlateWidth, linePlatesCnt * PlateHeight - 1, PlateRadius, PlateRadius, paintForPlates);
                            cover.DrawRoundRect(PlateWidth - PlateWidthC - 2, 0, PlateWidth, PlateHeight, PlateRadius, PlateRadius, paintForPlates);
                        }
                        else
                        {
                            cover.DrawRoundRect(PlateWidth - PlateWidthC - 2, 0, PlateWidth, linePlatesCnt * PlateHeight - 1, PlateRadius, PlateRadius, paintForPlates);
                            cover.DrawRoundRect(PlateWidth - PlateWidthW, PlateHeight - 1, PlateWidth, linePlatesCnt * PlateHeight - 1, PlateRadius, PlateRadius, paintForPlates);
                        }
                    }

                    // Fills the name area of the bottom row with white inside a one-pixel border;
                    // the line colors cover the badge row afterwards.
                    paintForPlates.Color = Color.White;
                    if (align == LabelAlign.Left)
                    {
                        cover.DrawRoundRect(1, PlateHeight, PlateWidthW - 1, linePlatesCnt * PlateHeight - 2, PlateRadius, PlateRadius, paintForPlates);
                    }
                    else
                    {
                        cover.DrawRoundRect(PlateWidth - PlateWidthW + 1, PlateHeight, PlateWidth - 1, linePlatesCnt * PlateHeight - 2, PlateRadius, PlateRadius, paintForPlates);
                    }
                }
                else
                {
                    // A white rectangle inset by one pixel inside a black one leaves a one-pixel
                    // border.
                    paintForPlates.Color = Color.Black;
                    cover.DrawRoundRect(0, 0, PlateWidth, PlateHeight, PlateRadius, PlateRadius, paintForPlates);
                    paintForPlates.Color = Color.White;
                    cover.DrawRoundRect(1, 1, PlateWidth - 1, PlateHeight - 1, PlateRadius, PlateRadius, paintForPlates);
                }

                // draw lines
                int rectEnd = 0;
                foreach (var line in stations[station.StationID])
                {
                    var tw = (int)Math.Ceiling(paintForPlates.MeasureText(line.Name)) + 2 * TextPadding;

                    paintForPlates.Color = Color.ParseColor($"#{line.Color}");
                    // Left-aligned badges start one pixel from the left edge; otherwise they start
                    // at PlateWidth - PlateWidthC - 1, so the row ends at the right border.
                    if (align == LabelAlign.Left)
                    {
                        cover.DrawRoundRect(1 + rectEnd, 1, 1 + rectEnd + tw, PlateHeight - 1, PlateRadius, PlateRadius, paintForPlates);
                    }
                    else
                    {
                        cover.DrawRoundRect(-1 + rectEnd + (PlateWidth - PlateWidthC), 1, -1 + rectEnd + tw + (PlateWidth - PlateWidthC), PlateHeight - 1, PlateRadius, PlateRadius, paintForPlates);
                    }

                    paintForPlates.Color = Color.White;
                    if (align == LabelAlign.Left)
                    {
                        // The baseline sits at three quarters of the row height. The white
                        // separator goes after a left-aligned badge and before a right-aligned
                        // one.
                        cover.DrawText(line.Name, 1 + rectEnd + TextPadding, PlateHeight * 3 / 4, paintForPlates);
                        cover.DrawLine(1 + rectEnd + tw + 1, 1, 1 + rectEnd + tw + 1, PlateHeight - 1, paintForPlates);
                    }
                    else
                    {
                        cover.DrawText(line.Name, -1 + rectEnd + TextPadding + (PlateWidth - PlateWidthC), PlateHeight * 3 / 4, paintForPlates);
                        cover.DrawLine(-1 + rectEnd + (PlateWidth - PlateWidthC), 1, -1 + rectEnd + (PlateWidth - PlateWidthC), PlateHeight - 1, paintForPlates);
                    }
                    rectEnd += tw + 1;
                }
                // draw text
                paintForPlates.Color = Color.Black;
                if (align == LabelAlign.Left)
                {
                    // In one row the name follows the badges at rectEnd. In two rows it starts at
                    // the left of the bottom row, one pixel higher than a full row down.
                    cover.DrawText(station.Name.ToUpper(), (linePlatesCnt > 1 ? 0 : rectEnd) + TextPadding, (linePlatesCnt > 1 ? PlateHeight - 1 : 0) + PlateHeight * 3 / 4, paintForPlates);
                }
                else
                {
                    // With right alignment, a single-row name sits at the left with the badges to
                    // its right, and a two-row name starts the right-anchored bottom row.
                    cover.DrawText(station.Name.ToUpper(), (linePlatesCnt > 1 ? (PlateWidth - PlateWidthW) : 0) + TextPadding, (linePlatesCnt > 1 ? PlateHeight - 1 : 0) + PlateHeight * 3 / 4, paintForPlates);
                }

                plates.Add(station.StationID.ToString(), bitmap);
            }
            Logger.Logger.Log($"Labeled stations count (after filter): {plates.Count}", nameof(DrawStationPlates));
            return plates;
        }

        /// <summary>
        /// Builds one strip bitmap per distinct label name from pairs that request a label, sets
        /// LabelName and the minimum zoom on the pairs it handles, and returns the bitmaps keyed by
        /// label name.
        /// </summary>
        public async Task<Dictionary<string, Bitmap>> DrawLinePlates()
        {
            var mem = GC.GetTotalMemory(false);
            long size = 0;

            int PlateRadius = 2 * density;
            int PlateHeight = 10 * density;
            int TextPadding = 3 * density;

            Dictionary<string, Bitmap> plates = new Dictionary<string, Bitmap>();
            var rawLines = await App.Database.GetLinesAsync();
            var rawLinesPairsAll = await App.Database.GetPairsAsync();
            Logger.Logger.Log($"lines stats: {rawLines.Count}", nameof(DrawLinePlates));
            Logger.Logger.Log($"pairs stats: {rawLinesPairsAll.Count}", nameof(DrawLinePlates));
            Dictionary<int, LabelParameters> labels = new Dictionary<int, LabelParameters>();
            int nPlatesCounter = 0;
            // Groups pairs by pair ID. Each group collects its pairs and the line objects they
            // refer to; a line found again is not added twice, and an unknown LineID adds nothing.
            foreach (var pair in rawLinesPairsAll)
            {
                if (pair.IsNeedToShowLabel() == true)
                {
                    nPlatesCounter++;
                    if (!labels.ContainsKey(pair.ID))
                        labels.Add(pair.ID, new LabelParameters());
                    labels[pair.ID].Pairs.Add(pair);
                    var line = rawLines.Find(x => x.ID == pair.LineID);
                    if (line is object && !labels[pair.ID].Lines.Contains(line))
                    {
                        labels[pair.ID].Lines.Add(line);
                    }
                }
            }
            Logger.Logger.Log($"lines (with label request) stats: {nPlatesCounter}", nameof(DrawLinePlates));
            Logger.Logger.Log($"labels stats: {labels.Count}", nameof(DrawLinePlates));

            var paintForPlates = new Paint(PaintFlags.AntiAlias);
            paintForPlates.SetStyle(Paint.Style.Fill);

            foreach (var kv in labels)
            {
                if (kv.Value.Lines.Count == 0)
                {
                    continue;
                }

                // A group whose first pair is a bus and which holds exactly one line gets no plate
                // and no LabelName here.
                if (kv.Value.Pairs.Count <= 0 || kv.Value.Pairs[0].GetTransportType() != TransportType.Bus || kv.Value.Lines.Count != 1)
                {
                    string labelName = $"LABELID{kv.Value.GetLineIDs()}";

                    foreach (var Pair in kv.Value.Pairs)
                    {
                        Pair.LabelName = labelName;
                    }
                    // Groups with the same line set share a name, so the existing bitmap is reused
                    // and only its width sets the pairs' minimum zoom.
                    if (plates.ContainsKey(labelName))
                    {
                        foreach (var Pair in kv.Value.Pairs)
                        {
                            Pair.SetMinZoomForPlate(plates[labelName].Width, density);
                        }
                        continue;
                    }

                    var lines = kv.Value.Lines
                        .OrderBy(l => l.TypeOrder)
                        .ThenBy(l => l.Name.Length)
                        .ThenBy(l => l.Name)
                        .ToList();
                    // Any bus line scales height and padding by 1.5. At density 2 a bus plate is
                    // 30 px high with 9 px padding and 24 px text; other plates are 20, 6 and 16.
                    float k = 1;
                    if (lines.Find(x => x.GetTransportType() == TransportType.Bus) != null)
                        k = 1.5f;

                    float PlateHeightK = k * PlateHeight;
                    float TextPaddingK = k * TextPadding;
                    paintForPlates.TextSize = (int)(PlateHeightK * 0.8);

                    int TotalTextLength = 0;
                    foreach (var line in lines)
                    {
                        TotalTextLength += (int)Math.Ceiling(paintForPlates.MeasureText(line.Name)) + (int)(2.0f * TextPaddingK);
                    }
                    Bitmap bitmap = Bitmap.CreateBitmap(TotalTextLength, (int)PlateHeightK, Bitmap.Config.Argb8888);
                    Canvas cover = new Canvas(bitmap);
                    string lastLineColor = lines.Last().Color;
                    // Fills the whole strip with the last line's color first, so segments of that
                    // color need no rectangle of their own and the right end stays rounded.
                    paintForPlates.Color = Color.ParseColor($"#{lastLineColor}");
                    cover.DrawRoundRect(0, 0, TotalTextLength, PlateHeightK, PlateRadius, PlateRadius, paintForPlates);
                    double textX = TextPaddingK;
                    for (int i = 0; i < lines.Count; i++)
                    {
                        double textWidth = Math.Ceiling(paintForPlates.MeasureText(lines[i].Name));
                        if (lines[i].Color != lastLineColor)
                        {
                            paintForPlates.Color = Color.ParseColor($"#{lines[i].Color}");
                            // The first segment is rounded to keep the left corners round. With
                            // more than two lines it reaches PlateRadius into the next segment,
                            // where a following plain rectangle can cover its right corners. Later
                            // segments are plain rectangles.
                            if (i == 0)
                            {
                                if (lines.Count > 2)
                                {
                                    cover.DrawRoundRect((float)textX - TextPaddingK, 0, (float)(textX + textWidth + TextPaddingK + PlateRadius), PlateHeightK, PlateRadius, PlateRadius, paintForPlates);
                                }
                                else
                                {
                                    cover.DrawRoundRect((float)textX - TextPaddingK, 0, (float)(textX + textWidth + TextPaddingK), PlateHeightK, PlateRadius, PlateRadius, paintForPlates);
                                }
                            }
                            else
                            {
                                cover.DrawRect((float)textX - TextPaddingK, 0, (float)(textX + textWidth + TextPaddingK), PlateHeightK, paintForPlates);
                            }
                        }
                        paintForPlates.Color = GetCounterColor(lines[i].Color);
                        cover.DrawText(lines[i].Name, (float)textX, PlateHeightK * 0.78f, paintForPlates);
                        // Advancing by the width plus both paddings puts textX at the text start
                        // of the next segment, mirroring how TotalTextLength was summed.
                        textX += textWidth + 2 * TextPaddingK;
                    }
                    foreach (var Pair in kv.Value.Pairs)
                    {
                        Pair.SetMinZoomForPlate(TotalTextLength, density);
                    }
                    size += bitmap.ByteCount;
                    plates.Add(labelName, bitmap);
                }
            }
            rawLines = null;

            var memory = GC.GetTotalMemory(false) - mem;
            Logger.Logger.Log($"line labels stats (after filter): {plates.Count}", nameof(DrawLinePlates));
            Logger.Logger.Log($"memory: {memory}", nameof(DrawLinePlates));
            return plates;
        }
    }
}
