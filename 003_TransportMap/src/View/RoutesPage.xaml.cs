/*
 * Lists routes on a modal page bound to the shared MapVM, shifting its controls down by the notch
 * height and loading routes when built. Close or item taps pop the modal, and an item tap then
 * hands that item to MapVM.
 */
using System;
using TransportMap;
using TransportMap.Model;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TransportMap.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RoutesPage : ContentPage
    {
        private double notchHeight = 0;

        public RoutesPage()
        {
            InitializeComponent();
            BindingContext = MapVM.Instance;
            // A zero or negative notch height leaves the offset at 0.
            if (MapVM.Instance.NotchHeightInDp > 0)
            {
                notchHeight = MapVM.Instance.NotchHeightInDp;
            }

            RelativeLayout.SetYConstraint(closeButton, Constraint.Constant(notchHeight));
            RelativeLayout.SetYConstraint(pageLabel, Constraint.Constant(14 + notchHeight));

            RelativeLayout.SetYConstraint(list, Constraint.Constant(52 + notchHeight));
            // The list's top and height both use 52 + notch, so it fills the parent to the bottom:
            // with notch 30 and parent height 800, it spans y 82 to 800.
            RelativeLayout.SetHeightConstraint(list, Constraint
                .RelativeToParent(parent => parent.Height - 52 - notchHeight));



            MapVM.Instance.LoadRoutes();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            MapVM.Instance.CurrentPage = Pages.ROUTES;
        }

        private async void CloseTapped(object sender, EventArgs e)
        {
            await Navigation.PopModalAsync();
        }

        private async void ListItemTapped(object sender, ItemTappedEventArgs e)
        {
            await Navigation.PopModalAsync();
            // Runs only after the modal has finished closing.
            MapVM.Instance.ShowRoute(e.Item);
        }
    }
}
