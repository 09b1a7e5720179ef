// The phone stand-in's platform part: what Xamarin.Forms asks of a device (timers, main-thread
// calls, named sizes, screen info, system resources). Android cannot run here, so this plays it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Phone
{
    internal class PhonePlatformServices : IPlatformServices
    {
        private readonly PhoneMainThread _main;

        public PhonePlatformServices(PhoneMainThread main) => _main = main;

        public bool IsInvokeRequired => !_main.IsCurrent;

        public string RuntimePlatform => Device.Android;

        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        // Work for the main thread waits its turn there.
        public void BeginInvokeOnMainThread(Action action) => _main.Post(_ => action(), null);

        public Ticker CreateTicker() => new PhoneTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
            {
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
            }
        }

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 12;
                case NamedSize.Large: return 18;
                case NamedSize.Title: return 24;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            using (var client = new HttpClient())
            {
                return new MemoryStream(await client.GetByteArrayAsync(uri, cancellationToken));
            }
        }

        // The app's private storage (image cache) is a folder beside the phone's other data.
        public IIsolatedStorageFile GetUserStoreForApplication() =>
            new PhoneStorage(Path.Combine(Environment.GetEnvironmentVariable("SYLEMEX_PHONE_DATA") ?? Path.GetTempPath(), "isolated"));

        public void OpenUriAction(Uri uri) => Console.WriteLine($"opened: {uri}");

        // The callback runs on the main thread, again after each interval until it returns false.
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => _main.Post(__ =>
            {
                if (callback())
                    timer.Change(interval, Timeout.InfiniteTimeSpan);
                else
                    timer.Dispose();
            }, null), null, interval, Timeout.InfiniteTimeSpan);
        }

        public void QuitApplication()
        {
        }

        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
            => new SizeRequest(new Size(100, 20));
    }

    /// <summary>
    /// The phone's main thread: the app's work runs there one item after another in the order it
    /// was posted, and awaited work resumes there (its SynchronizationContext), as on a device.
    /// </summary>
    internal sealed class PhoneMainThread : SynchronizationContext
    {
        private readonly Queue<(SendOrPostCallback, object)> _queue = new Queue<(SendOrPostCallback, object)>();
        private readonly Thread _thread;
        private volatile bool _stopped;
        private volatile ExceptionDispatchInfo _crash;
        private int _operations;

        public PhoneMainThread()
        {
            _thread = new Thread(Loop) { IsBackground = true, Name = "phone main thread" };
            _thread.Start();
        }

        public bool IsCurrent => Thread.CurrentThread == _thread;

        /// <summary>Work waiting its turn, not counting what runs now.</summary>
        public int Queued
        {
            get
            {
                lock (_queue)
                    return _queue.Count;
            }
        }

        /// <summary>Async void methods begun on this thread (command handlers...) and not yet ended.</summary>
        public int Operations => Volatile.Read(ref _operations);

        public override void OperationStarted() => Interlocked.Increment(ref _operations);

        public override void OperationCompleted() => Interlocked.Decrement(ref _operations);

        public override void Post(SendOrPostCallback d, object state)
        {
            lock (_queue)
            {
                // Work left by an app that has closed (or crashed) is dropped.
                if (_stopped)
                    return;
                _queue.Enqueue((d, state));
                Monitor.Pulse(_queue);
            }
        }

        public override void Send(SendOrPostCallback d, object state) => Invoke(() => { d(state); return 0; });

        public override SynchronizationContext CreateCopy() => this;

        /// <summary>
        /// Runs func on the main thread after the work before it and returns its result; what it
        /// throws, or what ended the app meanwhile, is thrown here.
        /// </summary>
        public T Invoke<T>(Func<T> func)
        {
            if (IsCurrent)
                return func();
            var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            Post(_ =>
            {
                try
                {
                    done.SetResult(func());
                }
                catch (Exception e)
                {
                    done.SetException(e);
                }
            }, null);
            for (var waited = 0; !done.Task.Wait(100); waited += 100)
            {
                _crash?.Throw();
                if (_stopped || waited > 60000)
                    throw new InvalidOperationException(_stopped ? "the app is closed" : "the phone's main thread does not answer");
            }
            return done.Task.GetAwaiter().GetResult();
        }

        public void Stop()
        {
            lock (_queue)
            {
                _stopped = true;
                _queue.Clear();
                Monitor.Pulse(_queue);
            }
        }

        private void Loop()
        {
            SetSynchronizationContext(this);
            while (true)
            {
                (SendOrPostCallback Work, object State) item;
                lock (_queue)
                {
                    while (_queue.Count == 0 && !_stopped)
                        Monitor.Wait(_queue);
                    if (_stopped)
                        return;
                    item = _queue.Dequeue();
                }
                try
                {
                    item.Work(item.State);
                }
                catch (Exception e)
                {
                    // An exception nothing catches ends the app, as on a device; the next command
                    // reports it.
                    _crash = ExceptionDispatchInfo.Capture(e);
                    Stop();
                }
            }
        }
    }

    internal class PhoneStorage : IIsolatedStorageFile
    {
        private readonly string _root;

        public PhoneStorage(string root) => _root = Directory.CreateDirectory(root).FullName;

        private string Full(string path) => Path.Combine(_root, path);

        public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));

        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) =>
            Task.FromResult<Stream>(File.Open(Full(path), mode, access));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) =>
            Task.FromResult<Stream>(File.Open(Full(path), mode, access, share));
    }

    internal class PhoneTicker : Ticker
    {
        private Timer _timer;

        protected override void EnableTimer() => _timer = new Timer(_ => Device.BeginInvokeOnMainThread(() => SendSignals()), null, 0, 16);

        protected override void DisableTimer() => _timer?.Dispose();
    }

    internal class PhoneDeviceInfo : DeviceInfo
    {
        public override Size PixelScreenSize => new Size(1080, 1920);

        public override Size ScaledScreenSize => new Size(360, 640);

        public override double ScalingFactor => 3;
    }

    internal class PhoneSystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }
}
