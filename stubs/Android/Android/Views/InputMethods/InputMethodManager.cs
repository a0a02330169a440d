// Stands in for Mono.Android's Android.Views.InputMethods.InputMethodManager: the soft keyboard.
// Hiding it is shown on the device's output.
using Android.Host;
using Android.OS;

namespace Android.Views.InputMethods
{
    public sealed class InputMethodManager : Java.Lang.Object
    {
        internal InputMethodManager()
        {
        }

        /// <summary>Hides the keyboard over the window the token names; false when it names none.</summary>
        public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags)
        {
            if (windowToken == null)
            {
                return false;
            }
            Screen.Show("(keyboard hidden)");
            return true;
        }
    }

    public enum HideSoftInputFlags
    {
        None = 0,
    }
}
