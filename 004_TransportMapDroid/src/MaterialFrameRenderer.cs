using Android.Animation;
using Android.Content;
using Android.OS;
using AndroidX.Core.View;
using TransportMap.View;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms.Platform.Android.AppCompat;
using MaterialFrame = TransportMap.View.MaterialFrame;

[assembly: Xamarin.Forms.ExportRenderer(typeof(MaterialFrame), typeof(TransportMap.Droid.MaterialFrameRenderer))]
namespace TransportMap.Droid
{
    /// <summary>
    /// Shows MaterialFrame with Android elevation, applied on the first attach and again whenever
    /// its Elevation property changes. Below Lollipop, the first API level with platform elevation,
    /// nothing is applied. The value is set on both this renderer's view and its native control.
    /// </summary>
    public class MaterialFrameRenderer : Xamarin.Forms.Platform.Android.AppCompat.FrameRenderer
    {
        public MaterialFrameRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Frame> e)
        {
            base.OnElementChanged(e);

            // A null new element means the frame is being detached, so there is nothing to update.
            if (e.NewElement == null)
            {
                return;
            }

            // Will have no effect if elevation not supported
            UpdateElevation();
        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            // Other property changes are left to the base frame renderer.
            if (e.PropertyName == MaterialFrame.ElevationProperty.PropertyName)
            {
                UpdateElevation();
            }
        }

        void UpdateElevation()
        {
            // Platform elevation not supported, so don't try to use it
            if (Build.VERSION.SdkInt < BuildVersionCodes.Lollipop)
            {
                return;
            }

            // The cast holds because this renderer is only registered for MaterialFrame.
            var materialFrame = (MaterialFrame)Element;

            // An empty StateListAnimator replaces any default one, so no state-driven animation
            // overrides the elevation set below.
            Control.StateListAnimator = new StateListAnimator();
            // Elevation is set on the renderer view and on the control it wraps, both to the same
            // MaterialFrame value.
            ViewCompat.SetElevation(this, materialFrame.Elevation);
            ViewCompat.SetElevation(Control, materialFrame.Elevation);
        }
    }
}
