/*
 * A feedback form that fills its labels, editor placeholders and submit button from localized
 * resources, then gathers the user's answers. Setting the bindable FeedbackStatus re-runs
 * RefreshView through its change callback, which sets the button's text and enabled state.
 * Pressing submit gathers the checked options and typed text into a list of strings and passes it
 * to the bound SendFeedbackCommand. The two font setters push fonts straight onto the named
 * controls.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

using Dialogs.Data;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dialogs.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FeedbackView : ContentView
    {
        /// <summary>
        /// Defaults to Idle. Every change of value calls FeedbackStatusChanged, which redraws the
        /// form.
        /// </summary>
        public static readonly BindableProperty FeedbackStatusProperty =
            BindableProperty.Create(
                "FeedbackStatus",
                typeof(FeedbackStatus),
                typeof(FeedbackView),
                FeedbackStatus.Idle,
                propertyChanged: FeedbackStatusChanged
            );

        public static readonly BindableProperty SendFeedbackCommandProperty =
            BindableProperty.Create(
                "SendFeedbackCommand",
                typeof(Command),
                typeof(FeedbackView),
                default(Command)
            );

        /// <summary>
        /// Write-only. It applies one font to the option labels and both editors, while the section
        /// titles and the button take TitleFontFamily.
        /// </summary>
        public string FontFamily
        {
            set
            {
                nwOfflineModeLabel.FontFamily = value;
                nwMapLabel.FontFamily = value;
                nwSearchLabel.FontFamily = value;

                nrNoInfoLabel.FontFamily = value;
                nrNoViewLabel.FontFamily = value;

                needEdit.FontFamily = value;
                expectEdit.FontFamily = value;
            }
        }

        public string TitleFontFamily
        {
            set
            {
                nwLabel.FontFamily = value;
                nrLabel.FontFamily = value;
                needLabel.FontFamily = value;
                expectLabel.FontFamily = value;
                submitButton.FontFamily = value;
            }
        }

        public FeedbackStatus FeedbackStatus {
            get => (FeedbackStatus)GetValue(FeedbackStatusProperty);
            set => SetValue(FeedbackStatusProperty, value);
        }

        public Command SendFeedbackCommand {
            get => (Command)GetValue(SendFeedbackCommandProperty);
            set => SetValue(SendFeedbackCommandProperty, value);
        }

        public CloseHandle OnClose { get; set; }

        public FeedbackView()
        {
            InitializeComponent();
            // The change callback runs only when the status changes, not for the default Idle.
            // This call gives the form its texts and an enabled send button from the start.
            RefreshView();
        }

        private static void FeedbackStatusChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var instance = bindable as FeedbackView;

            if (instance != null) instance.RefreshView();
        }

        private static void LangChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var instance = bindable as FeedbackView;

            if (instance != null) instance.RefreshView();
        }

        private void RefreshView()
        {
            // The updates are queued onto the main thread rather than applied at once, so they
            // appear after RefreshView returns. This also lets a status set off the main thread
            // still reach the controls.
            Device.BeginInvokeOnMainThread(() => {
                nwLabel.Text = VResources.Get("feedback_form_nw");
                nwOfflineModeLabel.Text = VResources.Get("feedback_form_nw_offline");
                nwMapLabel.Text = VResources.Get("feedback_form_nw_map");
                nwSearchLabel.Text = VResources.Get("feedback_form_nw_search");

                nrLabel.Text = VResources.Get("feedback_form_nr");
                nrNoInfoLabel.Text = VResources.Get("feedback_form_nr_info");
                nrNoViewLabel.Text = VResources.Get("feedback_form_nr_view");

                needLabel.Text = VResources.Get("feedback_form_need");
                needEdit.Placeholder = VResources.Get("feedback_form_placeholder");

                expectLabel.Text = VResources.Get("feedback_form_expect");
                expectEdit.Placeholder = VResources.Get("feedback_form_placeholder");

                // Both Sending and Sent disable the button. Any other status, Idle included, shows
                // the send text and enables it again.
                if (FeedbackStatus == FeedbackStatus.Sending) {
                    submitButton.Text = VResources.Get("feedback_form_sending");
                    submitButton.IsEnabled = false;
                } else if (FeedbackStatus == FeedbackStatus.Sent) {
                    submitButton.Text = VResources.Get("feedback_form_apprec");
                    submitButton.IsEnabled = false;
                }
                else
                {
                    submitButton.Text = VResources.Get("feedback_form_send");
                    submitButton.IsEnabled = true;
                }
            });
        }

        private void Submit(object sender, EventArgs e)
        {
            // Checked options are stored as their resource keys, not as the translated label text.
            // Editor text is prefixed with need: or expect: and left out when blank. For example,
            // offline mode checked plus need "maps" gives ["feedback_form_nw_offline",
            // "need:maps"].
            var body = new List<string>();

            if (cbNWOfflineMode.IsChecked) body.Add("feedback_form_nw_offline");
            if (cbNWMap.IsChecked) body.Add("feedback_form_nw_map");
            if (cbNWSearch.IsChecked) body.Add("feedback_form_nw_search");

            if (cbNRNoInfo.IsChecked) body.Add("feedback_form_nr_info");
            if (cbNRNoView.IsChecked) body.Add("feedback_form_nr_view");

            if (!string.IsNullOrWhiteSpace(needEdit.Text)) body.Add("need:" + needEdit.Text);
            if (!string.IsNullOrWhiteSpace(expectEdit.Text)) body.Add("expect:" + expectEdit.Text);

            // With no command bound, nothing is sent. The status is not changed here, so the
            // button stays enabled until FeedbackStatus is set.
            SendFeedbackCommand?.Execute(body);
        }
    }
}
