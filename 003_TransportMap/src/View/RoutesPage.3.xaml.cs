using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TransportMap.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RoutesPage : ContentPage
    {
    }
}
