namespace Dialogs.Model
{
    /// <summary>
    /// Base message shown in-app; Dialog derives from it and hides ButtonText and ButtonClick.
    /// </summary>
    public class Message
    {
        public string Text { get; set; }

        /// <summary>
        /// Display a button - if null, the message will be autoclosed after TimeOut.
        /// </summary>
        public string ButtonText { get; set; }

        /// <summary>
        /// Invoked when the single button is pressed.
        /// </summary>
        public OnButtonClick ButtonClick { get; set; }

        /// <summary>
        /// Seconds to wait before autoclose. NOTE: If the user interacts, the timeout is cancelled; Negative number means no timeout.
        /// </summary>
        public int TimeOut { get; set; } = -1;
    }
}
