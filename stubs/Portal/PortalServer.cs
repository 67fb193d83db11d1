// Stand-in for the firm's portal server (not the real one): starts it on 127.0.0.1, in-process or from Program.
using System.Net;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.Hosting;

namespace Portal;

/// <summary>
/// The portal stand-in, listening on 127.0.0.1 only. Start it with <see cref="StartAsync"/>;
/// <see cref="BaseUrl"/> is what the app's "BaseUrl" setting should hold.
/// </summary>
public sealed class PortalServer : IAsyncDisposable
{
    readonly WebApplication _app;

    public string BaseUrl { get; }
    public int Port { get; }
    public PortalStore Store { get; }
    public string DataFile => Store.DataFile;
    /// <summary>Folder beside the data file holding uploaded files.</summary>
    public string FilesFolder => Store.FilesFolder;
    /// <summary>File beside the data file where password recovery mails are appended.</summary>
    public string OutboxFile => Store.OutboxFile;

    PortalServer(WebApplication app, PortalStore store, string baseUrl, int port)
    {
        _app = app;
        Store = store;
        BaseUrl = baseUrl;
        Port = port;
    }

    /// <summary>Loads <paramref name="dataFile"/> and listens on 127.0.0.1:<paramref name="port"/>
    /// (0 picks a free port; <see cref="BaseUrl"/> tells which).</summary>
    public static async Task<PortalServer> StartAsync(string dataFile, int port = 0)
    {
        var store = new PortalStore(dataFile);

        var builder = WebApplication.CreateEmptyBuilder(new WebApplicationOptions());
        builder.WebHost.UseKestrelCore();
        builder.WebHost.ConfigureKestrel(k =>
        {
            k.Listen(IPAddress.Loopback, port);
            k.Limits.MaxRequestBodySize = 256L * 1024 * 1024;
        });
        builder.Services.AddRoutingCore();
        // No console lifetime: Ctrl+C belongs to whoever hosts the portal.
        builder.Services.AddSingleton<IHostLifetime, NoLifetime>();

        var app = builder.Build();
        app.UseRouting();
        Api.Map(app, store);
        WebPages.Map(app, store);
        await app.StartAsync();

        var address = app.Services.GetRequiredService<IServer>().Features
            .Get<IServerAddressesFeature>()!.Addresses.First();
        var uri = new Uri(address);
        var baseUrl = $"http://127.0.0.1:{uri.Port}";
        return new PortalServer(app, store, baseUrl, uri.Port);
    }

    public Task StopAsync() => _app.StopAsync();

    public async ValueTask DisposeAsync()
    {
        await _app.StopAsync();
        await _app.DisposeAsync();
    }

    sealed class NoLifetime : IHostLifetime
    {
        public Task WaitForStartAsync(CancellationToken cancellationToken) => Task.CompletedTask;
        public Task StopAsync(CancellationToken cancellationToken) => Task.CompletedTask;
    }
}
