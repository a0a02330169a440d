using System;
using Xamarin.Forms;
using TransportMap.Model;
using TransportMap.Utils;

namespace TransportMap.View
{

    /// <summary>
    /// Badge representing a TransportLine.
    /// </summary>
    public class TransportBadge : MaterialFrame
    {
        #region Events
        /// <summary>
        /// Action to call when the badge is touched.
        /// Separate from ClickGestureRecognizer because it allow nested usage of TransportBadge.
        /// </summary>
        public event Action<object> OnClick;
        #endregion

        #region BindableProperties
        /// <summary>
        /// The Item may be a TransportLine or a TransportStation
        /// </summary>
        public static readonly BindableProperty ItemProperty = BindableProperty.Create(nameof(Item), typeof(object), typeof(TransportBadge), null, BindingMode.OneWay, null, ItemChanged);
        #endregion

        #region Properties
        /// <summary>
        /// The Item may be a TransportLine or a TransportStation
        /// </summary>
        public TransportLine Line { get; private set; }
        /// <summary>
        /// The Item may be a TransportLine or a TransportStation
        /// </summary>
        public TransportStation Station { get; private set; }
        public object Item
        {
            get { return GetValue(ItemProperty); }
            set { SetValue(ItemProperty, value); }
        }
        /// <summary>
        /// The default is 10 characters. The selected badge in SearchView raises this to 50.
        /// </summary>
        public int MaxLineNameLength { get; set; } = 10;
        #endregion

        #region UI
        /// <summary>
        /// Tap to raise OnClick with the line or station of this badge.
        /// </summary>
        private readonly TapGestureRecognizer tap;
        #endregion

        #region UI Objects
        /// <summary>
        /// Label with the line or station name.
        /// </summary>
        private readonly Label label;
        #endregion

        #region Others UI objects
        //Flicker
        private bool isFlickering = false;
        //Last measured label width. Using double avoids unnecessary and costly height request change.
        private double lastLabelWidth = -1;
        #endregion

        #region Constructor
        public TransportBadge()
        {
            CornerRadius = 4;
            HeightRequest = 20;
            HasShadow = false;
            Padding = new Thickness(0, 0);

            label = new LabelNunito()
            {
                FontSize = 12,
                HorizontalOptions = LayoutOptions.Center,
                InputTransparent = true,
                LineBreakMode = LineBreakMode.NoWrap,
                NunitoStyle = "Bold",
                VerticalTextAlignment = TextAlignment.Center
            };
            // The badge width follows the label, because the label is centred inside a frame with
            // no padding.
            label.SizeChanged += LabelSizeChanged;
            Content = label;
            // The right and bottom margins space badges apart when they wrap inside a FlexLayout.
            Margin = new Thickness(0, 0, 4, 4);

            tap = new TapGestureRecognizer();
            // Tapped relies on the sender being this badge to reach Line or Station.
            tap.Tapped += Tapped;
            GestureRecognizers.Add(tap);
        }

        #endregion

        #region Click Events
        private void LabelSizeChanged(object sender, EventArgs e)
        {
            // The width is only updated when it changes, to avoid re-layout for every size event
            // with the same width.
            if (lastLabelWidth != (sender as Label).Width)
            {
                lastLabelWidth = (sender as Label).Width;
                // 16 adds 8 units on each side of the text. For example, a 30-wide label gives a
                // badge width of 46.
                WidthRequest = lastLabelWidth + 16;
            }
        }
        #endregion

        #region BindableProperty Events
        /// <summary>
        /// The Item may be a TransportLine or a TransportStation
        /// </summary>
        private static void ItemChanged(BindableObject bindable, object oldValue, object newValue)
        {
            TransportBadge badge = (TransportBadge)bindable;
            // Values of any other type are ignored, and the badge keeps its current content.
            if (newValue is TransportLine)
            {
                TransportLine line = newValue as TransportLine;
                badge.SetLine(line);
            }
            else if (newValue is TransportStation)
            {
                TransportStation station = newValue as TransportStation;
                badge.SetStation(station);
            }
        }
        #endregion

