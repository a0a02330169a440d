namespace Dialogs.Model
{
    /// <summary>
    /// Shared callback signature for every dialog and message button; it takes no arguments, so any
    /// context must be captured by the handler.
    /// </summary>
    public delegate void OnButtonClick();

    /// <summary>
    /// A message, displayed with two buttons and a background regulator.
    /// </summary>
    public class Dialog : Message
    {
        /// <summary>
        /// Dialog title. If empty, the dialog will have no title.
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Text displayed by the left button  - if empty, the button is hidden.
        /// </summary>
        public string LeftButtonText { get; set; }

        /// <summary>
        /// Text displayed by the right button - if empty, the button is hidden.
        /// </summary>
        public string RightButtonText { get; set; }

        /// <summary>
        /// Unused!
        /// </summary>
        public new string ButtonText { get; private set; }

        /// <summary>
        /// Unused!
        /// </summary>
        public new OnButtonClick ButtonClick { get; private set; }

        /// <summary>
        /// Callbacks for the two buttons, used in place of the single ButtonClick, which this class
        /// hides and never sets.
        /// </summary>
        public OnButtonClick LeftButtonClick { get; set; }
        public OnButtonClick RightButtonClick { get; set; }


    }
}
