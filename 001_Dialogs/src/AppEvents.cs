/*
 * Declares an app-kind enum and parameterless callback delegates for rating, unlocking and
 * feedback.
 */
namespace Dialogs
{
    public enum AppType { Undefined, Guide, Transport }
    public delegate void RateHandler();
    public delegate void Unlock();

    public delegate void FeedbackSentHandler();
    public delegate void ShowFeedbackHandler();
}