        #region Effects
        /// <summary>
        /// Slowly makes the badge brighter
        /// </summary>
        public async void FadeIn()
        {
            await this.FadeTo(1, 500, Easing.CubicIn);
        }
        /// <summary>
        /// Slowly makes the badge darker
        /// </summary>
        public async void FadeOut()
        {
            await this.FadeTo(0.4, 500, Easing.CubicOut);
        }
        /// <summary>
        /// Make it flicker a certain number of times
        /// A value of 1 would fade out, then fade back in
        /// </summary>
        public async void StartFlickering(int times = 5)
        {
            isFlickering = true;
            // isFlickering is checked before each cycle, so StopFlickering ends the loop only
            // after the current fade-out and fade-in finish.
            for (int i = 0; i < times && isFlickering; i++)
            {
                // One cycle lasts 1 s: 500 ms down to 0.4, then 500 ms back to 1.
                await this.FadeTo(0.4, 500, Easing.CubicOut);
                await this.FadeTo(1, 500, Easing.CubicIn);
            }
        }
        /// <summary>
        /// Interrupts the flickering by breaking the for loop.
        /// Make sure you set the opacity back to 1.
        /// </summary>
        public void StopFlickering()
        {
            if (isFlickering)
            {
                isFlickering = false;
            }
        }
        #endregion

        #region Publics Methods

        /// <summary>
        /// Sets this badge's Text and color to the given line.
        /// Set Station to null.
        /// </summary>
        public void SetLine(TransportLine line)
        {
            // Line and Station are exclusive. Setting one always clears the other, and Tapped and
            // RefreshView depend on that.
            Station = null;
            Line = line;
            // Null hides the badge and leaves its colours and text as they were.
            if (Line == null)
            {
                IsVisible = false;
                return;
            }

            // Line.Color is stored as hex without the leading #.
            Color color = Color.FromHex("#" + Line.Color);
            BackgroundColor = color;
            BorderColor = color;
            label.Text = SafeSubstring(Line.Name, MaxLineNameLength);
            // The text colour is derived from the background so the name stays readable on any
            // line colour.
            label.TextColor = Util.GetCounterColor(color);

            IsVisible = true;
        }

        public void SetStation(TransportStation station)
        {
            Line = null;
            Station = station;
            if (Station == null)
            {
                IsVisible = false;
                return;
            }
            // Stations share one fixed light grey and black text, unlike lines, which use their
            // own colour.
            BackgroundColor = Color.FromHex("#E5E5E5");
            BorderColor = Color.FromHex("#E5E5E5");

            label.Text = Station.Name;
            label.TextColor = Color.Black;

            IsVisible = true;
        }
        #endregion

        #region Private methods
        /// <summary>
        /// When tapped on, raise OnClick with the line and/or station of the badge.
        /// </summary>
        private void Tapped(object sender, EventArgs e)
        {
            TransportBadge badge = sender as TransportBadge;
            // OnClick gets the line or the station itself, not the badge. With no subscriber, a
            // tap does nothing.
            if(badge != null && badge.OnClick != null)
            {
                if (badge.Line != null)
                    badge.OnClick(badge.Line);
                if (badge.Station != null)
                    badge.OnClick(badge.Station);
            }
        }

        /// <summary>
        /// Substring but ignoring exceptions
        /// </summary>
        private string SafeSubstring(string value, int maxLength)
        {
            // A null, empty or whitespace name yields an empty label.
            if (string.IsNullOrWhiteSpace(value))
                return string.Empty;
            // A long name is cut to maxLength characters and followed by an ellipsis. For example,
            // "ABCDEFGHIJKL" with 10 gives "ABCDEFGHIJ…".
            if (value.Length > maxLength)
                return value.Substring(0, maxLength) + "…";
            else
                return value;
        }
        #endregion
    }
}
