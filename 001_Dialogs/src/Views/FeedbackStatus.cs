/*
 * Names three feedback sending states: Idle, Sending and Sent.
 */
using Xamarin.Forms;
using Newtonsoft.Json;
using Dialogs.Model;

namespace Dialogs.Views
{
    public enum FeedbackStatus { Idle, Sending, Sent }
}
