/*
 * The ExportEffect and ResolutionGroupName attributes let Xamarin.Forms find this class under the
 * effect name XamarinDocs.TouchEffect. OnAttached picks the native view and the shared TouchEffect
 * instance from the element's Effects, and only when it has both does it subscribe OnTouch to the
 * view's Touch event. OnDetached unsubscribes under the same check, so OnTouch runs only while the
 * effect is attached. Each motion event is forwarded to that shared instance's OnTouchAction with
 * the Forms element as the sender.
 */
using System.Linq;

using Android.Views;

using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

using TransportMap.Touches;
using FormsTouchEffect = TransportMap.Touches.TouchEffect;

[assembly: ResolutionGroupName("XamarinDocs")]
[assembly: ExportEffect(typeof(TransportMap.Droid.Touches.TouchEffect), "TouchEffect")]
namespace TransportMap.Droid.Touches
{
    /// <summary>
    /// Android side of the shared TouchEffect: the touch events of the element's view become
    /// OnTouchAction calls, located in device-independent units within the view.
    /// </summary>
    public class TouchEffect : PlatformEffect
    {
        Android.Views.View view;
        FormsTouchEffect formsTouchEffect;

        protected override void OnAttached()
        {
            // A view drawn by its renderer alone (a BoxView) has no control; the renderer then
            // takes the touches.
            view = Control ?? Container;
            // Only an instance of the shared TouchEffect type counts. If the element has none,
            // nothing is subscribed, and OnTouch never runs with a null formsTouchEffect.
            formsTouchEffect = (FormsTouchEffect)Element.Effects.FirstOrDefault(e => e is FormsTouchEffect);

            if (formsTouchEffect != null && view != null)
            {
                view.Touch += OnTouch;
            }
        }

        protected override void OnDetached()
        {
            // This is the same condition as in OnAttached, so the handler is removed only when it
            // was added.
            if (formsTouchEffect != null && view != null)
            {
                view.Touch -= OnTouch;
            }
        }

        void OnTouch(object sender, Android.Views.View.TouchEventArgs args)
        {
            MotionEvent motionEvent = args.Event;
            // Android reports positions in pixels, and Forms works in device-independent units.
            // For example, with Density 2.0 a raw GetX of 300 becomes an X of 150.
            float density = view.Context.Resources.DisplayMetrics.Density;
            Point location = new Point(motionEvent.GetX() / density, motionEvent.GetY() / density);
            // ActionIndex picks the pointer that this event's action belongs to. Different fingers
            // therefore carry different ids.
            long id = motionEvent.GetPointerId(motionEvent.ActionIndex);

            // ActionMasked strips the pointer-index bits from the action. PointerDown and
            // PointerUp, from a second finger, match no case here, so they produce no call.
            switch (motionEvent.ActionMasked)
            {
                case MotionEventActions.Down:
                    // The last argument is true for Pressed and Moved and false for Released and
                    // Cancelled.
                    formsTouchEffect.OnTouchAction(Element, new TouchActionEventArgs(id, TouchActionType.Pressed, location, true));
                    break;

                case MotionEventActions.Move:
                    formsTouchEffect.OnTouchAction(Element, new TouchActionEventArgs(id, TouchActionType.Moved, location, true));
                    break;

                case MotionEventActions.Up:
                    formsTouchEffect.OnTouchAction(Element, new TouchActionEventArgs(id, TouchActionType.Released, location, false));
                    break;

                case MotionEventActions.Cancel:
                    formsTouchEffect.OnTouchAction(Element, new TouchActionEventArgs(id, TouchActionType.Cancelled, location, false));
                    break;
            }
        }
    }
}
