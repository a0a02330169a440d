/*
 * Cross-platform side of a touch effect, resolved by its registered effect name. OnTouchAction
 * raises TouchAction with the element as the sender.
 */
using Xamarin.Forms;

namespace TransportMap.Touches
{
    public class TouchEffect : RoutingEffect
    {
        public event TouchActionEventHandler TouchAction;

        public TouchEffect() : base("XamarinDocs.TouchEffect")
        {
        }

        /// <summary>
        /// Stored only; nothing in this class reads it.
        /// </summary>
        public bool Capture { set; get; }

        public void OnTouchAction(Element element, TouchActionEventArgs args)
        {
            TouchAction?.Invoke(element, args);
        }
    }
}
