using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using TransportMap.Data;
using TransportMap.Model;
using Xamarin.Forms;

namespace TransportMap.View
{
    /// <summary>
    /// Display a Searchbar intented to search for transport line, and a static button.
    /// Might be display at top of a page.
    /// </summary>
    public class SearchView : MaterialFrame
    {
        #region Public Fields
        /// <summary>
        /// Default Height for this view.
        /// </summary>
        public const double DEFAULT_HEIGHT = 46;
        #endregion

        #region Constant
        /// <summary>
        /// Maximum number of Lines displayed until a More label is added.
        /// </summary>
        private const int MAX_LINES = 20;
        /// <summary>
        /// Maximum number of Stations displayed until a More label is added.
        /// </summary>
        private const int MAX_STATIONS = 10;
        #endregion

        #region Public Events
        /// <summary>
        /// On menu button (three dot) clicked.
        /// </summary>
        public event EventHandler<EventArgs> MenuTapped;
        #endregion

        #region Public BindableProperties
        /// <summary>
        /// Placeholder of the main search bar
        /// </summary>
        public static readonly BindableProperty PlaceholderProperty = BindableProperty.Create(nameof(Placeholder), typeof(string), typeof(SearchView), default(string), BindingMode.OneWay, null, PlaceholderChanged);
        /// <summary>
        /// Transport Lines that has been found according to SearchText
        /// </summary>
        public static readonly BindableProperty LineResultsProperty = BindableProperty.Create(nameof(LineResults), typeof(List<TransportLine>), typeof(SearchView), null, BindingMode.OneWay, null, ResultsPropertyChanged);
        /// <summary>
        /// Search text to filled the Lines and Stations lists from the database.
        /// A SelectedObject may also be filled from this text (si the text is an Id).
        /// </summary>
        public static readonly BindableProperty SearchTextProperty = BindableProperty.Create(nameof(SearchText), typeof(string), typeof(SearchView), default(string), BindingMode.TwoWay, null, SearchTextPropertyChanged);
        /// <summary>
        /// The selected Found Line badges or Found Station badges
        /// </summary>
        public static readonly BindableProperty SelectedProperty = BindableProperty.Create(nameof(Selected), typeof(SelectedObject), typeof(SearchView), null, BindingMode.TwoWay, null, SelectedChanged);
        /// <summary>
        /// Transport Stations that has been found according to SearchText.
        /// </summary>
        public static readonly BindableProperty StationResultsProperty = BindableProperty.Create(nameof(StationResults), typeof(List<TransportStation>), typeof(SearchView), null, BindingMode.OneWay, null, ResultsPropertyChanged);
        #endregion

        #region Public Properties
        /// <summary>
        /// Placeholder of the main search bar
        /// </summary>
        public string Placeholder
        {
            get => (string)GetValue(PlaceholderProperty);
            set => SetValue(PlaceholderProperty, value);
        }
        /// <summary>
        /// Transport Lines that has been found according to SearchText
        /// </summary>
        public List<TransportLine> LineResults
        {
            get => (List<TransportLine>)GetValue(LineResultsProperty);
            set => SetValue(LineResultsProperty, value);
        }
        /// <summary>
        /// Search text to filled the Lines and Stations lists from the database.
        /// A SelectedObject may also be filled from this text (si the text is an Id).
        /// </summary>
        public string SearchText
        {
            get => (string)GetValue(SearchTextProperty);
            set => SetValue(SearchTextProperty, value);
        }
        /// <summary>
        /// The selected Found Line badges or Found Station badges
        /// Only a single object may be selected at the moment.
        /// </summary>
        public SelectedObject Selected
        {
            get => (SelectedObject)GetValue(SelectedProperty);
            set => SetValue(SelectedProperty, value);
        }
        /// <summary>
        /// Transport Stations that has been found according to SearchText.
        /// </summary>
        public List<TransportStation> StationResults
        {
            get => (List<TransportStation>)GetValue(StationResultsProperty);
            set => SetValue(StationResultsProperty, value);
        }
        #endregion

        #region UI Objects
        /// <summary>
        /// List of the displayed Lines badges.
        /// </summary>
        private readonly List<TransportBadge> lineBadges;
        /// <summary>
        /// List of the displayed Stations badges.
        /// </summary>
        private readonly List<TransportBadge> stationBadges;
        /// <summary>
        /// Main search bar
        /// </summary>
        private readonly Entry searchBar;
        /// <summary>
        /// Display Lines badges from search results.
        /// </summary>
        private FlexLayout lines;
        /// <summary>
        /// "Lines" label
        /// </summary>
        private Label linesLabel;
        /// <summary>
        /// More lines label (+X) when LineResults.Count > lineBadges.Count
        /// </summary>
        private Label linesMore;

