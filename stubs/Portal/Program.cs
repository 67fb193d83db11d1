// Stand-in for the firm's portal server (not the real one): command line entry.
// Usage: Portal --data FILE [--port N]
using System.Runtime.InteropServices;
using Portal;

string? data = null;
var port = 5080;
for (var i = 0; i < args.Length; i++)
{
    switch (args[i])
    {
        case "--data" when i + 1 < args.Length: data = args[++i]; break;
        case "--port" when i + 1 < args.Length && int.TryParse(args[i + 1], out var p) && p is >= 0 and <= 65535:
            port = p; i++; break;
        default:
            Console.Error.WriteLine($"Unknown or incomplete option: {args[i]}");
            data = null; i = args.Length; break;
    }
}
if (data == null || !File.Exists(data))
{
    Console.Error.WriteLine("Usage: Portal --data FILE [--port N]   (FILE: an existing JSON data file; N: default 5080, 0 = any free port)");
    return 2;
}

await using var server = await PortalServer.StartAsync(data, port);
Console.WriteLine($"Portal listening on {server.BaseUrl}");

var stop = new TaskCompletionSource();
Console.CancelKeyPress += (_, e) => { e.Cancel = true; stop.TrySetResult(); };
using var term = PosixSignalRegistration.Create(PosixSignal.SIGTERM, c => { c.Cancel = true; stop.TrySetResult(); });
await stop.Task;
return 0;
