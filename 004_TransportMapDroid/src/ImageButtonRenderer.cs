using System;
using Android.Content;
using Xamarin.Forms.Platform.Android;
using ImageButton = TransportMap.View.ImageButton;

[assembly: Xamarin.Forms.ExportRenderer(typeof(ImageButton), typeof(TransportMap.Droid.ImageButtonRenderer))]
namespace TransportMap.Droid
{
    /// <summary>
    /// Frame renderer that passes a click on the native view to ImageButton.NativeClick.
    /// </summary>
    public class ImageButtonRenderer : Xamarin.Forms.Platform.Android.AppCompat.FrameRenderer
    {
        public ImageButtonRenderer(Context context) : base(context)
        {
            Click += OnClick;
        }

        void OnClick(object sender, EventArgs e)
        {
            (Element as ImageButton)?.NativeClick();
        }
    }
}
