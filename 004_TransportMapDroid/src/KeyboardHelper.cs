/*
 * Hides the soft keyboard on Android for the shared IKeyboardHelper, which the Dependency
 * attribute registers with Xamarin.Forms. It takes the foreground activity from
 * CrossCurrentActivity and asks the input method manager to hide the keyboard for that activity's
 * whole window.
 */
using Android.Content;
using Android.Views.InputMethods;

using Plugin.CurrentActivity;
using Xamarin.Forms;

[assembly: Dependency(typeof(TransportMap.Droid.KeyboardHelper))]
namespace TransportMap.Droid
{
    /// <summary>
    /// Hides the soft keyboard over the current activity's window.
    /// </summary>
    public class KeyboardHelper : IKeyboardHelper
    {
        public void HideKeyboard()
        {
            var activity = CrossCurrentActivity.Current.Activity;
            var inputMethodManager = (InputMethodManager)activity.GetSystemService(Context.InputMethodService);
            inputMethodManager.HideSoftInputFromWindow(activity.Window.DecorView.WindowToken, HideSoftInputFlags.None);
        }
    }
}
