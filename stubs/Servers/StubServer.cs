// Stands in for the app's server at transportmap.example: the feedback API that TripHubClient
// posts to. Bound to 127.0.0.1 only; each route is one case in Handle.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace Servers
{
    public class StubServer : IDisposable
    {
        public const string FEEDBACK_PATH = "/api/feedback.php";

        readonly HttpListener listener = new HttpListener();
        readonly string feedbackFile;

        public StubServer(int port, string feedbackFile)
        {
            this.feedbackFile = feedbackFile;
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        }

        public void Start()
        {
            listener.Start();
            _ = Task.Run(Serve);
        }

        public void Dispose() => listener.Close();

        // One request at a time, so appends to the file never interleave.
        async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception) when (!listener.IsListening)
                {
                    return;
                }
                using (HttpListenerResponse response = context.Response)
                {
                    var (status, body) = Handle(context.Request);
                    response.StatusCode = status;
                    response.ContentType = "application/json";
                    byte[] bytes = Encoding.UTF8.GetBytes(body);
                    response.OutputStream.Write(bytes, 0, bytes.Length);
                }
            }
        }

        (int, string) Handle(HttpListenerRequest request)
        {
            switch (request.Url.AbsolutePath)
            {
                case FEEDBACK_PATH:
                    return request.HttpMethod == "POST" ? Feedback(request) : (405, "{\"status\":\"POST only\"}");
                default:
                    return (404, "{\"status\":\"not found\"}");
            }
        }

        // Keeps each post as one line of compact JSON, after the time it came in.
        (int, string) Feedback(HttpListenerRequest request)
        {
            string body = new StreamReader(request.InputStream, request.ContentEncoding).ReadToEnd();
            JsonElement form;
            try
            {
                form = JsonDocument.Parse(body).RootElement;
            }
            catch (JsonException)
            {
                return (400, "{\"status\":\"not JSON\"}");
            }
            string line = $"{DateTime.UtcNow:o} {JsonSerializer.Serialize(form)}";
            File.AppendAllText(feedbackFile, line + Environment.NewLine);
            Console.WriteLine("feedback: " + line);
            return (200, "{\"status\":\"ok\"}");
        }
    }
}
