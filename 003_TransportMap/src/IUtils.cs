/*
 * Platform services to share and rate the app, read the device orientation and detect a notch.
 */
using Xamarin.Forms;

namespace TransportMap
{
    public enum DeviceOrientations
    {
        Undefined,
        Landscape,
        Portrait
    }

    public interface IUtils
    {
        void ShareApp();
        void RateApp(string url);
        DeviceOrientations GetOrientation();
        bool IsNotch();
    }
}
