// Stands in for Xamarin.AndroidX.Core (AndroidX.Core.Content.ContextCompat,
// AndroidX.Core.View.ViewCompat) and Xamarin.AndroidX.Lifecycle (ILifecycleObserver and the
// lifecycle-event marks on an observer's methods).
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        /// <summary>The drawable resource decoded for the screen; an unknown id throws NotFoundException.</summary>
        public static Drawable GetDrawable(Context context, int id)
        {
            return new BitmapDrawable(context.Resources, BitmapFactory.DecodeResource(context.Resources, id));
        }
    }
}

namespace AndroidX.Core.View
{
    public static class ViewCompat
    {
        public static void SetElevation(Android.Views.View view, float elevation)
        {
            view.Elevation = elevation;
        }
    }
}

namespace AndroidX.Lifecycle
{
    public interface ILifecycleObserver : Android.Runtime.IJavaObject
    {
    }

    public abstract class Lifecycle : Java.Lang.Object
    {
        /// <summary>The events an observer's methods are marked with.</summary>
        public sealed class Event
        {
            [AttributeUsage(AttributeTargets.Method)]
            public sealed class OnStartAttribute : Attribute
            {
            }

            [AttributeUsage(AttributeTargets.Method)]
            public sealed class OnResumeAttribute : Attribute
            {
            }

            [AttributeUsage(AttributeTargets.Method)]
            public sealed class OnPauseAttribute : Attribute
            {
            }

            [AttributeUsage(AttributeTargets.Method)]
            public sealed class OnStopAttribute : Attribute
            {
            }
        }
    }
}