        /// <summary>
        /// Display Stations badges from search results.
        /// </summary>
        private FlexLayout stations;
        /// <summary>
        /// "Stations" label
        /// </summary>
        private Label stationsLabel;

        /// <summary>
        /// More stations label (+X) when StationResults.Count > stationBadges.Count
        /// </summary>
        private Label stationsMore;
        /// <summary>
        /// Close button to clear search bar and badge selected
        /// </summary>
        private ImageButton close;
        /// <summary>
        /// Main container.
        /// </summary>
        private RelativeLayout container;
        #endregion

        #region Others UI Objects
        /// <summary>
        /// The badge currently selected. Is not one of lineBadges or stationBadges.
        /// </summary>
        private TransportBadge badge;
        /// <summary>
        /// Last known height of the View.
        /// Useful to prevent height animation if the value is the same.
        /// </summary>
        private double lastHeight;
        #endregion

        #region Constructor
        /// <summary>
        /// Builds the whole card once. Every badge, label and layout is created here and reused, so
        /// later refreshes only change content and visibility.
        /// </summary>
        public SearchView()
        {
            // The badge lists must exist before the loops below fill them. They are readonly, so
            // this constructor is the only place they can be assigned.
            lineBadges = new List<TransportBadge>();
            stationBadges = new List<TransportBadge>();

            //Container
            BackgroundColor = Color.White;
            BorderColor = Color.White;
            CornerRadius = 8;
            Elevation = 4;
            HasShadow = false;
            Padding = new Thickness(0);
            Content = container = new RelativeLayout();

            //Search bar
            searchBar = new MaterialEntry()
            {
                FontFamily = "Nunito-Regular",
                Placeholder = Placeholder,
                TextColor = Color.Black
            };
            // The Text is pushed into SearchText, which is the two-way bindable the page observes.
            searchBar.TextChanged += SearchBarTextChanged;
            // Focused and Unfocused share one handler, so the results and the badge or bar
            // crossfade refresh on both gaining and losing focus.
            searchBar.Focused += SearchBarFocused;
            searchBar.Unfocused += SearchBarFocused;
            // The width is the parent width minus 68, which leaves room on the right for the close
            // and menu buttons.
            container.Children.Add(searchBar,
                Constraint.Constant(12),
                Constraint.Constant(2),
                Constraint.RelativeToParent(parent => { return parent.Width - 68; }));

            // On iOS the entry is shifted down 9 units to line up with the other platforms.
            if (Device.RuntimePlatform == Device.iOS)
                searchBar.TranslationY = 9;

            //Selected
            badge = new TransportBadge
            {
                MaxLineNameLength = 50,
                Opacity = 0
            };
            // The selected badge sits over the search bar at 14,14 and starts transparent.
            // RefreshView shows it only while something is selected and the bar is not focused.
            container.Children.Add(badge,
                Constraint.Constant(14),
                Constraint.Constant(14));

            //Close button
            close = new ImageButton()
            {
                Icon = "ic_close_grey600_24dp.png",
                IsVisible = false,
                HasShadow = false,
                Padding = new Thickness(11, 11)
            };
            close.Clicked += CloseClicked;
            // The close button is placed at width minus 92, just left of the menu button, which
            // sits at width minus 46. Both are 46 by 46, the collapsed height.
            container.Children.Add(close,
                Constraint.RelativeToParent(parent => { return parent.Width - 92; }),
                Constraint.Constant(0),
                Constraint.Constant(DEFAULT_HEIGHT),
                Constraint.Constant(DEFAULT_HEIGHT));

            //Menu button
            ImageButton button = new ImageButton()
            {
                Icon = "ic_more_vert_grey600_24dp.png",
                HasShadow = false,
                Padding = new Thickness(11, 11)
            };
            button.Clicked += MenuButtonClicked;
            container.Children.Add(button,
                Constraint.RelativeToParent(parent => { return parent.Width - DEFAULT_HEIGHT; }),
                Constraint.Constant(0),
                Constraint.Constant(DEFAULT_HEIGHT),
                Constraint.Constant(DEFAULT_HEIGHT));

            //Results
            StackLayout stack = new StackLayout()
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 8
            };
            // The results stack starts at y 48, just below the 46-high bar. Its width is the
            // parent width minus 12 on each side.
            container.Children.Add(stack,
                Constraint.Constant(12),
                Constraint.Constant(48),
                Constraint.RelativeToParent(parent => { return parent.Width - 24; }));

