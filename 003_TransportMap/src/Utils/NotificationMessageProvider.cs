namespace TransportMap.Utils
{
    /// <summary>
    /// Post action delegate.
    /// </summary>
    public delegate void PostAction();
    
    /// <summary>
    /// User notification interface.
    /// </summary>
    public interface INotify
    {
        /// <summary>
        /// No action, duration -1 and positiveButtonTitle "OK" are defaults, so callers may omit them.
        /// </summary>
        void Notify(string message, PostAction onClickCommand = null, int duration = -1, string positiveButtonTitle = "OK");
    }
}
