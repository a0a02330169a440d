using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Dialogs
{
    /// <summary>
    /// Sends the feedback form to the feedback server, with the app's id, type and purchase time.
    /// </summary>
    public static class TripHubClient
    {
        /// <summary>
        /// The server address comes from TRIPHUB_URL when it is set, so runs and tests can point it
        /// at this machine.
        /// </summary>
        static readonly string FEEDBACK_URL = "https://transportmap.example/api/feedback.php";

        static readonly HttpClient httpClient = new HttpClient();

        public static int AppID { get; set; }

        public static AppType AppType { get; set; }

        /// <summary>
        /// True when the server took the feedback; false on an error status or no answer.
        /// </summary>
        public static async Task<bool> SendFeedbackAsync(long purchaseTime, List<string> items)
        {
            string json = JsonConvert.SerializeObject(new { app_id = AppID, app_type = AppType.ToString(), purchase_time = purchaseTime, feedback = items });
            try
            {
                HttpResponseMessage response = await httpClient.PostAsync(Environment.GetEnvironmentVariable("TRIPHUB_URL") ?? FEEDBACK_URL, new StringContent(json, Encoding.UTF8, "application/json"));
                return response.IsSuccessStatusCode;
            }
            catch (Exception ex)
            {
                Console.WriteLine($"SendFeedbackAsync Exception: {ex.Message}");
                return false;
            }
        }
    }
}