            stack.Children.Add(linesLabel = new LabelNunito()
            {
                NunitoStyle = "SemiBold",
                Text = VResources.Get("search_lines"),
                TextColor = Color.Gray
            });
            // A fixed pool of MAX_LINES badges is made once. Results beyond the pool are not drawn
            // but counted in linesMore.
            for (int i = 0; i < MAX_LINES; i++)
            {
                TransportBadge transportBadge = new TransportBadge();
                transportBadge.OnClick += BadgeClicked;
                lineBadges.Add(transportBadge);
            }
            stack.Children.Add(lines = new FlexLayout
            {
                AlignItems = FlexAlignItems.Start,
                Direction = FlexDirection.Row,
                JustifyContent = FlexJustify.Start,
                Wrap = FlexWrap.Wrap
            });

            // linesMore is not added to the stack here. ResultsCollectionChanged adds it to the
            // lines flex only when results overflow the pool.
            linesMore = new Label()
            {
                Text = "",
                TextColor = Color.Black,
                Padding = new Thickness(8, 0)
            };

            stack.Children.Add(stationsLabel = new LabelNunito
            {
                NunitoStyle = "SemiBold",
                Text = VResources.Get("search_stations"),
                TextColor = Color.Gray
            });
            // Same pooling for stations, capped at MAX_STATIONS.
            for (int i = 0; i < MAX_STATIONS; i++)
            {
                TransportBadge transportBadge = new TransportBadge();
                transportBadge.OnClick += BadgeClicked;
                stationBadges.Add(transportBadge);
            }
            stack.Children.Add(stations = new FlexLayout
            {
                AlignItems = FlexAlignItems.Start,
                Direction = FlexDirection.Row,
                JustifyContent = FlexJustify.Start,
                Wrap = FlexWrap.Wrap
            });

            // Like linesMore, this label joins the stations flex only on overflow.
            stationsMore = new LabelNunito()
            {
                Text = "",
                TextColor = Color.Black,
                Padding = new Thickness(8, 0)
            };

            // The view starts collapsed to the bar height. RefreshView grows it when results are
            // shown.
            HeightRequest = DEFAULT_HEIGHT;
        }

        #endregion

        #region Bindable Properties

