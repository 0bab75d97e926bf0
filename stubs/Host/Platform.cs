// Stand-in for the phone platform (Xamarin.Forms' Android renderers and the device): the platform services that
// Forms asks for, a main-thread dispatcher with a SynchronizationContext, timers and the tick of animations.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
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

namespace ValleRo.Host
{
    /// <summary>The main thread: one queue of work, run by whoever pumps it (the driver's thread).</summary>
    public class MainThread : SynchronizationContext
    {
        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        public Thread Thread { get; set; }
        public Action<Exception> OnError { get; set; }

        public override void Post(SendOrPostCallback d, object state) => queue.Add(() => d(state));
        public override void Send(SendOrPostCallback d, object state)
        {
            if (Thread.CurrentThread == Thread) d(state); else { var done = new ManualResetEventSlim(); queue.Add(() => { try { d(state); } finally { done.Set(); } }); done.Wait(); }
        }
        public void Invoke(Action a) => queue.Add(a);

        /// <summary>Runs queued work until nothing is queued or in flight for the quiet time, or the deadline passes.</summary>
        public void Pump(TimeSpan quiet, TimeSpan max)
        {
            var total = Stopwatch.StartNew();
            var idle = Stopwatch.StartNew();
            while (total.Elapsed < max)
            {
                if (queue.TryTake(out var a, 20))
                {
                    Run(a);
                    idle.Restart();
                }
                else if (HttpWatch.InFlight > 0 || ThreadPool.PendingWorkItemCount > 0)
                    idle.Restart();
                else if (idle.Elapsed >= quiet)
                    return;
            }
        }

        void Run(Action a)
        {
            try { a(); }
            catch (Exception e) { OnError?.Invoke(e); }
        }
    }

    /// <summary>Counts the HTTP requests in flight, so the driver knows when the app's network work is done.</summary>
    public class HttpWatch : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
    {
        static int inFlight;
        public static int InFlight => Volatile.Read(ref inFlight);
        public static void Start() => DiagnosticListener.AllListeners.Subscribe(new HttpWatch());

        public void OnNext(DiagnosticListener listener)
        {
            if (listener.Name == "HttpHandlerDiagnosticListener")
                listener.Subscribe(this, name => name == "System.Net.Http.Request" || name == "System.Net.Http.Response");
        }
        public void OnNext(KeyValuePair<string, object> e)
        {
            if (e.Key == "System.Net.Http.Request") Interlocked.Increment(ref inFlight);
            else if (e.Key == "System.Net.Http.Response") Interlocked.Decrement(ref inFlight);
        }
        public void OnCompleted() { }
        public void OnError(Exception error) { }
    }

    public class PlatformServices : IPlatformServices
    {
        readonly MainThread main;
        public PlatformServices(MainThread main) { this.main = main; }
        public Action<string> Print { get; set; } = Console.WriteLine;

