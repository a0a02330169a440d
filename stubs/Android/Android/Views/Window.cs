// Stands in for Mono.Android's Android.Views.Window, IWindowManager and Display: the activity's
// window (its decor view, flags and layout attributes) on a fixed phone screen of 1080 x 2280
// pixels at density 2.75 (440 dpi), with a 24 dp status bar and a 48 dp navigation bar.
using System;
using Android.Content;
using Android.Util;
using Android.Widget;

namespace Android.Views
{
    public class Window : Java.Lang.Object
    {
        FrameLayout decor;

        public Window(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        /// <summary>The window's top view, laid out over the app's part of the screen.</summary>
        public View DecorView
        {
            get
            {
                if (decor == null)
                {
                    decor = new FrameLayout(Context) { windowToken = new OS.Binder() };
                    DisplayMetrics metrics = Display.AppMetrics();
                    decor.Layout(0, 0, metrics.WidthPixels, metrics.HeightPixels);
                }
                return decor;
            }
        }

        public WindowManagerLayoutParams Attributes { get; } = new WindowManagerLayoutParams();

        public void AddFlags(WindowManagerFlags flags)
        {
            Attributes.Flags |= flags;
        }

        public void SetContentView(View view)
        {
            // Here the view becomes the decor view's only child, while Android puts it in a
            // content frame nested inside the decor view.
            var root = (FrameLayout)DecorView;
            root.RemoveAllViews();
            root.AddView(view);
            view.Layout(0, 0, root.Width, root.Height);
        }
    }

    public class WindowManagerLayoutParams : Java.Lang.Object
    {
        public WindowManagerFlags Flags { get; set; }

        public LayoutInDisplayCutoutMode LayoutInDisplayCutoutMode { get; set; }
    }

    [Flags]
    public enum WindowManagerFlags
    {
        KeepScreenOn = 0x80,
        Fullscreen = 0x400,
    }

    public enum LayoutInDisplayCutoutMode
    {
        Default = 0,
        ShortEdges = 1,
        Never = 2,
    }

    [Flags]
    public enum SoftInput
    {
        AdjustResize = 0x10,
        AdjustPan = 0x20,
    }

    public enum SurfaceOrientation
    {
        Rotation0 = 0,
        Rotation90 = 1,
        Rotation180 = 2,
        Rotation270 = 3,
    }

    public interface IWindowManager : Runtime.IJavaObject
    {
        Display DefaultDisplay { get; }
    }

    sealed class WindowManager : Java.Lang.Object, IWindowManager
    {
        public Display DefaultDisplay { get; } = new Display();
    }

    public sealed class Display : Java.Lang.Object
    {
        const int WidthPixels = 1080;
        const int HeightPixels = 2280;
        const float Density = 2.75f;
        const int NavigationBarDp = 48;

        internal Display()
        {
        }

        /// <summary>The app runs in portrait only.</summary>
        public SurfaceOrientation Rotation => SurfaceOrientation.Rotation0;

        /// <summary>The app's part of the screen: all but the navigation bar.</summary>
        public void GetMetrics(DisplayMetrics outMetrics)
        {
            Fill(outMetrics, HeightPixels - (int)(NavigationBarDp * Density + 0.5f));
        }

        public void GetRealMetrics(DisplayMetrics outMetrics)
        {
            Fill(outMetrics, HeightPixels);
        }

        internal static DisplayMetrics AppMetrics()
        {
            var metrics = new DisplayMetrics();
            new Display().GetMetrics(metrics);
            return metrics;
        }

        static void Fill(DisplayMetrics metrics, int height)
        {
            // Only width, height and density are filled here, while Android also sets fields such
            // as DensityDpi and ScaledDensity.
            metrics.WidthPixels = WidthPixels;
            metrics.HeightPixels = height;
            metrics.Density = Density;
        }
    }
}

namespace Android.Util
{
    public class DisplayMetrics : Java.Lang.Object
    {
        public int WidthPixels { get; set; }

        public int HeightPixels { get; set; }

        public float Density { get; set; }
    }
}

namespace Android.Widget
{
    /// <summary>Stands in for Android.Widget.FrameLayout: every child fills the frame.</summary>
    public class FrameLayout : Views.ViewGroup
    {
        public FrameLayout(Context context)
            : base(context)
        {
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            for (int i = 0; i < ChildCount; i++)
            {
                GetChildAt(i).Layout(0, 0, r - l, b - t);
            }
        }
    }
}
