// Stands in for Xamarin.FFImageLoading.Forms' Android renderer: the app shows no cached image, so
// initializing only records the renderer choice.
namespace FFImageLoading.Forms.Platform
{
    public class CachedImageRenderer
    {
        public static bool? FastRenderers { get; private set; }

        public static void Init(bool? enableFastRenderer)
        {
            FastRenderers = enableFastRenderer;
        }
    }
}
