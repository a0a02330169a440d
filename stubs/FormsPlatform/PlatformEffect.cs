// Stands in for Xamarin.Forms.Platform.Android's PlatformEffect: an effect on Android, given the
// renderer of the element it is attached to as its Container and the renderer's native control
// (if any) as its Control. The renderer attaches it (OnAttached) once it renders the element and
// detaches it (OnDetached) when it stops.
using AView = Android.Views.View;

namespace Xamarin.Forms.Platform.Android
{
    public abstract class PlatformEffect : PlatformEffect<global::Android.Views.ViewGroup, AView>
    {
    }
}
