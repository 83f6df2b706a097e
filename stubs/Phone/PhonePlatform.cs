// Stand-in for the phone's Xamarin.Forms platform head: the main thread (a queue with its SynchronizationContext),
// Device.PlatformServices, the ticker, the device info, the system styles and a measure of native views.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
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
    /// <summary>The phone's main (UI) thread: runs posted work in order; awaits on it resume on it.</summary>
    public sealed class MainQueue : SynchronizationContext
    {
        readonly BlockingCollection<(SendOrPostCallback, object)> items = new BlockingCollection<(SendOrPostCallback, object)>();
        readonly Thread thread;
        int pending;
        long idleSince = Stopwatch.GetTimestamp();

        public MainQueue()
        {
            thread = new Thread(Loop) { IsBackground = true, Name = "phone main" };
            thread.Start();
        }

        public bool OnThread => Thread.CurrentThread == thread;

        /// <summary>How long nothing has been queued or running.</summary>
        public TimeSpan Idle => Volatile.Read(ref pending) > 0 ? TimeSpan.Zero : Stopwatch.GetElapsedTime(Interlocked.Read(ref idleSince));

        public override void Post(SendOrPostCallback d, object state)
        {
            if (items.IsAddingCompleted) return;
            Interlocked.Increment(ref pending);
            try { items.Add((d, state)); }
            catch (InvalidOperationException) { Interlocked.Decrement(ref pending); }
        }

        public override void Send(SendOrPostCallback d, object state) => Invoke(() => { d(state); return 0; });

        public override SynchronizationContext CreateCopy() => this;

        /// <summary>Runs f on the main thread and returns its result (rethrowing what it throws).</summary>
        public T Invoke<T>(Func<T> f)
        {
            if (OnThread) return f();
            var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            Post(_ =>
            {
                try { done.SetResult(f()); }
                catch (Exception e) { done.SetException(e); }
            }, null);
            return done.Task.GetAwaiter().GetResult();
        }

        public void Stop() => items.CompleteAdding();

        void Loop()
        {
            SetSynchronizationContext(this);
            foreach (var (d, state) in items.GetConsumingEnumerable())
            {
                try { d(state); }
                catch (Exception e) { Console.WriteLine("[phone] crash: " + e); }
                Interlocked.Exchange(ref idleSince, Stopwatch.GetTimestamp());
                Interlocked.Decrement(ref pending);
            }
        }
    }

    sealed class PhonePlatform : IPlatformServices
    {
        static readonly HttpClient http = new HttpClient();
        readonly MainQueue main;

        public PhonePlatform(MainQueue main) => this.main = main;

        public bool IsInvokeRequired => !main.OnThread;

        /// <summary>
        /// Always Light in this stub, whereas Xamarin.Forms on Android reports the theme set on the
        /// device, so dark-theme paths never run here.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action) => main.Post(_ => action(), null);

        public Ticker CreateTicker() => new PhoneTicker();

        public Assembly[] GetAssemblies() => new[] { typeof(dordanix.App).Assembly, typeof(PhonePlatform).Assembly };

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();

        /// <summary>Android's sizes, in dp.</summary>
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
                default: return typeof(Entry).IsAssignableFrom(targetElementType) || typeof(Editor).IsAssignableFrom(targetElementType) ? 18 : 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => http.GetStreamAsync(uri, cancellationToken);

        /// <summary>
        /// Throws here, where Xamarin.Forms on Android hands back the app's isolated storage.
        /// </summary>
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException("no isolated storage on this phone");

        /// <summary>
        /// Only prints the URI, where Android would hand it to another app to open.
        /// </summary>
        public void OpenUriAction(Uri uri) => Console.WriteLine("[phone] open " + uri);

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ =>
            {
                if (Device.PlatformServices != this) timer.Dispose();
                else BeginInvokeOnMainThread(() => { if (!callback()) timer.Dispose(); });
            }, null, interval, interval);
        }

        /// <summary>
        /// Only prints, where Android would close the app.
        /// </summary>
        public void QuitApplication() => Console.WriteLine("[phone] quit");

        /// <summary>What a native view would ask for: text estimated from its font size and length.</summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            // Sizes are estimated from text length and font size rather than measured by a native
            // renderer: a Label of ten characters at size 20 with no padding asks for 110 by 25
            // (0.55 × 20 per character, line height the ceiling of 1.25 × 20), then capped by the
            // constraints.
            Size s;
            switch (view)
            {
                case Label l:
                    s = Text(l.Text ?? l.FormattedText?.ToString(), l.FontSize, widthConstraint - l.Padding.HorizontalThickness);
                    s = new Size(s.Width + l.Padding.HorizontalThickness, s.Height + l.Padding.VerticalThickness);
                    break;
                case Button b:
                    s = Text(b.Text, b.FontSize, double.PositiveInfinity);
                    s = new Size(Math.Max(88, s.Width + 32), Math.Max(48, s.Height + 20));
                    break;
                case Entry e:
                    s = Text(string.IsNullOrEmpty(e.Text) ? e.Placeholder : e.Text, e.FontSize, double.PositiveInfinity);
                    s = new Size(Math.Max(100, s.Width + 16), 48);
                    break;
                case Editor e:
                    s = Text(string.IsNullOrEmpty(e.Text) ? e.Placeholder : e.Text, e.FontSize, widthConstraint - 16);
                    s = new Size(s.Width + 16, Math.Max(48, s.Height + 16));
                    break;
                default:
                    s = new Size(48, 48);
                    break;
            }
            return new SizeRequest(new Size(Math.Min(s.Width, widthConstraint), Math.Min(s.Height, heightConstraint)));
        }

        static Size Text(string text, double fontSize, double width)
        {
            double charWidth = fontSize * 0.55, lineHeight = Math.Ceiling(fontSize * 1.25), widest = 0;
            int lines = 0;
            foreach (string line in (text ?? "").Split('\n'))
            {
                double w = line.Length * charWidth;
                int n = width > 0 && w > width ? (int)Math.Ceiling(w / width) : 1;
                lines += n;
                widest = Math.Max(widest, n > 1 ? width : w);
            }
            return new Size(Math.Ceiling(widest), lines * lineHeight);
        }
    }

    sealed class PhoneTicker : Ticker
    {
        Timer timer;

        protected override void EnableTimer() => timer = new Timer(_ => Device.BeginInvokeOnMainThread(() => SendSignals()), null, 16, 16);

        protected override void DisableTimer() => timer?.Dispose();
    }

    /// <summary>A 411 x 731 dp screen at 320 dpi (scale 2), portrait.</summary>
    sealed class PhoneInfo : DeviceInfo
    {
        public PhoneInfo() => CurrentOrientation = DeviceOrientation.Portrait;

        public override Size PixelScreenSize => new Size(822, 1462);

        public override Size ScaledScreenSize => new Size(PhoneHost.ScreenWidth, PhoneHost.ScreenHeight);

        public override double ScalingFactor => 2;
    }

    /// <summary>The styles Device.Styles names, as Android gives them.</summary>
    public sealed class PhoneResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            var styles = new ResourceDictionary();
            void add(string key, double size) => styles[key] = new Style(typeof(Label)) { Setters = { new Setter { Property = Label.FontSizeProperty, Value = size } } };
            add(Device.Styles.TitleStyleKey, 24);
            add(Device.Styles.SubtitleStyleKey, 16);
            add(Device.Styles.BodyStyleKey, 16);
            add(Device.Styles.CaptionStyleKey, 12);
            add(Device.Styles.ListItemTextStyleKey, 16);
            add(Device.Styles.ListItemDetailTextStyleKey, 14);
            return styles;
        }
    }
}
