using System.Collections.Generic;
using System.ComponentModel;
using Xamarin.Forms;
using Dialogs.Data;
using Dialogs.Model;
using Dialogs.Views;

namespace Dialogs
{
    /// <summary>
    /// Counts the user's actions and, after enough of them, asks once for an opinion of the app,
    /// leading on to rating or to the feedback page; also sends the feedback form.
    /// </summary>
    public class FeedbackManager : IActionHandler, INotifyPropertyChanged
    {
        //Actions before the opinion dialog is shown by itself
        const int ACTIONS_BEFORE_ASK = 20;

        int actions;
        bool asked;
        FeedbackStatus feedbackStatus = FeedbackStatus.Idle;
        Command sendFeedbackCommand;

        public event PropertyChangedEventHandler PropertyChanged;

        public ShowFeedbackHandler OnShowFeedback { get; set; }
        public RateHandler OnRate { get; set; }
        public Show OnShow { get; set; }
        public FeedbackSentHandler OnFeedbackSent { get; set; }

        /// <summary>
        /// Unix seconds of the purchase, -1 when not purchased; sent with the feedback.
        /// </summary>
        public long PurchaseTime { get; set; }

        public FeedbackStatus FeedbackStatus
        {
            get { return feedbackStatus; }
            set
            {
                feedbackStatus = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(FeedbackStatus)));
            }
        }

        /// <summary>
        /// Takes the List&lt;string&gt; built by FeedbackView.
        /// </summary>
        public Command SendFeedbackCommand => sendFeedbackCommand ?? (sendFeedbackCommand = new Command(o => SendFeedback((List<string>)o)));

        public void DoAction()
        {
            if (!asked && ++actions >= ACTIONS_BEFORE_ASK)
            {
                ShowFeedbackDialog();
            }
        }

        /// <summary>
        /// Asks for an opinion now: Yes leads on to rating, No to the feedback page.
        /// </summary>
        public void ShowFeedbackDialog()
        {
            asked = true;
            Ask("feedback_question", () => Ask("feedback_question_rate", () => OnRate?.Invoke()), () => Ask("feedback_question_improve", () => OnShowFeedback?.Invoke()));
        }

        /// <summary>
        /// The page was closed unsent, so a send still under way must not close it again.
        /// </summary>
        public void SendFeedbackClosed()
        {
            OnFeedbackSent = null;
        }

        //A Yes/No dialog; a button with a handler must close the dialog itself
        void Ask(string tag, OnButtonClick yes, OnButtonClick no = null)
        {
            OnShow?.Invoke(new Dialog
            {
                Title = VResources.Get(tag),
                LeftButtonText = VResources.Get("feedback_question_negative_n"),
                RightButtonText = VResources.Get("feedback_question_positive_y"),
                LeftButtonClick = () => { OnShow?.Invoke(null); no?.Invoke(); },
                RightButtonClick = () => { OnShow?.Invoke(null); yes(); }
            });
        }

        async void SendFeedback(List<string> items)
        {
            FeedbackStatus = FeedbackStatus.Sending;
            if (await TripHubClient.SendFeedbackAsync(PurchaseTime, items))
            {
                FeedbackStatus = FeedbackStatus.Sent;
                OnFeedbackSent?.Invoke();
            }
            else
            {
                FeedbackStatus = FeedbackStatus.Idle;
                OnShow?.Invoke(new Message { Text = VResources.Get("feedback_send_failed"), ButtonText = "OK" });
            }
        }
    }
}
