using Xamarin.Forms;

namespace TransportMap.Touches
{
    /// <summary>
    /// Touch action types.
    /// </summary>
    public enum TouchActionType { Entered, Pressed, Moved, Released, Exited, Cancelled }

    /// <summary>
    /// Represents the method that will handle the TouchAction event raised by a TouchEffect.
    /// </summary>
    /// <param name="sender">Touch effect raising the event.</param>
    /// <param name="args">Raised event arguments.</param>
    public delegate void TouchActionEventHandler(object sender, TouchActionEventArgs args);
}
