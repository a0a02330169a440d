// Stands in for the app's server at transportmap.example: the feedback API that TripHubClient
// posts to, and the database-update API that UpdateDatabase asks. Bound to 127.0.0.1 only; each
// route is one case in Handle.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace Servers
{
    public class StubServer : IDisposable
    {
        public const string FEEDBACK_PATH = "/api/feedback.php";
        public const string UPDATE_PATH = "/api/tr_update.php";

        readonly HttpListener listener = new HttpListener();
        readonly string feedbackFile;
        readonly string databasesFolder;

        public StubServer(int port, string feedbackFile, string databasesFolder = null)
        {
            this.feedbackFile = feedbackFile;
            this.databasesFolder = databasesFolder;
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
                    response.ContentType = body is string ? "application/json" : "application/octet-stream";
                    byte[] bytes = body as byte[] ?? Encoding.UTF8.GetBytes((string)body);
                    response.OutputStream.Write(bytes, 0, bytes.Length);
                }
            }
        }

        (int, object) Handle(HttpListenerRequest request)
        {
            switch (request.Url.AbsolutePath)
            {
                case FEEDBACK_PATH:
                    return request.HttpMethod == "POST" ? Feedback(request) : (405, "{\"status\":\"POST only\"}");
                case UPDATE_PATH:
                    return Update(request);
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

        // The databases are files named <app id>_<version>.sqlite. Without a seed the answer is the
        // newest version held for the app as a bare number (0 when none is held, as the client takes
        // it: nothing newer); with a seed (any) it is that file, or 404 when none is held.
        (int, object) Update(HttpListenerRequest request)
        {
            if (!int.TryParse(request.QueryString["id"], out int id))
            {
                return (400, "{\"status\":\"no app id\"}");
            }
            int version = Directory.GetFiles(databasesFolder, $"{id}_*.sqlite")
                .Select(f => int.TryParse(Path.GetFileNameWithoutExtension(f).Substring($"{id}_".Length), out int v) ? v : 0)
                .DefaultIfEmpty(0).Max();
            if (request.QueryString["seed"] == null)
            {
                return (200, version.ToString());
            }
            string file = Path.Combine(databasesFolder, $"{id}_{version}.sqlite");
            if (!File.Exists(file))
            {
                return (404, "{\"status\":\"no database\"}");
            }
            Console.WriteLine($"update: sent {file}");
            return (200, File.ReadAllBytes(file));
        }
    }
}
