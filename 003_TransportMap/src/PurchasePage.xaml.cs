/*
 * Purchase screen bound to the shared MapVM instance, with the navigation bar hidden; stop and
 * schedule options show only when the local database reports such data, and cancelling closes the
 * modal page.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TransportMap
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PurchasePage : ContentPage
    {
        public PurchasePage()
        {
            InitializeComponent();

            BindingContext = MapVM.Instance;
            NavigationPage.SetHasNavigationBar(this, false);

            // CheckOptions is async void, so the constructor returns before the option visibility
            // is set by the database checks.
            CheckOptions();
        }

		async void CheckOptions()
		{
			ppStopsOption.IsVisible = ppStopsOptionHint.IsVisible = await App.Database.HasStopsAsync();
			ppScheduleOption.IsVisible = ppScheduleOptionHint.IsVisible = await App.Database.HasSheduleAsync();
		}

		void CancelTapped(object sender, EventArgs e)
        {
            Navigation.PopModalAsync();
        }
    }
}
