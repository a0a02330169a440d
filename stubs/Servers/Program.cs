// Stands in for the app's servers: starts StubServer on 127.0.0.1.
// Usage: dotnet run --project stubs/Servers -- [--port 8089] [--feedback feedback.log] [--databases DIR]
// DIR holds the databases as <app id>_<version>.sqlite; by default the copy of stubs/Servers/databases
// beside the program.
using System;
using System.IO;
using System.Threading;
using Servers;

int port = 8089;
string feedbackFile = "feedback.log";
string databasesFolder = Path.Combine(AppContext.BaseDirectory, "databases");
for (int i = 0; i + 1 < args.Length; i += 2)
{
    switch (args[i])
    {
        case "--port": port = int.Parse(args[i + 1]); break;
        case "--feedback": feedbackFile = args[i + 1]; break;
        case "--databases": databasesFolder = args[i + 1]; break;
        default: Console.Error.WriteLine($"unknown option {args[i]}"); return 1;
    }
}

using var server = new StubServer(port, feedbackFile, databasesFolder);
server.Start();
Console.WriteLine($"listening on http://127.0.0.1:{port}/ (feedback: POST {StubServer.FEEDBACK_PATH} -> {feedbackFile}; update: GET {StubServer.UPDATE_PATH}?id=N[&seed=S] <- {databasesFolder})");
Thread.Sleep(Timeout.Infinite);
return 0;
