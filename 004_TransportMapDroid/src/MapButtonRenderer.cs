/*
 * Shows the shared MapButton as an Android floating action button. On the first element change it
 * builds the button, picks its size from FABSize, sets its image and tint, and routes its clicks
 * back to the element. Later changes to InkColor or Image are copied onto the existing button.
 * Each layout pass raises the button to the top of its parent. Image file names are turned into
 * drawable resources by cutting the extension.
 */
using System;
using Android.Content;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Xamarin.Forms.Platform.Android;
using TransportMap.Droid;
using CurrentActivity = Plugin.CurrentActivity.CrossCurrentActivity;
using Google.Android.Material.FloatingActionButton;
using AndroidX.Core.Content;
using Xamarin.Forms;
using Button = Xamarin.Forms.Button;

[assembly: ExportRenderer(typeof(TransportMap.MapButton), typeof(MapButtonRenderer))]
namespace TransportMap.Droid
{
    class MapButtonRenderer : ViewRenderer<MapButton, FloatingActionButton>
    {
        /// <summary>
        /// The context passed to the constructor, used only to create the button; image lookup uses
        /// the current activity instead.
        /// </summary>
        Context context;

        public MapButtonRenderer(Context context) : base(context)
        {
            this.context = context;
        }

        protected override void OnElementChanged(ElementChangedEventArgs<MapButton> e)
        {
            base.OnElementChanged(e);

            // Control stays non-null after SetNativeControl, so a later element change does not
            // build a second button.
            if (Control == null)
            {
                FloatingActionButton fab = new FloatingActionButton(context);

                // Only a FABSize of 2 gives the normal size; 0, 1 or any other value gives the
                // mini size.
                if (Element.FABSize == 2)
                {
                    fab.Size = FloatingActionButton.SizeNormal;
                }
                else
                {
                    fab.Size = FloatingActionButton.SizeMini;
                }

                // Set before the button is attached, so the first tap already reaches OnFABClick.
                fab.Click += OnFABClick;
                fab.SetImageDrawable(GetDrawableImage(Element.Image));
                fab.BackgroundTintList = ColorStateList.ValueOf(Element.InkColor.ToAndroid());

                SetNativeControl(fab);
            }
        }
        /// <summary>
        /// Raises the Forms Clicked event through IButtonController first, then calls the element's
        /// own ButtonNativeClick, so both paths see each tap.
        /// </summary>
        void OnFABClick(object sender, EventArgs e)
        {
            ((IButtonController)Element).SendClicked();
            Element.ButtonNativeClick();
        }
        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            base.OnLayout(changed, l, t, r, b);
            // BringToFront moves the button to the top of its parent's drawing order, so views the
            // parent lays out with it do not cover it.
            Control.BringToFront();
        }
        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (e.PropertyName == MapButton.InkColorProperty.PropertyName)
            {
                // The tint list changes, as at creation, so the button keeps its shaped background.
                Control.BackgroundTintList = ColorStateList.ValueOf(Element.InkColor.ToAndroid());
            }
            if (e.PropertyName == Button.ImageProperty.PropertyName)
            {
                Control.SetImageDrawable(GetDrawableImage(Element.Image));
            }
        }
        /// <summary>
        /// Strips the extension, if any, and looks the name up as a drawable, e.g. "zoom_in.png"
        /// becomes "zoom_in".
        /// </summary>
        Drawable GetDrawableImage(FileImageSource buttonImage)
        {
            // The drawable is read through the current activity's resources, not through the
            // context field.
            Context context = CurrentActivity.Current.Activity;

            // Only the first dot counts: "a.b.png" becomes "a", and a name with no dot is used as
            // it is.
            int dot = buttonImage.File.IndexOf(".");
            string buttonImageName = dot < 0 ? buttonImage.File : buttonImage.File.Substring(0, dot);
            // GetIdentifier returns 0 when no drawable has that name; the button then shows none.
            int resId = context.Resources.GetIdentifier(buttonImageName, "drawable", Context.PackageName);
            return resId == 0 ? null : ContextCompat.GetDrawable(context, resId);
        }
    }
}