        public bool IsInvokeRequired => Thread.CurrentThread != main.Thread;
        public string RuntimePlatform => Device.Android;
        /// <summary>
        /// Always Light here, whatever the device's dark mode setting, which Android follows.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;
        public void BeginInvokeOnMainThread(Action action) => main.Invoke(action);
        public Ticker CreateTicker() => new HostTicker(main);
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public string GetHash(string input) => GetMD5Hash(input);
        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
                return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(input))).Replace("-", "").ToLowerInvariant();
        }
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 12;
                case NamedSize.Large: return 22;
                case NamedSize.Title: return 24;
                case NamedSize.Header: return 14;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Caption: return 12;
                default: return 14;
            }
        }
        public Color GetNamedColor(string name) => Color.Default;
        /// <summary>
        /// cancellationToken is ignored here, so the download cannot be cancelled as it can on
        /// Android.
        /// </summary>
        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            using (var client = new HttpClient())
                return new MemoryStream(await client.GetByteArrayAsync(uri));
        }
        /// <summary>
        /// Holds nothing between calls (see NoStore), while Android's store keeps files in the
        /// app's isolated storage.
        /// </summary>
        public IIsolatedStorageFile GetUserStoreForApplication() => new NoStore();
        /// <summary>
        /// Only prints the URI, while Android opens it in another app.
        /// </summary>
        public void OpenUriAction(Uri uri) => Print("OPEN " + uri);
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => main.Invoke(() =>
            {
                if (callback()) timer.Change(interval, Timeout.InfiniteTimeSpan); else timer.Dispose();
            }), null, interval, Timeout.InfiniteTimeSpan);
        }
        public void QuitApplication() => Print("QUIT");
        /// <summary>
        /// Every view measures 100 by 20 whatever the view or constraints, while Android measures
        /// its native view.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(100, 20));
    }

    /// <summary>The image cache's store (UriImageSource asks for it when first used): holds nothing, there is no screen to draw on.</summary>
    class NoStore : IIsolatedStorageFile
    {
        public Task CreateDirectoryAsync(string path) => Task.CompletedTask;
        /// <summary>
        /// Every directory exists and no file does here, and an opened file is a fresh empty
        /// MemoryStream whose writes are lost, unlike isolated storage, which keeps files.
        /// </summary>
        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(true);
        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(false);
        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(DateTimeOffset.MinValue);
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => Task.FromResult<Stream>(new MemoryStream());
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(new MemoryStream());
    }

    /// <summary>The platform's side of navigation: as on a phone, a modal push or pop finishes on a later turn of the main thread (after its animation), not at once.</summary>
    class PhoneNavigation : INavigation
    {
        readonly List<Page> modals = new List<Page>();
        readonly INavigation pages = new NavigationProxy();
        public IReadOnlyList<Page> ModalStack => modals;
        public IReadOnlyList<Page> NavigationStack => pages.NavigationStack;
        public Task PushModalAsync(Page page) => PushModalAsync(page, true);
        public async Task PushModalAsync(Page page, bool animated) { modals.Add(page); await Task.Yield(); }
        public Task<Page> PopModalAsync() => PopModalAsync(true);
        public async Task<Page> PopModalAsync(bool animated)
        {
            var page = modals[modals.Count - 1];
            modals.RemoveAt(modals.Count - 1);
            await Task.Yield();
            return page;
        }
        public void InsertPageBefore(Page page, Page before) => pages.InsertPageBefore(page, before);
        public Task<Page> PopAsync() => pages.PopAsync();
        public Task<Page> PopAsync(bool animated) => pages.PopAsync(animated);
        public Task PopToRootAsync() => pages.PopToRootAsync();
        public Task PopToRootAsync(bool animated) => pages.PopToRootAsync(animated);
        public Task PushAsync(Page page) => pages.PushAsync(page);
        public Task PushAsync(Page page, bool animated) => pages.PushAsync(page, animated);
        public void RemovePage(Page page) => pages.RemovePage(page);
    }

    /// <summary>Animations run to their end at once: there is no screen to draw their frames on.</summary>
    class HostTicker : Ticker
    {
        readonly MainThread main;
        bool enabled;
        public HostTicker(MainThread main) { this.main = main; }
        protected override void EnableTimer()
        {
            enabled = true;
            main.Invoke(Tick);
        }
        void Tick()
        {
            if (!enabled) return;
            SendSignals(100000);
            if (enabled) main.Invoke(Tick);
        }
        protected override void DisableTimer() => enabled = false;
    }

    /// <summary>
    /// Fixed sizes here, while the real DeviceInfo reads them from the device's display.
    /// </summary>
    class HostDeviceInfo : DeviceInfo
    {
        public override Size PixelScreenSize => new Size(720, 1280);
        public override Size ScaledScreenSize => new Size(360, 640);
        public override double ScalingFactor => 2;
    }

    public class SystemResources : ISystemResourcesProvider
    {
        /// <summary>
        /// Empty here, while Android's provider fills in the Device.Styles keys, so lookups of
        /// those styles find nothing.
        /// </summary>
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    /// <summary>Application.Properties, kept in memory for the run.</summary>
    public class PropertiesStore : IDeserializer
    {
        static IDictionary<string, object> saved = new Dictionary<string, object>();
        public Task<IDictionary<string, object>> DeserializePropertiesAsync() => Task.FromResult<IDictionary<string, object>>(new Dictionary<string, object>(saved));
        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            saved = new Dictionary<string, object>(properties);
            return Task.CompletedTask;
        }
    }

    public static class Platform
    {
        static bool done;
        /// <summary>Does what the platform does before the app's own code runs.</summary>
        public static void Init(MainThread main, PlatformServices services)
        {
            Device.PlatformServices = services;
            if (done) return;
            done = true;
            HttpWatch.Start();
            Device.Info = new HostDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            DependencyService.Register<IDeserializer, PropertiesStore>();
        }
    }
}
