/*
 * Tests FeedbackManager sending a form to a local StubServer and to a port with nothing listening,
 * and the opinion dialog that repeated actions bring up. The manager is wired through its
 * callbacks. A TaskCompletionSource completed from one of them lets the async test wait until
 * sending ends. The server address comes from the process-wide TRIPHUB_URL variable, which each
 * send test sets first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Dialogs;
using Dialogs.Model;
using Dialogs.Views;
using Servers;
using Xunit;

namespace TransportMap.Tests
{
    public class FeedbackManagerTests
    {
        /// <summary>
        /// Port 0 makes the system pick a free loopback port; the listener is stopped at once so
        /// the caller can bind that port itself.
        /// </summary>
        internal static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        static async Task<List<FeedbackStatus>> Send(FeedbackManager manager, TaskCompletionSource<bool> done, List<string> form)
        {
            var statuses = new List<FeedbackStatus>();
            // Subscribing before Execute records every status change in order, so both the change
            // to Sending and the final status are captured.
            manager.PropertyChanged += (s, e) => statuses.Add(manager.FeedbackStatus);
            manager.SendFeedbackCommand.Execute(form);
            // WaitAsync throws TimeoutException after 20 seconds if no callback completes the
            // source, so the test fails instead of hanging.
            await done.Task.WaitAsync(TimeSpan.FromSeconds(20));
            return statuses;
        }

        [Fact]
        public async Task SentFormReachesTheServerAndStatusBecomesSent()
        {
            int port = FreePort();
            string file = Path.GetTempFileName();
            using var server = new StubServer(port, file);
            server.Start();
            Environment.SetEnvironmentVariable("TRIPHUB_URL", $"http://127.0.0.1:{port}{StubServer.FEEDBACK_PATH}");
            TripHubClient.AppID = 29;
            TripHubClient.AppType = AppType.Transport;
            var sent = new TaskCompletionSource<bool>();
            var manager = new FeedbackManager { PurchaseTime = 1700000000, OnFeedbackSent = () => sent.SetResult(true) };

            var statuses = await Send(manager, sent, new List<string> { "feedback_form_nw_map", "need:night buses" });

            Assert.Equal(new[] { FeedbackStatus.Sending, FeedbackStatus.Sent }, statuses);
            string stored = Assert.Single(File.ReadAllLines(file));
            // The stored line ends with the JSON body: AppID, AppType and PurchaseTime set above
            // appear as app_id, app_type and purchase_time, followed by the form entries.
            Assert.EndsWith("{\"app_id\":29,\"app_type\":\"Transport\",\"purchase_time\":1700000000,\"feedback\":[\"feedback_form_nw_map\",\"need:night buses\"]}", stored);
            File.Delete(file);
        }

        [Fact]
        public async Task RefusedSendReturnsToIdleAndTellsTheUser()
        {
            // Nothing listens on a fresh free port, so the send fails; the manager must return to
            // Idle, never call OnFeedbackSent, and show a plain message rather than a Dialog.
            Environment.SetEnvironmentVariable("TRIPHUB_URL", $"http://127.0.0.1:{FreePort()}{StubServer.FEEDBACK_PATH}");
            var told = new TaskCompletionSource<bool>();
            Message shown = null;
            bool sent = false;
            var manager = new FeedbackManager { OnShow = m => { shown = m; told.SetResult(true); }, OnFeedbackSent = () => sent = true };

            var statuses = await Send(manager, told, new List<string> { "expect:more lines" });

            Assert.Equal(new[] { FeedbackStatus.Sending, FeedbackStatus.Idle }, statuses);
            Assert.False(sent);
            Assert.IsNotType<Dialog>(shown);
            Assert.Equal("Your feedback could not be sent. Please try again.", shown.Text);
        }

        [Fact]
        public void ActionsBringTheOpinionDialogOnceAndYesLeadsToRating()
        {
            var shown = new List<Message>();
            bool rated = false, feedbackPage = false;
            // Null values passed to OnShow are skipped, so only messages actually shown are
            // counted.
            var manager = new FeedbackManager { OnShow = m => { if (m != null) shown.Add(m); }, OnRate = () => rated = true, OnShowFeedback = () => feedbackPage = true };

            manager.DoAction();
            Assert.Empty(shown);
            // One action shows nothing, but within a hundred more the opinion dialog must appear
            // exactly once.
            for (int i = 0; i < 100; i++) manager.DoAction();

            var opinion = Assert.IsType<Dialog>(Assert.Single(shown));
            Assert.Equal("Do you like the app?", opinion.Title);
            // Its right button brings a second dialog, and that dialog's right button must call
            // OnRate without opening the feedback page.
            opinion.RightButtonClick();
            ((Dialog)shown[1]).RightButtonClick();
            Assert.True(rated);
            Assert.False(feedbackPage);
        }
    }
}
