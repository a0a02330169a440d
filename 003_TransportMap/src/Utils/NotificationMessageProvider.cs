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
        /// Both duration -1 and actionText "OK" are defaults, so callers may omit them.
        /// </summary>
        void Notify(string message, PostAction action, int duration = -1, string actionText = "OK");
    }
}
