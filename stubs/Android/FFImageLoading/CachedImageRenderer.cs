// Stands in for Xamarin.FFImageLoading.Forms' Android renderer: the app shows no cached image, so
// initializing does nothing.
namespace FFImageLoading.Forms.Platform
{
    public class CachedImageRenderer
    {
        public static void Init(bool? enableFastRenderer)
        {
        }
    }
}
