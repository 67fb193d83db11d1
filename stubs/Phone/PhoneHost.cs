// Phone host stand-in (the phone, its OS and the Xamarin.Forms renderers), not a real platform:
// boots the DocScanner app the way the Android head does and lets a console or a test look at its
// screen and touch it. Tests drive this class in-process; Program.cs is only a console around it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using DocScanner.Utils;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Phone
{
    /// <summary>
    /// One running phone with the app on it. <see cref="Start(string, string)"/> boots it;
    /// <see cref="Do"/> runs a typed command and returns the screen once the app is idle;
    /// <see cref="Screen"/> returns the screen. Only one phone runs at a time in a process
    /// (Xamarin.Forms keeps global state): starting another disposes the previous one.
    /// </summary>
    public sealed class PhoneHost : IDisposable
    {
        private static readonly object StartGate = new object();
        private static PhoneHost s_current;

        private readonly object _gate = new object();
        private readonly List<string> _output = new List<string>();
        private readonly List<string> _errors = new List<string>();
        private readonly List<Task> _watched = new List<Task>();
        private readonly Renderer _renderer;
        private readonly ScreenWriter _writer;
        private readonly Commands _commands;
        private readonly Dialogs _dialogs;
        private IReadOnlyList<string> _registeredTags = new string[0];
        private ScreenState _lastScreen;
        private bool _disposed;
        private string _previousDocumentsDir;

        private PhoneHost(string dataDirectory, string portalUrl)
        {
            DataDirectory = Path.GetFullPath(string.IsNullOrEmpty(dataDirectory) ? DefaultDataDirectory : dataDirectory);
            PortalUrl = string.IsNullOrEmpty(portalUrl) ? null : portalUrl.TrimEnd('/');
            _renderer = new Renderer(this);
            _writer = new ScreenWriter(this, _renderer);
            _commands = new Commands(this);
            _dialogs = new Dialogs(this);
            WebHttp = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer(), UseCookies = true })
            {
                Timeout = TimeSpan.FromSeconds(30),
            };
        }

        /// <summary>The phone running now in this process, if any.</summary>
        public static PhoneHost Current => s_current;

        /// <summary>The app's data folder when none is given: ~/.docscanner-phone.</summary>
        public static string DefaultDataDirectory =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".docscanner-phone");

        /// <summary>Commands understood by <see cref="Do"/>.</summary>
        public static string CommandHelp => Commands.Help;

        /// <summary>The app's data folder (FileSystem.AppDataDirectory, preferences.json, appcenter.log, AppData.db).</summary>
        public string DataDirectory { get; }

        /// <summary>The portal URL stored as the "BaseUrl" setting at boot, or null.</summary>
        public string PortalUrl { get; }

        /// <summary>The UI thread's loop.</summary>
        public UiLoop Loop { get; private set; }

        public DocScanner.App App { get; private set; }

        /// <summary>How long the UI loop must stay quiet (nothing queued, nothing pending) to count as idle.</summary>
        public int QuietMs { get; set; } = 300;

        /// <summary>The longest a command waits for the app to become idle.</summary>
        public int SettleCapMs { get; set; } = 15000;

        /// <summary>False after "net off": web views then fail to load (the app's own HTTP client is not affected).</summary>
        public bool NetworkOn { get; internal set; } = true;

        /// <summary>Set by the "quit" command.</summary>
        public bool QuitRequested { get; internal set; }

        /// <summary>Every line printed: "opened …", "shared …", App Center reports, notification tags, errors, host messages ("phone: …").</summary>
        public IReadOnlyList<string> Output { get { lock (_gate) return _output.ToArray(); } }

        /// <summary>The exceptions that reached the UI loop, one line each ("error: Type: message …").</summary>
        public IReadOnlyList<string> Errors { get { lock (_gate) return _errors.ToArray(); } }

        /// <summary>This device's notification hub registration: Constants.Tags at the last UpdateTags (empty before any).</summary>
        public IReadOnlyList<string> RegisteredTags { get { lock (_gate) return _registeredTags; } }

        /// <summary>The host's answer to the last command (e.g. "there is no element [9] on the screen"), or null.</summary>
        public string LastMessage { get; private set; }

        /// <summary>The last screen rendered (its text, numbered targets, tabs, suggestions).</summary>
        public ScreenState LastScreen => _lastScreen;

        /// <summary>Alerts, action sheets and prompts waiting for an answer (oldest first).</summary>
        public IReadOnlyList<Dialog> OpenDialogs => _dialogs.Open;

        /// <summary>Shell.Current.CurrentPage (or the page shown when there is no Shell / a modal page is on top).</summary>
        public Page CurrentPage => OnUi(() => Application.Current?.MainPage?.Navigation?.ModalStack?.Count > 0
            ? Renderer.VisiblePage()
            : Shell.Current?.CurrentPage ?? Renderer.VisiblePage());

        /// <summary>Raised for each printed line (from any thread).</summary>
        public event Action<string> Printed;

        internal HttpClient WebHttp { get; }

        /// <summary>The search box whose result list is dropped down (after "search TEXT", until "choose").</summary>
        internal SearchHandler SearchOpenFor { get; set; }

        internal static HttpClient Http { get; } = new HttpClient();

        /// <summary>Boots a phone with a fresh app: data folder, portal URL ("BaseUrl"), then waits for the first screen.</summary>
        public static PhoneHost Start(string dataDirectory, string portalUrl) => Start(dataDirectory, portalUrl, null);

        /// <summary>As <see cref="Start(string, string)"/>, with a listener for printed lines that sees the boot too.</summary>
        public static PhoneHost Start(string dataDirectory, string portalUrl, Action<string> printed)
        {
            lock (StartGate)
            {
                s_current?.Dispose();
                var host = new PhoneHost(dataDirectory, portalUrl);
                if (printed != null)
                    host.Printed += printed;
                s_current = host;
                try
                {
                    host.Boot();
                }
                catch
                {
                    host.Dispose();
                    throw;
                }
                return host;
            }
        }

        private void Boot()
        {
            AsyncWatch.EnsureStarted();
            Directory.CreateDirectory(DataDirectory);
            DeviceStandIn.DataDirectory = DataDirectory;
            // On Android, Environment.SpecialFolder.MyDocuments (= Personal) is the app's own files folder.
            _previousDocumentsDir = Environment.GetEnvironmentVariable("XDG_DOCUMENTS_DIR");
            Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", DataDirectory);
            DeviceStandIn.Print = Print;
            DeviceStandIn.PendingFiles.Clear();
            ClearConnectivityHandlers();
            DeviceStandIn.SetNetwork(NetworkAccess.Internet);
            if (PortalUrl != null)
                Preferences.Set("BaseUrl", PortalUrl);

            Loop = new UiLoop("phone-ui")
            {
                Unhandled = ReportError,
                Idle = () => _renderer.Pass(),
            };
            AsyncWatch.WatchedThreadId = Loop.ThreadId;
            AsyncWatch.ForgetOperations();

            Loop.Invoke(() =>
            {
                // What Forms.Init does on Android.
                Device.PlatformServices = new PhonePlatformServices(this, Loop);
                Device.Info = new PhoneDeviceInfo();
                Device.SetIdiom(TargetIdiom.Phone);
                Ticker.SetDefault(new LoopTicker(Loop));
                DependencyService.Register<ISystemResourcesProvider, PhoneSystemResources>();

                // What the Android head registers for the app.
                DependencyService.RegisterSingleton<ISaveDocs>(new PhoneSaveDocs());
                DependencyService.RegisterSingleton<INotificationHub>(new PhoneNotificationHub(this));
                _dialogs.Subscribe();

                // A fresh process: the app's statics start empty.
                DocScanner.App.User = null;
                Constants.Tags = new[] { "" };

                App = new DocScanner.App();
                App.SendStart();
            });
            Settle();
            Render();
        }

        /// <summary>
        /// Runs one command (see <see cref="CommandHelp"/>) on the UI loop, lets the app run until it
        /// is idle, and returns the screen.
        /// </summary>
        public string Do(string command)
        {
            ThrowIfDisposed();
            var line = (command ?? "").Trim();
            LastMessage = null;
            string message = null;
            if (line.StartsWith("wait", StringComparison.OrdinalIgnoreCase) && (line.Length == 4 || line[4] == ' '))
            {
                if (!int.TryParse(line.Substring(4).Trim(), out var ms) || ms < 0)
                    message = "use: wait MS";
                else
                    Thread.Sleep(ms);
            }
            else
            {
                var screen = _lastScreen;
                try
                {
                    message = Loop.Invoke(() => _commands.Run(line, screen ?? _writer.Render()));
                }
                catch (CommandException ex)
                {
                    message = ex.Message;
                }
                catch (Exception ex)
                {
                    ReportError(ex);
                }
            }

            if (message != null)
            {
                LastMessage = message;
                Print(message == Commands.Help ? message : "phone: " + message);
            }
            if (QuitRequested)
            {
                try { Loop.Invoke(() => App?.SendSleep()); } catch (Exception ex) { ReportError(ex); }
            }
            Settle();
            return Render();
        }

        /// <summary>Lets the app become idle, then returns the screen.</summary>
        public string Screen()
        {
            ThrowIfDisposed();
            Settle();
            return Render();
        }

        /// <summary>Runs the app's UI loop until it is idle (queue quiet, no HTTP, delay or web load pending), at most SettleCapMs.</summary>
        public bool Settle()
        {
            ThrowIfDisposed();
            var settled = Loop.Settle(QuietMs, SettleCapMs, Pending);
            if (!settled)
                Print($"phone: the app is still busy after {SettleCapMs / 1000.0:0.#} s; showing the screen as it is");
            return settled;
        }

        /// <summary>Runs the function on the UI thread (where Forms objects may be touched) and returns its result.</summary>
        public T OnUi<T>(Func<T> func)
        {
            ThrowIfDisposed();
            return Loop.Invoke(func);
        }

        public void OnUi(Action action)
        {
            ThrowIfDisposed();
            Loop.Invoke(action);
        }

        private string Render()
        {
            var screen = Loop.Invoke(() =>
            {
                try
                {
                    _renderer.Pass();
                }
                catch (Exception ex)
                {
                    ReportError(ex);
                }
                return _writer.Render();
            });
            _lastScreen = screen;
            return screen.Text;
        }

        private bool Pending()
        {
            // Work queued to the thread pool (async file reads, for one) has yet to come back.
            if (AsyncWatch.AnyPending() || ThreadPool.PendingWorkItemCount > 0)
                return true;
            lock (_gate)
            {
                _watched.RemoveAll(t => t.IsCompleted);
                return _watched.Count > 0;
            }
        }

        internal void Watch(Task task)
        {
            if (task == null || task.IsCompleted)
                return;
            lock (_gate)
                _watched.Add(task);
        }

        internal WebViewDriver WebViewDriverOf(WebView view) => _renderer.DriverOf(view);

        internal string AnswerDialog(string answer) => _dialogs.Answer(answer);

        internal Dialog TopDialog => _dialogs.Top;

        internal void SetRegisteredTags(string[] tags)
        {
            lock (_gate)
                _registeredTags = tags;
        }

        /// <summary>Prints a line: to <see cref="Output"/> and the <see cref="Printed"/> listeners.</summary>
        public void Print(string line)
        {
            lock (_gate)
                _output.Add(line);
            try
            {
                Printed?.Invoke(line);
            }
            catch
            {
                // A listener's failure is not the app's.
            }
        }

        /// <summary>An exception that reached the UI loop: printed, and the phone carries on.</summary>
        internal void ReportError(Exception ex)
        {
            while ((ex is TargetInvocationException || ex is AggregateException) && ex.InnerException != null)
                ex = ex.InnerException;
            var where = (ex.StackTrace ?? "")
                .Split('\n')
                .Select(l => l.Trim())
                .FirstOrDefault(l => l.StartsWith("at DocScanner.", StringComparison.Ordinal));
            var line = "error: " + ex.GetType().FullName + ": " + ex.Message + (where == null ? "" : " (" + where + ")");
            lock (_gate)
                _errors.Add(line);
            Print(line);
        }

        private static void ClearConnectivityHandlers()
        {
            // The app subscribes in OnStart; a new app on this phone must not get the old app's handlers.
            typeof(Connectivity).GetField("ConnectivityChanged", BindingFlags.Static | BindingFlags.NonPublic)?.SetValue(null, null);
        }

        private void ThrowIfDisposed()
        {
            if (_disposed)
                throw new ObjectDisposedException(nameof(PhoneHost));
        }

        /// <summary>Switches the phone off: the UI loop stops (nothing queued runs), dialogs and handlers are dropped.</summary>
        public void Dispose()
        {
            if (_disposed)
                return;
            _disposed = true;
            if (Loop != null && !Loop.IsStopped)
            {
                try
                {
                    Loop.Invoke(() =>
                    {
                        _dialogs.Unsubscribe();
                        _dialogs.Clear();
                        CloseDatabase();
                        if (Application.Current == App && App != null)
                            Application.ClearCurrent();
                        return true;
                    }, 5000);
                }
                catch (Exception)
                {
                    // A stuck loop is stopped anyway.
                }
                Loop.Dispose();
            }
            ClearConnectivityHandlers();
            DeviceStandIn.PendingFiles.Clear();
            DeviceStandIn.Print = Console.WriteLine;
            Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", _previousDocumentsDir);
            WebHttp.Dispose();
            lock (StartGate)
            {
                if (s_current == this)
                    s_current = null;
            }
        }

        private static void CloseDatabase()
        {
            var database = DocScanner.App.Database;
            if (database == null)
                return;
            foreach (var field in database.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public))
            {
                if (field.GetValue(database) is IDisposable disposable)
                {
                    try { disposable.Dispose(); } catch { }
                }
            }
        }
    }
}
