// Stands in for Xamarin.Google.Android.Material: Snackbar and FloatingActionButton. A snackbar
// with an action is asked on the device's screen (one at a time: a new one takes the old one's
// place) and goes away after its duration.
using System;
using Android.Content;
using Android.Content.Res;
using Android.Host;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Google.Android.Material.Snackbar
{
    public class Snackbar : Java.Lang.Object
    {
        public const int LengthIndefinite = -2;

        static Question current;

        readonly string text;
        readonly int duration;
        string actionText;
        Action<View> action;

        Snackbar(View view, string text, int duration)
        {
            View = view;
            this.text = text;
            this.duration = duration;
        }

        public View View { get; }

        /// <summary>A snackbar needs a view in a window; without one Android throws.</summary>
        public static Snackbar Make(View view, string text, int duration)
        {
            // Only a null view is refused here, so a view that is not in any window passes,
            // although Android throws for it too.
            if (view == null)
            {
                throw new ArgumentException("No suitable parent found from the given view. Please provide a valid view.");
            }
            return new Snackbar(view, text, duration);
        }

        public Snackbar SetAction(string text, Action<View> clickHandler)
        {
            actionText = text;
            action = clickHandler;
            return this;
        }

        public void Show()
        {
            if (current != null)
            {
                Screen.Dismiss(current);
                current = null;
            }
            Question question = null;
            question = Screen.Ask("Snackbar", text, new[] { actionText }, choice =>
            {
                if (current == question)
                {
                    current = null;
                }
                action(View);
            });
            current = question;
            // Only a positive duration in milliseconds dismisses the snackbar here; Android's
            // LENGTH_SHORT (-1) and LENGTH_LONG (0) time out too, but in this stub they stay until
            // replaced or clicked.
            if (duration > 0)
            {
                Looper.MainLooper.PostDelayed(() =>
                {
                    Screen.Dismiss(question);
                    if (current == question)
                    {
                        current = null;
                    }
                }, duration);
            }
        }
    }
}

namespace Google.Android.Material.FloatingActionButton
{
    public class FloatingActionButton : ImageButton
    {
        public const int SizeNormal = 0;
        public const int SizeMini = 1;

        public FloatingActionButton(Context context)
            : base(context)
        {
        }

        public int Size { get; set; } = SizeNormal;

        public ColorStateList BackgroundTintList { get; set; }
    }
}
