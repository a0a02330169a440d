// Stands in for Mono.Android's Android.Views.MotionEvent: one finger's touch, its action and where
// it is on the view, in pixels.
namespace Android.Views
{
    public sealed class MotionEvent : Java.Lang.Object
    {
        readonly float x, y;

        MotionEvent(MotionEventActions action, float x, float y)
        {
            ActionMasked = action;
            this.x = x;
            this.y = y;
        }

        public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, int metaState)
        {
            return new MotionEvent(action, x, y);
        }

        public MotionEventActions ActionMasked { get; }

        /// <summary>The pointer the action is about: the one finger there is.</summary>
        public int ActionIndex => 0;

        public int GetPointerId(int pointerIndex)
        {
            return pointerIndex;
        }

        public float GetX()
        {
            return x;
        }

        public float GetY()
        {
            return y;
        }
    }

    public enum MotionEventActions
    {
        Down = 0,
        Up = 1,
        Move = 2,
        Cancel = 3,
    }
}
