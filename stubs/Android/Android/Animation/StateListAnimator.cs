// Stands in for Mono.Android's Android.Animation.StateListAnimator: the animations a view runs on
// state changes; an empty one runs none.
namespace Android.Animation
{
    public class StateListAnimator : Java.Lang.Object
    {
    }
}
