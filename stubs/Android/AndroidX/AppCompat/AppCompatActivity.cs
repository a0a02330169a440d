// Stands in for AndroidX.AppCompat.App.AppCompatActivity (Xamarin.AndroidX.AppCompat): an
// activity with the support library's theme; here it adds nothing to Activity.
namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : Android.App.Activity
    {
    }
}
