// Phone host stand-in (the phone, its OS and the Xamarin.Forms renderers), not a real platform:
// what Forms.Init would install on Android — Device.PlatformServices, the system resources, the
// animation ticker and the device info — answered by this host.
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Phone
{
    internal sealed class PhonePlatformServices : IPlatformServices
    {
        private readonly PhoneHost _host;
        private readonly UiLoop _loop;

        public PhonePlatformServices(PhoneHost host, UiLoop loop)
        {
            _host = host;
            _loop = loop;
        }

        public bool IsInvokeRequired => !_loop.IsLoopThread;

        public string RuntimePlatform => Device.Android;

        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => _loop.Post(action);

        public Ticker CreateTicker() => new LoopTicker(_loop);

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
        }

        /// <summary>Android's default text sizes (sp).</summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Caption: return 12;
                case NamedSize.Header: return 96;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) =>
            PhoneHost.Http.GetStreamAsync(uri);

        public IIsolatedStorageFile GetUserStoreForApplication() =>
            throw new NotSupportedException("The phone host stand-in has no isolated storage.");

        public void OpenUriAction(Uri uri) => _host.Print("opened " + uri);

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => _loop.Post(() =>
            {
                if (!callback())
                    timer.Dispose();
            }), null, interval, interval);
        }

        public void QuitApplication() => _host.Print("quit requested by the app");

        /// <summary>Only used if something lays pages out: a rough size from the text, if any.</summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            var text = (view as Label)?.Text ?? (view as Button)?.Text ?? "";
            var width = Math.Min(double.IsInfinity(widthConstraint) ? 400 : widthConstraint, 10 + 8 * text.Length);
            return new SizeRequest(new Size(width, 40), new Size(40, 40));
        }
    }

    /// <summary>Forms' animation clock: ticks every 16 ms on the UI loop while animations run.</summary>
    internal sealed class LoopTicker : Ticker
    {
        private readonly UiLoop _loop;
        private Timer _timer;

        public LoopTicker(UiLoop loop) => _loop = loop;

        protected override void EnableTimer()
        {
            _timer?.Dispose();
            _timer = new Timer(_ => _loop.Post(() => SendSignals(16)), null, 16, 16);
        }

        protected override void DisableTimer()
        {
            _timer?.Dispose();
            _timer = null;
        }
    }

    /// <summary>The system resources Android's Forms gives: Device.Styles.</summary>
    internal sealed class PhoneSystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            var resources = new ResourceDictionary();
            resources[Device.Styles.TitleStyleKey] = LabelStyle(24);
            resources[Device.Styles.SubtitleStyleKey] = LabelStyle(16);
            resources[Device.Styles.BodyStyleKey] = LabelStyle(16);
            resources[Device.Styles.CaptionStyleKey] = LabelStyle(12);
            resources[Device.Styles.ListItemTextStyleKey] = LabelStyle(16);
            resources[Device.Styles.ListItemDetailTextStyleKey] = LabelStyle(14);
            return resources;
        }

        private static Style LabelStyle(double size)
        {
            var style = new Style(typeof(Label));
            style.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = size });
            return style;
        }
    }

    /// <summary>A phone-sized screen (1080 x 2340 px at 2.75).</summary>
    internal sealed class PhoneDeviceInfo : DeviceInfo
    {
        public override Size PixelScreenSize => new Size(1080, 2340);

        public override Size ScaledScreenSize => new Size(1080 / 2.75, 2340 / 2.75);

        public override double ScalingFactor => 2.75;
    }
}
