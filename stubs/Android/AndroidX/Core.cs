// Stands in for Xamarin.AndroidX.Core (AndroidX.Core.Content.ContextCompat,
// AndroidX.Core.View.ViewCompat) and Xamarin.AndroidX.Lifecycle (ILifecycleObserver, the
// lifecycle-event marks on an observer's methods and the lifecycle that calls them).
using System;
using System.Collections.Generic;
using System.Reflection;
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
        public abstract void AddObserver(ILifecycleObserver observer);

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

    /// <summary>
    /// An activity's lifecycle: each event calls the observers' methods marked with it (as AndroidX
    /// does from their annotations); an observer added later is first brought up to the current
    /// state.
    /// </summary>
    sealed class LifecycleRegistry : Lifecycle
    {
        static readonly Type[] upEvents = { typeof(Event.OnStartAttribute), typeof(Event.OnResumeAttribute) };

        readonly List<ILifecycleObserver> observers = new List<ILifecycleObserver>();

        /// <summary>How far up the owner is: 0 created or stopped, 1 started, 2 resumed.</summary>
        int state;

        public override void AddObserver(ILifecycleObserver observer)
        {
            observers.Add(observer);
            for (int i = 0; i < state; i++)
            {
                Call(observer, upEvents[i]);
            }
        }

        internal void HandleLifecycleEvent(Type mark)
        {
            int up = Array.IndexOf(upEvents, mark);
            state = up >= 0 ? up + 1 : (mark == typeof(Event.OnPauseAttribute) ? 1 : 0);
            foreach (var observer in observers.ToArray())
            {
                Call(observer, mark);
            }
        }

        static void Call(ILifecycleObserver observer, Type mark)
        {
            foreach (MethodInfo method in observer.GetType().GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
            {
                if (method.IsDefined(mark))
                {
                    method.Invoke(observer, BindingFlags.DoNotWrapExceptions, null, null, null);
                }
            }
        }
    }
}
