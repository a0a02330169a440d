/*
 * Draws a transport way as a rounded, colored card holding one horizontal row: station A's letter,
 * then one transport-type icon per line type, then station B's letter. Assigning Way moves the
 * PropertyChanged subscription from the old object to the new one and rebuilds the row. Any later
 * property change on that object rebuilds the whole row from scratch. The card's fill and border
 * take the way's top line color, and the letters and icons use a contrasting color derived from
 * it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TransportMap.Model;
using TransportMap.Utils;
using Xamarin.Forms;

namespace TransportMap.View
{
    public class TransportWayFrame : MaterialFrame
    {
        /// <summary>
        /// OneWay by default, so the card only reads the way; WayChanged does the event wiring on
        /// every assignment.
        /// </summary>
        public static readonly BindableProperty WayProperty = BindableProperty.Create("Way", typeof(TransportWay), typeof(TransportWayFrame), propertyChanged: WayChanged, defaultBindingMode: BindingMode.OneWay);
        public TransportWay Way
        {
            get { return (TransportWay)GetValue(WayProperty); }
            set { SetValue(WayProperty, value); }
        }

        /// <summary>
        /// Created once in the constructor as the frame's Content; rebuilds only swap its children.
        /// </summary>
        private readonly StackLayout container;

        public static readonly double LETTER_WIDTH = 32d;
        public static readonly double LETTER_HEIGTH = 32d;
        public static readonly double ICON_WIDTH = 24d;

        private Label letterA;
        private Label letterB;
        /// <summary>
        /// Holds the images added in the current rebuild and is emptied at the start of each one.
        /// </summary>
        private readonly List<Image> icons = new List<Image>();

        public TransportWayFrame()
        {
            CornerRadius = 4f;
            Elevation = 2f;
            HasShadow = false;
            Padding = new Thickness(8d, 0d);

            container = new StackLayout() { Orientation = StackOrientation.Horizontal, Spacing = 0d, VerticalOptions = LayoutOptions.Center };
            Content = container;
        }

        static void WayChanged(BindableObject bindable, object oldValue, object newValue)
        {
            TransportWayFrame frame = (TransportWayFrame)bindable;

            // Escuchar cambios en el objeto
            TransportWay ruta = newValue as TransportWay;
            if (ruta != null)
                ruta.PropertyChanged += frame.RefreshView;

            // Dejamos de escuchar el objeto anterior
            ruta = oldValue as TransportWay;
            if (ruta != null)
                ruta.PropertyChanged -= frame.RefreshView;

            // Called with null sender and args because RefreshView reads neither; it also runs
            // when Way becomes null, leaving a white card.
            frame.RefreshView(null, null);
        }

        /// <summary>
        /// Takes EventArgs so it can be attached to PropertyChanged through delegate contravariance
        /// and also be called directly.
        /// </summary>
        private void RefreshView(object sender, EventArgs args)
        {
            // Limpiamos
            icons.Clear();
            letterA = null; letterB = null;
            container.Children.Clear();

            // An empty or missing line list leaves the card empty, in the white of a route with
            // no line.
            if (Way == null || Way.TransportLinesAcrossPair == null || Way.TransportLinesAcrossPair.Count == 0)
            {
                BackgroundColor = BorderColor = Color.White;
                return;
            }

            // Colores
            BackgroundColor = Color.FromHex("#" + Way.TopLineColor);
            BorderColor = Color.FromHex("#" + Way.TopLineColor);
            var counterColor = Util.GetCounterColor(BackgroundColor);

            if (Way.StationA != null)
            {
                letterA = new LabelNunito()
                {
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 18d,
                    HeightRequest = LETTER_HEIGTH,
                    HorizontalTextAlignment = TextAlignment.Center,
                    NunitoStyle = "ExtraBold",
                    Text = Way.LetterA.ToString(),
                    TextColor = counterColor,
                    VerticalOptions = LayoutOptions.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    WidthRequest = 16d
                };
                // Inserting at index 0 puts letter A at the start of the row.
                container.Children.Insert(0, letterA);

                // Líneas
                icons.Clear();
                // Lines are reduced to one per TypeID, so two bus lines and one metro line give
                // two icons; icons appear only when StationA is set.
                var lines = Way.TransportLinesAcrossPair.DistinctBy(x => x.TypeID).ToList();
                foreach (TransportLine line in lines)
                {
                    Image image = new Image() { Aspect = Aspect.AspectFit, HeightRequest = LETTER_HEIGTH, WidthRequest = ICON_WIDTH };

                    icons.Add(image);
                    container.Children.Add(image);

                    // For TypeID 3 on a white counter color this loads
                    // ic_transport_3_white_24dp.png, otherwise the black variant.
                    if (counterColor == Color.White)
                        image.Source = ImageSource.FromFile($"ic_transport_{line.TypeID}_white_24dp.png");
                    else
                        image.Source = ImageSource.FromFile($"ic_transport_{line.TypeID}_black_24dp.png");
                }
            }

            if (Way.StationB != null)
            {
                letterB = new LabelNunito()
                {
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 18d,
                    HeightRequest = LETTER_HEIGTH,
                    HorizontalTextAlignment = TextAlignment.Center,
                    NunitoStyle = "ExtraBold",
                    Text = Way.LetterB.ToString(),
                    TextColor = counterColor,
                    VerticalOptions = LayoutOptions.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    WidthRequest = 16d
                };
                // Inserting at Count appends, so letter B ends the row after any icons.
                container.Children.Insert(container.Children.Count, letterB);
            }
        }
    }
}
