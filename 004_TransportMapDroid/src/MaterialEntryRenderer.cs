/*
 * Replaces the renderer for every Xamarin.Forms Entry in the app, not only for one custom type.
 * Once the native text field exists it gets a transparent background, which removes the platform's
 * underline, and keyboard suggestions are turned off.
 */
using Android.Content;
using Android.Graphics.Drawables;
using Xamarin.Forms.Platform.Android;
using TransportMap.Droid;
using Entry = Xamarin.Forms.Entry;
using EntryRenderer = Xamarin.Forms.Platform.Android.EntryRenderer;
using ElementChangedEventArgs = Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Xamarin.Forms.Entry>;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Entry), typeof(MaterialEntryRenderer))]
namespace TransportMap.Droid
{
    public class MaterialEntryRenderer : EntryRenderer
    {
        public MaterialEntryRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs e)
        {
            base.OnElementChanged(e);

            // Control is null when no native field was created, and the styling is then skipped.
            if (Control != null)
            {
                // Remove line
                GradientDrawable gd = new GradientDrawable();
                // A transparent GradientDrawable replaces the default background drawable that
                // draws the underline.
                gd.SetColor(Android.Graphics.Color.Transparent.ToArgb());
                Control.SetBackground(gd);

                // Disable suggestions
                Control.SetRawInputType(Android.Text.InputTypes.TextFlagNoSuggestions);
            }
        }
    }
}
