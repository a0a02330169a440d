/*
 * Measures an activity's status bar and navigation bar heights in density-independent pixels. It
 * reads the status bar height from the system dimension resource, then compares the usable display
 * height with the real display height and splits the difference between the two bars.
 */
using System;
using Android.OS;
using Android.Content;
using Android.Content.Res;
using Android.Util;
using Android.App;

namespace TransportMap.Droid
{
    internal class ScreenMeasurement
    {
        public int StatusBarHeight { get; private set; }
        public int NavigationHeight { get; private set; }

        /// <summary>
        /// Both heights stay 0 below API 17, when the real and usable heights are equal, and when
        /// any step throws, because the exception is only written to the console.
        /// </summary>
        public static ScreenMeasurement MeasureScreen(Activity activity)
        {
            ScreenMeasurement measurement = new ScreenMeasurement();
            try
            {
                int statusBarHeight = measurement.GetStatusBarHeight(activity);
                if (Build.VERSION.SdkInt >= BuildVersionCodes.JellyBeanMr1)
                {
                    DisplayMetrics realDisplayMetrics = new DisplayMetrics();
                    activity.WindowManager.DefaultDisplay.GetMetrics(realDisplayMetrics);
                    int fullHeight = realDisplayMetrics.HeightPixels;
                    activity.WindowManager.DefaultDisplay.GetRealMetrics(realDisplayMetrics);
                    int realFullHeight = realDisplayMetrics.HeightPixels;
                    if (realFullHeight > fullHeight)
                    {
                        // Converts the difference to dp and truncates it, so at density 3 a 1 px
                        // difference becomes 0 and falls to the last branch.
                        int navigationBarsHeight = (int)ConvertPixelsToDp(realFullHeight - fullHeight, activity);
                        if (navigationBarsHeight == statusBarHeight)
                        {
                            measurement.NavigationHeight = 0;
                            measurement.StatusBarHeight = statusBarHeight;
                        }
                        else if (navigationBarsHeight <= (statusBarHeight * 2) && navigationBarsHeight > 48)
                        {
                            // A difference over 48 dp and at most twice the status bar is taken to
                            // include the status bar, which is subtracted: a 30 dp status bar and
                            // a 54 dp difference give a 24 dp navigation bar.
                            measurement.NavigationHeight = navigationBarsHeight - statusBarHeight;
                            measurement.StatusBarHeight = statusBarHeight;
                        }
                        else if (navigationBarsHeight > 0)
                        {
                            measurement.NavigationHeight = navigationBarsHeight;
                            measurement.StatusBarHeight = statusBarHeight;
                        }
                        else
                        {
                            measurement.NavigationHeight = 0;
                            measurement.StatusBarHeight = statusBarHeight;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception during measurement operation");
                Console.WriteLine(ex.StackTrace);
            }
            return measurement;
        }

        /// <summary>
        /// Divides by the display density: 63 px at density 2.625 gives 24 dp.
        /// </summary>
        public static float ConvertPixelsToDp(int px, Context context)
        {
            float density = context.Resources.DisplayMetrics.Density;
            return px / density;
        }

        private int GetStatusBarHeight(Activity activity)
        {
            int pixelHeight = 0;
            // GetIdentifier returns 0 when the resource is missing, which leaves the height at 0.
            int resourceId = activity.Resources.GetIdentifier("status_bar_height", "dimen", "android");
            if (resourceId > 0)
                pixelHeight = activity.Resources.GetDimensionPixelSize(resourceId);
            return (int)ConvertPixelsToDp(pixelHeight, activity);
        }
    }
}
