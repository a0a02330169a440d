using System;
using TransportMap.Model;
using TransportMap.ViewModel;
using Xamarin.Forms;

namespace TransportMap.View
{
    public partial class RoutesPage : ContentPage
    {
        public RoutesPage()
        {
            InitializeComponent();
        }

        void InitializeComponent()
        {
            root = this;
            BackgroundColor = Color.White;

            var layout = new RelativeLayout
            {
                BackgroundColor = Color.White
            };

            pageLabel = new LabelNunito
            {
                FontSize = 18,
                NunitoStyle = "SemiBold",
                TextColor = Color.Black,
                VerticalTextAlignment = TextAlignment.Center
            };
            RelativeLayout.SetXConstraint(pageLabel, Constraint.RelativeToParent(parent => 16));
            RelativeLayout.SetWidthConstraint(pageLabel, Constraint.RelativeToParent(parent => parent.Width - 66));
            RelativeLayout.SetHeightConstraint(pageLabel, Constraint.RelativeToParent(parent => 24));
            pageLabel.SetBinding(Label.TextProperty, "LabelRoutesTitle");
            layout.Children.Add(pageLabel);

            list = new ListView
            {
                BackgroundColor = Color.White,
                RowHeight = 76
            };
            list.SetBinding(ListView.ItemsSourceProperty, "RoutesList");
            list.ItemTapped += ListItemTapped;
            RelativeLayout.SetWidthConstraint(list, Constraint.RelativeToParent(parent => parent.Width));
            list.SetBinding(ListView.SelectedItemProperty, "SelectedRoute");
            var routeTemplate = new RouteTemplateLoader { root = this };
            list.ItemTemplate = new DataTemplate(routeTemplate.LoadDataTemplate);
            list.Footer = new BoxView { HeightRequest = 108 };
            layout.Children.Add(list);

            closeButton = new ImageButton
            {
                Icon = ImageSource.FromFile("ic_close_grey600_24dp.png"),
                Padding = new Thickness(14)
            };
            closeButton.Clicked += CloseTapped;
            RelativeLayout.SetXConstraint(closeButton, Constraint.RelativeToParent(parent => parent.Width - 52));
            RelativeLayout.SetWidthConstraint(closeButton, Constraint.RelativeToParent(parent => 52));
            RelativeLayout.SetHeightConstraint(closeButton, Constraint.RelativeToParent(parent => 52));
            layout.Children.Add(closeButton);

            Content = layout;
        }

        void CloseTapped (object sender, EventArgs e)
        {
            // Reuses the base back-navigation so the close button behaves like the hardware back
            // button.
            base.OnBackButtonPressed();
        }

        void ListItemTapped(object sender, ItemTappedEventArgs e)
        {
            ListView lv = (ListView)sender;
            if (lv.SelectedItem == null)
                return;
            // Clearing the selection drops the tap highlight; the null check above stops the
            // re-entrant call this assignment may trigger from doing anything further.
            lv.SelectedItem = null;
        }
    }
}
