/*
 * Draws the day header for one group of schedules: a seven-column, two-row grid on a blue rounded
 * background. The top row holds the seven localized day names. The bottom row puts a white dot
 * under each day whose character in Days is '1', with the column index equal to the character
 * index.
 */
using TransportMap.Data;
using TransportMap.Model;
using Xamarin.Forms;

namespace TransportMap.View
{
    public class ScheduleHeaderGrid : Grid
    {
        public ScheduleHeaderGrid(Schedule schedule) : base()
        {
            /* grid format */

            ColumnSpacing = 0; RowSpacing = 0;

            ColumnDefinitions.Add(new ColumnDefinition());
            ColumnDefinitions.Add(new ColumnDefinition());
            ColumnDefinitions.Add(new ColumnDefinition());
            ColumnDefinitions.Add(new ColumnDefinition());
            ColumnDefinitions.Add(new ColumnDefinition());
            ColumnDefinitions.Add(new ColumnDefinition());
            ColumnDefinitions.Add(new ColumnDefinition());
            RowDefinitions.Add(new RowDefinition());
            RowDefinitions.Add(new RowDefinition());

            /* days background */

            BoxView daysBoxView = new BoxView
            {
                BackgroundColor = Color.FromHex("#2196F3"),
                CornerRadius = 4
            };

            Children.Add(daysBoxView, 0, 0);
            // The background spans all seven columns and both rows, and it is added first so the
            // labels draw above it.
            SetColumnSpan(daysBoxView, 7);
            SetRowSpan(daysBoxView, 2);

            Children.Add(GetDaysLabel(VResources.Get("schedule_day_1")), 0, 0);
            Children.Add(GetDaysLabel(VResources.Get("schedule_day_2")), 1, 0);
            Children.Add(GetDaysLabel(VResources.Get("schedule_day_3")), 2, 0);
            Children.Add(GetDaysLabel(VResources.Get("schedule_day_4")), 3, 0);
            Children.Add(GetDaysLabel(VResources.Get("schedule_day_5")), 4, 0);
            Children.Add(GetDaysLabel(VResources.Get("schedule_day_6")), 5, 0);
            Children.Add(GetDaysLabel(VResources.Get("schedule_day_7")), 6, 0);

            // Days "1111100" puts dots under the first five columns; any other character leaves
            // that column's label empty.
            for (int i = 0; i < schedule.Days.Length; i++)
                Children.Add(GetPointerLabel(schedule.Days[i] == '1' ? "•" : ""), i, 1);
        }

        /// <summary>
        /// Day names are white and SemiBold; outside Android they are shifted down 2 units.
        /// </summary>
        private LabelNunito GetDaysLabel(string text)
        {
            return new LabelNunito
            {
                FontSize = Device.RuntimePlatform == Device.Android ? 14 : 14,
                NunitoStyle = "SemiBold",
                Text = text,
                TextColor = Color.White,
                TranslationY = Device.RuntimePlatform == Device.Android ? 0 : 2,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
        }

        /// <summary>
        /// The dot label is shifted up 2 units outside Android, the opposite of the day names,
        /// which draws the two rows closer together.
        /// </summary>
        private Label GetPointerLabel(string text)
        {
            return new Label
            {
                FontSize = Device.RuntimePlatform == Device.Android ? 24 : 24,
                Text = text,
                TextColor = Color.White,
                TranslationY = Device.RuntimePlatform == Device.Android ? 0 : -2,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
        }
    }
}
