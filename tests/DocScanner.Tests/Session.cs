// Test helper: the portal stand-in on a copy of its example data (changed as a test needs) and the
// phone host stand-in running the app against it, with small helpers to find elements on the screen.
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Phone;
using Portal;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DocScanner.Tests
{
    public sealed class Session : IDisposable
    {
        public string Dir { get; }
        public PortalServer Portal { get; }
        public PhoneHost Phone { get; private set; }
        public string Screen { get; private set; }

        public Session(Action<JsonObject> data = null)
        {
            Dir = Directory.CreateTempSubdirectory("docscanner-test-").FullName;
            var example = Path.Combine(RepoRoot(), "stubs", "Portal");
            var file = Path.Combine(Dir, "example-data.json");
            var json = JsonNode.Parse(File.ReadAllText(Path.Combine(example, "example-data.json"))).AsObject();
            data?.Invoke(json);
            File.WriteAllText(file, json.ToJsonString());
            Directory.CreateDirectory(Path.Combine(Dir, "example-files"));
            foreach (var f in Directory.GetFiles(Path.Combine(example, "example-files")))
                File.Copy(f, Path.Combine(Dir, "example-files", Path.GetFileName(f)));
            Portal = PortalServer.StartAsync(file).GetAwaiter().GetResult();
            Restart();
        }

        /// <summary>Starts the app again on the same data folder, as after closing it.</summary>
        public void Restart()
        {
            Phone?.Dispose();
            Phone = PhoneHost.Start(Path.Combine(Dir, "phone"), Portal.BaseUrl);
            Screen = Phone.Screen();
        }

        public string Do(string command) => Screen = Phone.Do(command);

        /// <summary>The number of the first element whose screen line holds the text.</summary>
        public int N(string text)
        {
            var line = Screen.Split('\n').FirstOrDefault(l => Regex.IsMatch(l, @"^\s*\[\d+\]") && l.Contains(text));
            Assert.True(line != null, $"no element with \"{text}\" on:\n{Screen}");
            return int.Parse(Regex.Match(line, @"\[(\d+)\]").Groups[1].Value);
        }

        public string Tap(string text) => Do($"tap {N(text)}");

        public string Login(string nif, string password, string firm = "1000")
        {
            Do($"type {N("NIF Despacho")} {firm}");
            Do($"type {N("NIF/NIE")} {nif}");
            Do($"type {N("Contraseña")} {password}");
            return Tap("Button: Entrar");
        }

        /// <summary>Gives the user a licence for each company: the ERP tab (1) or billing (0).</summary>
        public static Action<JsonObject> Licence(string nif, int value) => data =>
        {
            var user = User(data, nif);
            foreach (var company in user["companies"].AsObject())
                user["licenses"][$"SUITELOOP:DRARALIA:{company.Key}"] = value;
        };

        public static JsonObject User(JsonObject data, string nif) =>
            data["users"].AsArray().Select(u => u.AsObject()).First(u => (string)u["nif"] == nif);

        public static string RepoRoot()
        {
            var dir = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "DocScanner.sln")))
                dir = Path.GetDirectoryName(dir);
            return dir;
        }

        public void Dispose()
        {
            Phone.Dispose();
            Portal.DisposeAsync().AsTask().GetAwaiter().GetResult();
            Directory.Delete(Dir, true);
        }
    }
}