        /// <summary>
        /// Change the placeholder of the search bar.
        /// </summary>
        private static void PlaceholderChanged(BindableObject bindable, object oldValue, object newValue)
        {
            SearchView searchView = (SearchView)bindable;
            string newText = newValue as string;
            // A null placeholder is ignored, so the bar keeps its previous placeholder.
            if (newText != null)
                searchView.searchBar.Placeholder = newText;
        }
        /// <summary>
        /// Refresh the view (and display results)
        /// according to given search results
        /// </summary>
        private static void ResultsPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            SearchView searchView = (SearchView)bindable;
            // Both result properties route here. The collection-change handler is reused with null
            // arguments because it reads only the properties.
            searchView.ResultsCollectionChanged(null, null);
        }
        /// <summary>
        /// Search Bar Text Property Changed
        /// </summary>
        private static void SearchTextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            SearchView searchView = (SearchView)bindable;
            string newText = newValue as string;
            // The equality check breaks the loop with SearchBarTextChanged, which writes
            // SearchText back from the bar. Null is ignored here, so clearing the bar never comes
            // back through this path.
            if (newText != null && !newText.Equals(searchView.searchBar.Text))
                searchView.searchBar.Text = newText;
        }
        /// <summary>
        /// Change the selected badge.
        /// </summary>
        private static void SelectedChanged(BindableObject bindable, object oldValue, object newValue)
        {
            SearchView searchView = (SearchView)bindable;
            // Unfocusing first lets RefreshView show the selected badge instead of the text bar.
            searchView.searchBar.Unfocus();

            // Any value that is neither a line nor a station, null included, falls to the else
            // branch and clears the badge.
            if (newValue is SelectedObject && (newValue as SelectedObject).Value is TransportLine)
            {
                TransportLine line = (newValue as SelectedObject).Value as TransportLine;
                searchView.badge.SetLine(line);
            }
            else if (newValue is SelectedObject && (newValue as SelectedObject).Value is TransportStation)
            {
                TransportStation st = (newValue as SelectedObject).Value as TransportStation;
                searchView.badge.SetStation(st);
            }
            else
                //Clear selected badge
                searchView.badge.SetLine(null);

            //Refresh display
            searchView.RefreshView();
        }

        #endregion

        #region Events Methods
        /// <summary>
        /// On badge clicked : called when a Found Line badge or Found Station badge is clicked.
        /// Set the value of the Selected
        /// </summary>
        private void BadgeClicked(object item)
        {
            // Clear selected and set a new SelectedObject to be triggered again.
            this.Selected = new SelectedObject (item) { Focus = true };
        }

        /// <summary>
        /// On close button clicked : clear search bar and badge selected
        /// </summary>
        private void CloseClicked(object sender, EventArgs e)
        {
            // Setting Text to null raises TextChanged, which sets SearchText to null as well.
            searchBar.Text = null;
            Selected = null;
        }

        /// <summary>
        /// On menu button clicked (three dot) : pop a menu with actions
        /// </summary>
        private void MenuButtonClicked(object sender, EventArgs e)
        {
            // The sender passed on is the menu button, not this view.
            MenuTapped?.Invoke(sender, e);
        }
        /// <summary>
        /// Refresh the display : update height request according to the size of labels and badges.
        /// </summary>
        private async void RefreshView()
        {
            // The selection is read from the badge, which SelectedChanged updates before calling
            // RefreshView.
            bool badgeSelected = badge.Line != null || badge.Station != null;

            //Automatic Display/Hide of Lines / Stations Found / Badge 
            Device.BeginInvokeOnMainThread(() =>
            {
                close.IsVisible = badgeSelected;

            });
            // The badge and the bar crossfade in sequence, 80 ms each. The badge fades first, then
            // the bar, and each awaits the previous step.
            await badge.FadeTo(badgeSelected && !searchBar.IsFocused ? 1 : 0, 80);
            Device.BeginInvokeOnMainThread(() =>
            {
                badge.IsVisible = badgeSelected && !searchBar.IsFocused;
            });
            await searchBar.FadeTo(badgeSelected && !searchBar.IsFocused ? 0 : 1, 80);


            Device.BeginInvokeOnMainThread(() =>
            {
                // Results are listed only while the bar is focused, so unfocusing collapses the
                // card even when results exist.
                lines.IsVisible = linesLabel.IsVisible = searchBar.IsFocused && LineResults != null && LineResults.Count > 0;
                stations.IsVisible = stationsLabel.IsVisible = searchBar.IsFocused && StationResults != null && StationResults.Count > 0;

                //Refresh Height according to display
                double h = DEFAULT_HEIGHT;
                if (lines != null && stations != null)
                {
                    if (lines.IsVisible)
                        h += linesLabel.Height + 8 + lines.Height + 8;

                    if (stations.IsVisible)
                        h += stationsLabel.Height + 8 + stations.Height + 8;
                }
                // Setting HeightRequest only when it differs avoids re-running layout with an
                // unchanged height.
                if (h != lastHeight)
                {
                    lastHeight = h;
                    HeightRequest = h;
                }

                // Layout is invalidated on every refresh because visibility may change even when
                // the height does not.
                InvalidateLayout();
            });
        }

        /// <summary>
        /// When Lines and Stations results collections changed
        /// </summary>
        private void ResultsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Children are cleared first because the pooled badges are re-added, and a badge can
            // have only one parent.
            lines.Children.Clear();
            stations.Children.Clear();
            // Both lists must be non-null. If either is null, the flexes stay empty.
            if (LineResults != null && StationResults != null)
            {
                // Both the result count and the pool size bound the index. For example, 25 lines
                // fill the 20 badges and the label reads "+5".
                for (int i = 0; i < LineResults.Count && i < lineBadges.Count; i++)
                {
                    lineBadges[i].SetLine(LineResults[i]);
                    lines.Children.Add(lineBadges[i]);
                }
                for (int i = 0; i < StationResults.Count && i < stationBadges.Count; i++)
                {
                    stationBadges[i].SetStation(StationResults[i]);
                    stations.Children.Add(stationBadges[i]);
                }

                // The more label goes last, after the badges in the flex.
                if (LineResults.Count > lineBadges.Count)
                {
                    linesMore.Text = $"+{LineResults.Count - lineBadges.Count}";
                    lines.Children.Add(linesMore);
                }
                if (StationResults.Count > stationBadges.Count)
                {
                    stationsMore.Text = $"+{StationResults.Count - stationBadges.Count}";
                    stations.Children.Add(stationsMore);
                }
            }

            RefreshView();
        }

        /// <summary>
        /// Search bar gone focus or lost focus
        /// </summary>
        private void SearchBarFocused(object sender, FocusEventArgs e)
        {
            RefreshView();
        }
        /// <summary>
        /// Search bar text changed
        /// </summary>
        private void SearchBarTextChanged(object sender, TextChangedEventArgs e)
        {
            // This mirrors user typing into the bindable property.
            SearchText = searchBar.Text;
        }
        #endregion
    }
}
