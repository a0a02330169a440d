/*
 * Shows a blue bar with the timetable of the selected transport line. The bar starts hidden and
 * transparent. Setting Selected runs SelectedChanged, which calls RefreshView: it loads the line's
 * schedules, slides and fades the bar in, then has RenderSchedule fill the scroll area.
 * RenderSchedule adds one ScheduleHeaderGrid and one ScheduleGrid for each run of consecutive
 * schedules that share a Days code. The renders share renderCount, so an older render stops once a
 * newer one has started.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TransportMap.Data;
using TransportMap.Model;
using Xamarin.Forms;

namespace TransportMap.View
{
    public class ScheduleBar : MaterialFrame
    {
        /// <summary>
        /// Bindable, one-way property; every change of value calls SelectedChanged, which shows or
        /// hides the bar.
        /// </summary>
        public static readonly BindableProperty SelectedProperty =
            BindableProperty.Create(
                nameof(Selected), typeof(SelectedObject), typeof(ScheduleBar), null,
                BindingMode.OneWay, propertyChanged: SelectedChanged);

        /// <summary>
        /// DEFAULT_HEIGHT becomes the constructor's HeightRequest; ICON_SIZE sets the icon's size
        /// and the title's font size, and also sets the offset that centres the 32-wide touch pill
        /// (Width / 2 - 16).
        /// </summary>
        public const double DEFAULT_HEIGHT = 80, ICON_SIZE = 16;

        /// <summary>
        /// Starts at -1, so the first SizeChanged that reports a laid-out width positions the icon
        /// and label.
        /// </summary>
        double lastLabelWidth = -1;

        readonly Image scheduleIcon;
        readonly Label scheduleLabel;

        readonly RelativeLayout container;
        readonly ScrollView scroll;
        readonly StackLayout scheduleStack;

        /// <summary>
        /// RefreshView fills this from the selected line, and it keeps its value after the bar
        /// hides; RenderSchedule groups only adjacent entries with equal Days.
        /// </summary>
        List<Schedule> scheduleList;

        /// <summary>Counts the renders started, so an older one still building stops.</summary>
        int renderCount;

        public SelectedObject Selected
        {
            get => (SelectedObject)GetValue(SelectedProperty);
            set => SetValue(SelectedProperty, value);
        }

        public BoxView TouchArea { get; private set; }

        public ScheduleBar()
        {
            BackgroundColor = Color.FromHex("#0288D1");
            BorderColor = Color.FromHex("#0288D1");
            CornerRadius = 8;

            Elevation = 2;
            HasShadow = false;

            Opacity = 0;
            Padding = 0;
            IsVisible = false;
            
            /* bar content */

            Content = container = new RelativeLayout();

            /* Schedule icon */

            scheduleIcon = new Image { InputTransparent = true, Source = "ic_schedule_white_16dp.png" };

            // The icon starts at x 14, and y = Height - 32 puts it in the bottom strip;
            // ScheduleLabelSizeChanged later replaces its x constraint.
            container.Children.Add(scheduleIcon, Constraint.Constant(14),
                Constraint.RelativeToParent(parent => (parent.Height - 32)),
                Constraint.Constant(ICON_SIZE), Constraint.Constant(ICON_SIZE));

            /* Schedule label */

            scheduleLabel = new LabelNunito
            {
                FontSize = ICON_SIZE,
                InputTransparent = true,
                NunitoStyle = "Bold",
                Text = VResources.Get("schedule_bar_title"),
                TextColor = Color.White
            };

            scheduleLabel.SizeChanged += ScheduleLabelSizeChanged;

            container.Children.Add(scheduleLabel,
                Constraint.Constant(46), Constraint.RelativeToParent(parent => (parent.Height - 36)));

            /* touch indicator */

            container.Children.Add(new BoxView
                {
                    BackgroundColor = Color.FromHex("#80FFFFFF"),
                    CornerRadius = 3,
                    InputTransparent = true
                }, Constraint.RelativeToParent(parent => ((parent.Width / 2) - ICON_SIZE)),
                Constraint.RelativeToParent(parent => (parent.Height - 8)),
                Constraint.Constant(32), Constraint.Constant(4));

            // The scroll covers all but the bottom 52 units, which hold the title strip; at the
            // default height of 80 it is 28 high.
            scroll = new ScrollView
            {
                BackgroundColor = Color.White,
                Orientation = ScrollOrientation.Vertical,
                Padding = new Thickness(8, 44, 8, 8)
            };

            container.Children.Add(scroll,
                Constraint.Constant(0), Constraint.Constant(0),
                Constraint.RelativeToParent(parent => parent.Width),
                Constraint.RelativeToParent(parent => parent.Height - 52));

            scheduleStack = new StackLayout();
            scroll.Content = scheduleStack;

            TouchArea = new BoxView();

            // TouchArea covers the bottom 36-unit strip and is added last, so it lies above the
            // icon, label and pill, which are all input-transparent anyway.
            container.Children.Add(TouchArea,
                Constraint.Constant(0), Constraint.RelativeToParent(parent => (parent.Height - 36)),
                Constraint.RelativeToParent(parent => parent.Width), Constraint.Constant(36));

            HeightRequest = DEFAULT_HEIGHT;
        }

        /// <summary>
        /// Fades the stack out, clears it and rebuilds it group by group. Days codes A, A, B, A
        /// give three groups, [A,A], [B] and [A], so A gets two headers. After each await, a newer
        /// renderCount makes this render return early.
        /// </summary>
        async Task RenderSchedule()
        {
            int render = ++renderCount;
            await scheduleStack.FadeTo(0, 120);
            // A newer render has started; it builds the timetable itself.
            if (render != renderCount)
                return;

            scheduleStack.Children.Clear();

            var scheduleGroup = new List<Schedule>();

            // The inner while advances i, so the for header has no increment.
            for(int i=0; i<scheduleList.Count; )
            {
                string daysCode = scheduleList[i].Days;

                scheduleStack.Children.Add(new ScheduleHeaderGrid(scheduleList[i]));
                scheduleGroup.Add(scheduleList[i]);

                while (++i < scheduleList.Count && daysCode == scheduleList[i].Days)
                    scheduleGroup.Add(scheduleList[i]);

                ScheduleGrid sg = new ScheduleGrid(scheduleGroup);
                // Fill awaits station lookups, so the grid is added to the stack only once it is
                // complete and only if this render is still the newest.
                await sg.Fill(scheduleGroup);
                if (render != renderCount)
                    return;

                scheduleStack.Children.Add(sg);
                // The ScheduleGrid constructor and Fill only iterate this list, so it can be
                // cleared and reused for the next group.
                scheduleGroup.Clear();
            }

            Device.BeginInvokeOnMainThread(() =>
            {
                scheduleStack.FadeTo(1, 120);
            });
        }

        /// <summary>
        /// Centres the icon and label as a pair around the bar's middle. With a bar width of 360
        /// and a label width of 80, the icon goes to 180 - 40 - 11 = 129 and the label to 151, so
        /// the pair spans 129 to 231 around 180.
        /// </summary>
        void ScheduleLabelSizeChanged(object sender, EventArgs e)
        {
            if(lastLabelWidth != scheduleLabel.Width)
            {
                lastLabelWidth = scheduleLabel.Width;

                RelativeLayout.SetXConstraint(scheduleIcon,
                    Constraint.RelativeToParent(parent =>
                        (parent.Width / 2) - (lastLabelWidth / 2) - 8 - 3));

                RelativeLayout.SetXConstraint(scheduleLabel,
                    Constraint.RelativeToParent(parent =>
                        (parent.Width / 2) - (lastLabelWidth / 2) + 8 + 3));
            }
        }

        /// <summary>
        /// show is true only when the new selection is a TransportLine. After the schedule loads, a
        /// different Selected makes this call return, because that newer change refreshes the bar
        /// itself.
        /// </summary>
        async void RefreshView(bool show = false)
        {
            if (show)
            {
                if (Selected.Value is TransportLine selLine)
                {
                    scheduleList = await selLine.GetScheduleAsync();
                    // The selection changed while the schedule loaded; that change refreshes the
                    // bar itself.
                    if (Selected?.Value != selLine)
                        return;
                }
            }

            // A null or empty list turns a show into a hide.
            show = show && scheduleList != null && scheduleList.Count > 0;

            if (show)
            {
                IsVisible = true;
                // The fade is not awaited, so it runs alongside the slide, and rendering starts
                // once the slide ends.
                this.FadeTo(1, 160, Easing.CubicOut);
                await this.TranslateTo(0, 10, 160, Easing.CubicOut);
                await RenderSchedule();
            }
            else
            {
                // The slide back runs alongside the awaited fade, and IsVisible is cleared only
                // after the fade has finished.
                _ = this.TranslateTo(0, 0, 160, Easing.CubicIn);
                await this.FadeTo(0, 160, Easing.CubicIn);
                IsVisible = false;
            }
        }

        /// <summary>
        /// A null selection, or one whose Value is not a TransportLine, hides the bar.
        /// </summary>
        static void SelectedChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ScheduleBar schedBar = (ScheduleBar)bindable;

            schedBar.RefreshView(newValue is SelectedObject so &&
                so.Value is TransportLine);
        }
    }
}
