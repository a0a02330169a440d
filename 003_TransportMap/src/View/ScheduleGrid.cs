/*
 * Lays out one group of schedules as a three-column grid: left and right hold the terminus
 * stations and their times, and a fixed 120-wide middle column holds the stop count, a direction
 * arrow and the frequency. The constructor only creates rows, and Fill adds the children, so both
 * must see the same list. Each new station pair gets a title row. A schedule running the reverse
 * way of the current pair shares that title row, with its times swapped and a left arrow.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TransportMap.Data;
using TransportMap.Model;
using Xamarin.Forms;

namespace TransportMap.View
{
    public class ScheduleGrid : Grid
    {
        public ScheduleGrid(List<Schedule> scheduleGroup) : base()
        {
            /* grid format */

            ColumnSpacing = 0; RowSpacing = 4;

            ColumnDefinitions.Add(new ColumnDefinition());
            // The middle column is fixed at 120; the two star columns split the rest of the width.
            ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(120, GridUnitType.Absolute) });
            ColumnDefinitions.Add(new ColumnDefinition());

            // This pair tracking repeats Fill's exactly, so every row that Fill writes into
            // exists.
            int firstStationID = -1, lastStationID = -1;

            foreach(Schedule s in scheduleGroup)
            {
                // A→B, B→A, A→C gives five rows: a title, A→B, B→A (the reverse pair adds no
                // title), a title, A→C.
                if (firstStationID != s.FirstStationID || lastStationID != s.LastStationID)
                {
                    if (firstStationID != s.LastStationID || lastStationID != s.FirstStationID)
                    {
                        firstStationID = s.FirstStationID;
                        lastStationID = s.LastStationID;

                        RowDefinitions.Add(new RowDefinition());
                    }
                }

                RowDefinitions.Add(new RowDefinition());
            }
        }

        public async Task Fill(List<Schedule> scheduleGroup)
        {
            // curRow advances once for each title row and once for each schedule, matching the
            // rows the constructor created.
            int curRow = 0, firstStationID = -1, lastStationID = -1;

            foreach (Schedule s in scheduleGroup)
            {
                if (firstStationID != s.FirstStationID || lastStationID != s.LastStationID)
                {
                    if (firstStationID != s.LastStationID || lastStationID != s.FirstStationID)
                    {
                        firstStationID = s.FirstStationID;
                        lastStationID = s.LastStationID;

                        Children.Add(new BoxView
                        {
                            BackgroundColor = Color.FromHex("#2196F3"),
                            CornerRadius = 4,
                            Opacity = 0.2
                        }, 0, curRow);

                        // Station names are awaited between additions, so the grid fills in
                        // stages; ScheduleBar adds it to the screen only after Fill completes.
                        TransportStation firstStation = await s.GetFirstStation();

                        Children.Add(GetGridLabel(firstStation.Name), 0, curRow);

                        Children.Add(new BoxView
                        {
                            BackgroundColor = Color.FromHex("#2196F3"),
                            CornerRadius = 4,
                            Opacity = 0.2
                        }, 2, curRow);

                        TransportStation lastStation = await s.GetLastStation();

                        Children.Add(GetGridLabel(lastStation.Name), 2, curRow);

                        curRow++;
                    }
                }

                /* Stops and journey time */

                Label stopsLabel = GetGridLabel($"{s.StationsCount} {VResources.Get("schedule_stops")} " +
                    $"({(s.JourneyTime.IndexOf("00:") == 0 ? s.JourneyTime.Substring(3) + " min" : s.JourneyTime)})");

                stopsLabel.FontSize = Device.RuntimePlatform == Device.Android ? 10 : 11;
                stopsLabel.Margin = new Thickness(0, 0, 0, 4);
                stopsLabel.VerticalOptions = LayoutOptions.Start;

                Children.Add(stopsLabel, 1, curRow);

                Image arrowImg = new Image { Aspect = Aspect.AspectFit, HeightRequest = 24 };

                /* Start and end times */

                if (firstStationID == s.FirstStationID && lastStationID == s.LastStationID)
                {
                    Children.Add(GetGridLabel($"{s.FirstStationTimeMin}\n{s.FirstStationTimeMax}"), 0, curRow);
                    Children.Add(GetGridLabel($"{s.LastStationTimeMin}\n{s.LastStationTimeMax}"), 2, curRow);

                    arrowImg.Source = "ic_arrow_right_grey600_96x24dp.png";
                }
                else if(firstStationID == s.LastStationID && lastStationID == s.FirstStationID)
                {
                    Children.Add(GetGridLabel($"{s.FirstStationTimeMin}\n{s.FirstStationTimeMax}"), 2, curRow);
                    Children.Add(GetGridLabel($"{s.LastStationTimeMin}\n{s.LastStationTimeMax}"), 0, curRow);

                    arrowImg.Source = "ic_arrow_left_grey600_96x24dp.png";
                }

                Children.Add(arrowImg, 1, curRow);

                /* Frequency */

                string freqText = $"every {s.FrequencyMost} min";
                // With FrequencyMost 10 and FrequencyMax 15 this reads "every 10 min (15 max)";
                // when they are equal, only the first part appears.
                if (s.FrequencyMost != s.FrequencyMax) freqText += $" ({s.FrequencyMax} max)";

                Label freqLabel = GetGridLabel(freqText);

                freqLabel.FontSize = Device.RuntimePlatform == Device.Android ? 10 : 11;
                freqLabel.Margin = new Thickness(0, 4, 0, 0);
                freqLabel.VerticalOptions = LayoutOptions.End;

                Children.Add(freqLabel, 1, curRow);

                curRow++;
            }
        }

        /// <summary>
        /// Black, centred text in a LabelNunito; the overload below sets the colour.
        /// </summary>
        private Label GetGridLabel(string text)
        {
            return GetGridLabel(text, Color.Black);
        }

        private Label GetGridLabel(string text, Color textColor)
        {
            return new LabelNunito
            {
                FontSize = Device.RuntimePlatform == Device.Android ? 14 : 14,
                Text = text,
                TextColor = textColor,
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
        }
    }
}
