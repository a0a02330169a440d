/*
 * Shows a strip of tiles, one per route in the bound Ways collection, above a footer with the
 * current route's endpoint letters, station names and a wrapping row of line badges, and slides
 * itself vertically to reveal more or less of this. WaysChanged rewires collection events and
 * replays existing items through WaysCollectionChanged, which adds or removes tiles and picks the
 * current route. RefreshWay rewrites the footer for that route. RefreshView, run on the main
 * thread, lines the tiles up, sets the vertical offset from IsExpanded and moves the marker under
 * the current tile. Taps and the close button report outward through the two commands and
 * Selected.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Xamarin.Forms;
using TransportMap.Model;
using System.ComponentModel;
using Xamarin.Essentials;

namespace TransportMap.View
{
    public class TransportWayView : RelativeLayout
    {
        /// <summary>
        /// Tile geometry: tiles sit WAY_PADDING_TOP below the strip's top, the first at
        /// WAY_PADDING_LEFT from the view's edge, with WAY_SPACING between neighbours; the marker
        /// position is derived from the same values.
        /// </summary>
        private static readonly double WAY_PADDING_LEFT = 16;
        private static readonly double WAY_PADDING_TOP = 16;
        private static readonly double WAY_SPACING = 8;

        public static readonly BindableProperty CloseCommandProperty = BindableProperty.Create("CloseCommand", typeof (Xamarin.Forms.Command), typeof (TransportWayView), null);

        public static readonly BindableProperty CurrentWayChangedCommandProperty = BindableProperty.Create("CurrentWayChangedCommand", typeof(Xamarin.Forms.Command), typeof(TransportWayView), null);

        /// <summary>
        /// Works as a one-shot trigger: AnimateBadges resets it to null after use, so assigning a
        /// list again registers as a change. The null assignment re-enters the handler, which then
        /// finds no list and sets null again without a further change.
        /// </summary>
        public static readonly BindableProperty HighlightedLinesProperty = BindableProperty.Create("HighlightedLines", typeof(List<TransportLine>), typeof(TransportWayView), null, BindingMode.TwoWay, null, HighlightedLinesPropertyChanged);

        public static readonly BindableProperty IsExpandedProperty = BindableProperty.Create("IsExpanded", typeof(bool), typeof(TransportWayView), null, BindingMode.OneWay, null, ExpandedChanged);

        /// <summary>
        /// Written by badge clicks and read back through the binding; SelectedChanged fades the
        /// badges to match.
        /// </summary>
        public static readonly BindableProperty SelectedProperty = BindableProperty.Create("Selected", typeof(SelectedObject), typeof(TransportWayView), null, BindingMode.TwoWay, null, SelectedChanged);

        /// <summary>
        /// WaysChanged moves the CollectionChanged subscription from the old collection to the new
        /// one and rebuilds the tiles.
        /// </summary>
        public static readonly BindableProperty WaysProperty = BindableProperty.Create("Ways", typeof(ObservableCollection<TransportWay>), typeof(TransportWayView), null, BindingMode.OneWay, null, WaysChanged);



        #region Getters & Setters
        /// <summary>
        /// Vertical translation used by RefreshView when there are no tiles.
        /// </summary>
        public double HiddenOffset { get; set; }

        public Xamarin.Forms.Command CloseCommand
        {
            get { return (Xamarin.Forms.Command)GetValue(CloseCommandProperty); }
            set { SetValue(CloseCommandProperty, value); }
        }

        public Xamarin.Forms.Command CurrentWayChangedCommand
        {
            get { return (Xamarin.Forms.Command)GetValue(CurrentWayChangedCommandProperty); }
            set { SetValue(CurrentWayChangedCommandProperty, value); }
        }

        public List<TransportLine> HighlightedLines
        {
            get { return (List<TransportLine>)GetValue(HighlightedLinesProperty); }
            set { SetValue(HighlightedLinesProperty, value); }
        }

        public bool IsExpanded
        {
            get { return (bool)GetValue(IsExpandedProperty); }
            set { SetValue(IsExpandedProperty, value); }
        }

        public SelectedObject Selected
        {
            get { return (SelectedObject)GetValue(SelectedProperty); }
            set { SetValue(SelectedProperty, value); }
        }

        public ObservableCollection<TransportWay> Ways
        {
            get { return (ObservableCollection<TransportWay>)GetValue(WaysProperty); }
            set { SetValue(WaysProperty, value); }
        }


        /// <summary>
        /// The setter always rebuilds the footer through RefreshWay, even when the same route is
        /// assigned again.
        /// </summary>
        public TransportWay CurrentWay
        {
            get => currentWay;
            set
            {
                currentWay = value;
                RefreshWay(null, null);
            }
        }

        /// <summary>
        /// Counts tiles, not routes; during the 80 ms fade-out of a removed tile this is one more
        /// than Ways.Count.
        /// </summary>
        public int WayCount => container.Children.Count;

        /// <summary>
        /// Read into constant constraints by the constructor, so a later change does not move the
        /// footer or resize the strip, but RefreshView reads it on every call.
        /// </summary>
        public double VisibleOffset { get; set; } = 64;
        #endregion

        /// <summary>
        /// Backing field that RefreshWay writes directly, since going through the setter would call
        /// RefreshWay again.
        /// </summary>
        private TransportWay currentWay;

        /// <summary>
        /// Small marker moved horizontally under the current tile and tinted with that route's
        /// TopLineColor.
        /// </summary>
        private MaterialFrame hotPoint;

        /// <summary>
        /// Holds one TransportBadge per line of the current route; rebuilt by RefreshWay and
        /// scanned by AnimateBadges and SelectedChanged.
        /// </summary>
        private FlexLayout lines;

        private Label labelA, labelB;

        private Label stationA, stationB;

        /// <summary>
        /// Holds one TransportWayFrame per route, in the same order as Ways; RefreshView and
        /// removal rely on a child's index matching the route's index.
        /// </summary>
        private RelativeLayout container;

        private RelativeLayout footer;

        /// <summary>
        /// One recognizer shared by the view itself and every tile; Tapped acts only when the
        /// sender is a tile.
        /// </summary>
        private TapGestureRecognizer tap;



        #region Constructors
        public TransportWayView()
        {
            // Footer
            footer = new RelativeLayout
            {
                BackgroundColor = Color.White
            };
            // Starts at VisibleOffset + 4 and is as tall as the parent, so it extends below the
            // view's own bottom edge.
            Children.Add(
                footer,
                Constraint.Constant(0),
                Constraint.Constant(VisibleOffset + 4),
                Constraint.RelativeToParent((parent) => { return parent.Width; }),
                Constraint.RelativeToParent((parent) => { return parent.Height; })
            );

            // Bar avant la fermeture
            BoxView dragger = new BoxView
            {
                BackgroundColor = Color.FromHex("#E5E5E5"),
                CornerRadius = 4
            };
            // With a width of 400 the dragger spans 16 to 176 and the middle bar 184 to 344; the
            // letters and station names sit on top of them, A at 16 and 48 and B at 184 and 216,
            // each name 120 wide.
            footer.Children.Add(
                dragger,
                Constraint.Constant(16),
                Constraint.Constant(8),
                Constraint.RelativeToParent((parent) => { return parent.Width / 2 - 40; }),
                Constraint.Constant(32)
            );

            // Point A
            labelA = new LabelNunito
            {
                FontSize = 18,
                HorizontalTextAlignment = TextAlignment.Center,
                NunitoStyle = "ExtraBold",
                TextColor = Color.FromHex("#757575"),
                VerticalTextAlignment = TextAlignment.Center
            };
            footer.Children.Add(
                labelA,
                Constraint.Constant(16),
                Constraint.Constant(7),
                Constraint.Constant(32),
                Constraint.Constant(32)
            );
            if (Device.RuntimePlatform == Device.iOS)
                labelA.TranslationY = 2;

            // Station A
            stationA = new LabelNunito
            {
                FontSize = 14,
                LineBreakMode = LineBreakMode.NoWrap,
                NunitoStyle = "SemiBold",
                TextColor = Color.Black,
                VerticalTextAlignment = TextAlignment.Center
            };
            footer.Children.Add(
                stationA,
                Constraint.Constant(48),
                Constraint.Constant(7),
                Constraint.RelativeToParent((parent) => { return parent.Width / 2 - 40 - 32 - 8; }),
                Constraint.Constant(32)
            );
            if (Device.RuntimePlatform == Device.iOS)
                stationA.TranslationY = 2;

            // Bar du milieu
            BoxView middleBar = new BoxView
            {
                BackgroundColor = Color.FromHex("#E5E5E5"),
                CornerRadius = 4
            };
            footer.Children.Add(
                middleBar,
                Constraint.RelativeToParent((parent) => { return parent.Width / 2 - 16; }),
                Constraint.Constant(8),
                Constraint.RelativeToParent((parent) => { return parent.Width / 2 - 40; }),
                Constraint.Constant(32)
            );

            // Point B
            labelB = new LabelNunito
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = 18,
                HorizontalTextAlignment = TextAlignment.Center,
                NunitoStyle = "ExtraBold",
                TextColor = Color.FromHex("#757575"),
                VerticalTextAlignment = TextAlignment.Center
            };
            footer.Children.Add(
                labelB,
                Constraint.RelativeToParent((parent) => { return parent.Width / 2 - 16; }),
                Constraint.Constant(6),
                Constraint.Constant(32),
                Constraint.Constant(32)
            );
            if (Device.RuntimePlatform == Device.iOS)
                labelB.TranslationY = 2;

            // Station B
            stationB = new LabelNunito
            {
                FontSize = 14,
                LineBreakMode = LineBreakMode.NoWrap,
                NunitoStyle = "SemiBold",
                TextColor = Color.Black,
                VerticalTextAlignment = TextAlignment.Center
            };
            footer.Children.Add(
                stationB,
                Constraint.RelativeToParent((parent) => { return parent.Width / 2 - 16 + (32); }),
                Constraint.Constant(6),
                Constraint.RelativeToParent((parent) => { return parent.Width / 2 - 40 - 32 - 8; }),
                Constraint.Constant(32)
            );
            if (Device.RuntimePlatform == Device.iOS)
                stationB.TranslationY = 2;

            // Close button
            ImageButton closeButton = new ImageButton
            {
                Icon = "ic_close_grey600_24dp.png",
                Padding = 4
            };
            // The button itself does nothing but run CloseCommand with the current route.
            closeButton.Clicked += CloseClicked;
            footer.Children.Add(
                closeButton,
                Constraint.RelativeToParent((parent) => { return parent.Width - 44; }),
                Constraint.Constant(8),
                Constraint.Constant(32),
                Constraint.Constant(32)
            );

            // Lines container
            StackLayout linesCarousel = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0
            };
            // No height constraint is given, so the height comes from the badges; RefreshView uses
            // the badge row's height for the expanded offset.
            footer.Children.Add(
                linesCarousel,
                Constraint.Constant(16),
                Constraint.Constant(48),
                Constraint.RelativeToParent((parent) => { return parent.Width - 32; })
            );

            // Sub lines container
            lines = new FlexLayout
            {
                AlignItems = FlexAlignItems.Start,
                Direction = FlexDirection.Row,
                JustifyContent = FlexJustify.Start,
                Wrap = FlexWrap.Wrap
            };
            linesCarousel.Children.Add(lines);


            // Container des dalles
            MaterialFrame containerFrame = new MaterialFrame
            {
                BackgroundColor = Color.White,
                BorderColor = Color.White,
                CornerRadius = 0,
                Elevation = 5,
                HasShadow = false,
                Padding = 0
            };
            // Starts at -4 and is 8 wider than the parent, so its side edges lie outside the view;
            // its height stays at the VisibleOffset read here.
            Children.Add(
                containerFrame,
                Constraint.Constant(-4),
                Constraint.Constant(4),
                Constraint.RelativeToParent((parent) => { return parent.Width + 8; }),
                Constraint.Constant(VisibleOffset)
            );
            // Tiles added to this layout appear in the strip, drawn over the footer.
            containerFrame.Content = container = new RelativeLayout();


            // Hot point
            hotPoint = new MaterialFrame
            {
                BackgroundColor = Color.White,
                BorderColor = Color.Transparent,
                CornerRadius = 4,
                Elevation = 8,
                HeightRequest = 8,
                WidthRequest = 8
            };
            // Vertical position 4 + 16 + 32 + 8 - 4 = 56 centres the 8-unit marker 8 below the
            // bottom of a tile that is 32 tall.
            Children.Add(
                hotPoint,
                Constraint.Constant(0),
                Constraint.Constant(4 + WAY_PADDING_TOP + 32 + WAY_PADDING_TOP / 2 - 4),
                Constraint.Constant(8),
                Constraint.Constant(8)
            );


            // Click on way
            tap = new TapGestureRecognizer();
            tap.Tapped += Tapped;
            // Attached to the view as well, but then the sender is the view itself, which Tapped
            // ignores.
            GestureRecognizers.Add(tap);
        }
        #endregion

        #region Actions
        private void CloseClicked(object sender, EventArgs e)
        {
            // The route is passed as the parameter; the view removes nothing itself and waits for
            // Ways to change.
            if (CloseCommand != null && CurrentWay != null)
            {
                this.CloseCommand.Execute(this.CurrentWay);
            }
        }
        #endregion

        #region Bindable events
        private static void ExpandedChanged(BindableObject bindable, object oldValue, object newValue)
        {
            TransportWayView transportWayView = (TransportWayView) bindable;
            transportWayView.RefreshView();
        }

        private static void HighlightedLinesPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            TransportWayView transportWayView = (TransportWayView) bindable;
            transportWayView.AnimateBadges(newValue);
        }

        private static void WaysChanged(BindableObject bindable, object oldValue, object newValue)
        {
            TransportWayView transportWayView = (TransportWayView) bindable;
            // New and old collections are handled separately, so assigning the same collection
            // subscribes and then unsubscribes.
            if (newValue is IEnumerable enumerable && enumerable is INotifyCollectionChanged ncc)
            {
                ncc.CollectionChanged += transportWayView.WaysCollectionChanged;
            }
            if (oldValue is IEnumerable enumerableOld && enumerableOld is INotifyCollectionChanged nccOld)
            {
                nccOld.CollectionChanged -= transportWayView.WaysCollectionChanged;
            }
            // The old collection's frames go, and the routes already in the new one get theirs as if
            // just added; with none, a null sender and args only reposition the view.
            if (oldValue is IEnumerable<TransportWay> oldWays)
            {
                foreach (TransportWay way in oldWays)
                    way.PropertyChanged -= transportWayView.RefreshWay;
            }
            // Cleared before replaying, otherwise the new collection's tiles would be appended
            // after the old ones.
            transportWayView.container.Children.Clear();
            if (newValue is IList items && items.Count > 0)
                transportWayView.WaysCollectionChanged(newValue, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, items));
            else
                transportWayView.WaysCollectionChanged(null, null);
        }

        /// <summary>
        /// Only Add and Remove are handled; other actions and null arguments just reach
        /// RefreshView. Being async void, the fades run without the caller waiting for them.
        /// </summary>
        private async void WaysCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e != null)
            {
                if (e.Action == NotifyCollectionChangedAction.Add)
                {
                    // Items are added one at a time, each waiting for its 160 ms fade before the
                    // next, and each becomes current in turn, so the last added ends as current.
                    foreach (var item in e.NewItems)
                    {
                        // Starting x is the sum of existing tile widths plus spacing: tiles 60 and
                        // 80 wide give 68 + 88 = 156.
                        double previousFramesWidth = 0;
                        foreach (Frame frame in this.container.Children)
                        {
                            previousFramesWidth += frame.Width + WAY_SPACING;
                        }

                        TransportWayFrame newWayView = new TransportWayFrame()
                        {
                            Opacity = 0,
                            TranslationX = previousFramesWidth,
                            Way = (TransportWay)item
                        };
                        // Sharing the recognizer makes the tile the sender, which is how Tapped
                        // finds the route.
                        newWayView.GestureRecognizers.Add(this.tap);

                        this.container.Children.Add(newWayView, Constraint.Constant(WAY_PADDING_LEFT + 4), Constraint.Constant(WAY_PADDING_TOP));
                        await newWayView.FadeTo(1, 160);

                        this.CurrentWay = (TransportWay)item;
                        // Each added route gets this handler while it is current; later property
                        // changes on any subscribed route go to RefreshWay, which makes that route
                        // current.
                        this.CurrentWay.PropertyChanged += RefreshWay;
                    }
                    // Adding always opens the footer.
                    this.IsExpanded = true;
                }
                if (e.Action == NotifyCollectionChangedAction.Remove)
                {
                    foreach (TransportWay way in e.OldItems)
                    {
                        // Unsubscribed so a removed route can no longer become current through
                        // RefreshWay.
                        way.PropertyChanged -= RefreshWay;
                        this.RefreshWay(null, null);
                    }

                    // The tile is picked by OldStartingIndex, relying on tile order matching Ways;
                    // one tile is faded and removed per event.
                    var oldView = this.container.Children[e.OldStartingIndex];
                    if (oldView != null)
                    {
                        await oldView.FadeTo(0, 80);
                        this.container.Children.Remove(oldView);
                        oldView = null;
                    }
                    // With routes left, the last one becomes current; with none, CurrentWay keeps
                    // its previous value.
                    if (Ways.Count > 0)
                        this.CurrentWay = Ways.Last();
                }
            }

            // Runs for every event, including the null call from WaysChanged, so the view is
            // repositioned even when nothing was added or removed.
            this.RefreshView();
        }
        #endregion

        #region Methods
        /// <summary>
        /// Badges whose line is in the list start flickering and the others stop; a null or empty
        /// list leaves every badge as it is.
        /// </summary>
        private void AnimateBadges(object value)
        {
            List<TransportBadge> toFlicker = new List<TransportBadge>();

            foreach (var child in this.lines.Children)
            {
                if (child is TransportBadge badge)
                {
                    if (value is List<TransportLine> list)
                    {
                        if (list.Count > 0)
                        {
                            if (list.Contains(badge.Line))
                            {
                                toFlicker.Add(badge);
                            }
                            else
                            {
                                badge.StopFlickering();
                            }
                        }
                    }
                }
            }

            foreach (var badge in toFlicker)
            {
                // Flickering starts only after the scan, so every badge that is not listed has
                // already stopped first.
                badge.StartFlickering(5);
            }

            this.HighlightedLines = null;
        }

        private void RefreshView()
        {
            // Posted to the main thread because callers include collection events and property
            // changes from routes.
            Device.BeginInvokeOnMainThread(() =>
            {
                double total = 0;
                // Tiles slide to cumulative positions over 40 ms, closing gaps left by removed
                // tiles; each target is the sum of earlier widths plus WAY_SPACING.
                for (int i = 0; i < this.container.Children.Count; i++)
                {
                    this.container.Children[i].TranslateTo(total, 0, 40, Easing.CubicInOut);
                    total += this.container.Children[i].Width + WAY_SPACING;
                }

                double translationY;
                if (this.container.Children.Count > 0)
                {
                    if (this.IsExpanded)
                    {
                        // With the default offset of 64, the view rises by 68 to the footer top,
                        // plus 48 to the badge row, plus the badges' height, plus 8; collapsed, it
                        // rises by only 68, leaving just the strip visible.
                        translationY = -VisibleOffset - 8 - 32 - 8 - this.lines.Height - 8 - 4;
                    }
                    else
                    {
                        translationY = -VisibleOffset - 4;
                    }
                }
                else
                {
                    translationY = this.HiddenOffset;
                }

                this.TranslateTo(0, translationY, 160, Easing.CubicInOut);

                if (this.CurrentWay != null)
                {
                    // Skipped when the current route is not in Ways or its tile does not exist
                    // yet.
                    int index = Ways.IndexOf(this.CurrentWay);
                    if (index >= 0 && index < this.container.Children.Count)
                    {
                        // TopLineColor must be a hex colour without the leading '#'.
                        hotPoint.BackgroundColor = Color.FromHex("#" + this.CurrentWay.TopLineColor);
                        double translationX = WAY_PADDING_LEFT;
                        for (int i = 0; i < index; i++)
                        {
                            translationX += this.container.Children[i].Width + WAY_SPACING;
                        }
                        // Centre of the current tile minus half the marker: tiles 60 and 80 wide
                        // with the second current give 16 + 68 + 40 - 4 = 120.
                        translationX += (this.container.Children[index].Width) / 2 - 4;
                        this.hotPoint.TranslateTo(translationX, 0, 160);
                    }
                }

                this.InvalidateLayout();
            });
        }

        /// <summary>
        /// Serves both as a route's PropertyChanged handler, where the sender becomes current, and
        /// as a direct call with a null sender that redraws the current route.
        /// </summary>
        private void RefreshWay(object sender, EventArgs args)
        {
            TransportWay way = sender as TransportWay;
            if (way != null && way != this.currentWay)
            {
                // Written through the field so that CurrentWay's setter does not call back into
                // this method.
                this.currentWay = way;
            }

            // Letter and station name are cleared together when the route or its station is
            // missing, so they never disagree.
            if (CurrentWay != null && CurrentWay.StationA != null)
            {
                this.labelA.Text = CurrentWay.LetterA.ToString();
                this.stationA.Text = CurrentWay.StationA.Name;
            }
            else
            {
                this.labelA.Text = "";
                this.stationA.Text = "";
            }

            if (CurrentWay != null && CurrentWay.StationB != null)
            {
                this.labelB.Text = CurrentWay.LetterB.ToString();
                this.stationB.Text = CurrentWay.StationB.Name;
            }
            else
            {
                this.labelB.Text = "";
                this.stationB.Text = "";
            }

            // The previous route's badges go, also when the current route has no lines.
            this.lines.Children.Clear();
            if (CurrentWay != null && CurrentWay.TransportLinesAcrossPair != null)
            {
                if (CurrentWay.TransportLinesAcrossPair.Count > 0)
                {
                    // Sorted by type order, then name length, then name, so within one type "9"
                    // comes before "10".
                    foreach (TransportLine line in CurrentWay.TransportLinesAcrossPair.OrderBy(l => l.TypeOrder).ThenBy(l => l.Name.Length).ThenBy(l => l.Name).ToList())
                    {
                        TransportBadge badge = new TransportBadge();
                        // Each new badge reports clicks to BadgeClicked, which writes Selected.
                        badge.OnClick += this.BadgeClicked;
                        this.lines.Children.Add(badge);
                        badge.SetLine(line);
                    }
                }
            }

            // Rerun so that the expanded offset follows the new number of badge rows.
            RefreshView();
        }

        private static void SelectedChanged(BindableObject bindable, object oldValue, object newValue)
        {
            TransportWayView transportWayView = (TransportWayView)bindable;
            bool found = false;
            // A badge matches when its Line is == to the selected line; the match fades in and
            // every other badge fades out.
            if (newValue is SelectedObject selectedObject)
            {
                if (selectedObject.Value is TransportLine selectedLine)
                {
                    foreach (var child in transportWayView.lines.Children)
                    {
                        if (child is TransportBadge badge)
                        {
                            if (badge.Line == selectedLine)
                            {
                                found = true;
                                badge.FadeIn();
                            }
                            else
                            {
                                badge.FadeOut();
                            }
                        }
                    }
                }
            }

            // No matching badge, whether from a null value, a non-line value or a line not shown,
            // restores every badge to full and stops flickering.
            if (!found)
            {
                foreach (var child in transportWayView.lines.Children)
                {
                    if (child is TransportBadge badge)
                    {
                        badge.StopFlickering();
                        badge.FadeIn();
                    }
                }
            }
        }
        #endregion

        #region Gestures
        private void Tapped(object sender, EventArgs e)
        {
            if (sender is TransportWayFrame wayFrame)
            {
                // Tapping the current tile toggles expansion; tapping another makes it current and
                // always expands.
                if (this.CurrentWay == wayFrame.Way)
                {
                    this.IsExpanded = !this.IsExpanded;
                }
                else
                {
                    this.CurrentWay = wayFrame.Way;
                    this.IsExpanded = true;
                }
                // The command runs after every tile tap, including one that only toggles
                // expansion.
                if (this.CurrentWayChangedCommand != null && this.CurrentWay != null)
                {
                    this.CurrentWayChangedCommand.Execute(this.CurrentWay);
                }
            }
        }

        private void BadgeClicked(object item)
        {
            // A new SelectedObject is created for every click; it flows out through the TwoWay
            // binding and runs SelectedChanged.
            this.Selected = new SelectedObject(item);
        }
        #endregion
    }
}
