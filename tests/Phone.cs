/*
 * Test harness holding the server process and the phone host. Server picks a free loopback port
 * once, points http_proxy at it, and records each line the process prints so tests can search it.
 * PhoneRun restarts the server, applies environment settings, resets isolated storage, captures
 * console output and hooks the SDK's static events, then creates and starts the host in its own
 * collectible load context. Tests drive it through Do, reach static members with Get and Set, and
 * run code on the UI thread with UI. Dispose must undo the console and environment changes,
 * because test parallelization is turned off and runs follow one another.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Loader;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>The server stand-in, one for the test run on a free loopback port; http_proxy points at it.</summary>
    public static class Server
    {
        public static readonly string Www = Path.Combine(AppContext.BaseDirectory, "www");
        static readonly int Port;
        static Process _process;
        static readonly List<string> _lines = new List<string>();

        static Server()
        {
            // Binding to port 0 lets the OS choose a free port; the listener is stopped at once so
            // the server process can bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            // Every HTTP request the app makes goes through this proxy, so the server process
            // answers all hosts.
            Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + Port);
            // On two cores the pool starts with two threads, and the test host's own waits can hold them; the phone
            // stand-in's sensor timers and downloads run on pool threads and would wait for new ones to be added.
            ThreadPool.SetMinThreads(16, 16);
            // Kills the server process when the test host exits, so none outlives the run.
            AppDomain.CurrentDomain.ProcessExit += (_, __) => Stop();
        }

        public static void Start(string www)
        {
            // Any earlier process is killed and its lines cleared, so Lines only ever reports the
            // current run.
            Stop();
            lock (_lines) _lines.Clear();
            var info = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardInput = true };
            info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Server.dll"));
            info.ArgumentList.Add(Port.ToString());
            info.ArgumentList.Add(www);
            _process = Process.Start(info);
            var ready = new ManualResetEventSlim();
            _process.OutputDataReceived += (_, e) =>
            {
                if (e.Data == null) return;
                // The first line starting with "listening" marks the server ready; that line is
                // recorded too.
                if (e.Data.StartsWith("listening")) ready.Set();
                lock (_lines) _lines.Add(e.Data);
            };
            _process.BeginOutputReadLine();
            Assert.True(ready.Wait(30000), "the server stand-in did not start");
        }

        static void Stop()
        {
            if (_process != null && !_process.HasExited)
            {
                _process.Kill();
                _process.WaitForExit();
            }
        }

        /// <summary>A copy of the server's files without the named folders or files.</summary>
        public static string WwwWithout(params string[] paths)
        {
            string dir = Path.Combine(Path.GetTempPath(), "www-" + Guid.NewGuid().ToString("N"));
            foreach (string file in Directory.GetFiles(Www, "*", SearchOption.AllDirectories))
            {
                string rel = Path.GetRelativePath(Www, file).Replace('\\', '/');
                // Paths are compared as prefixes with forward slashes, so "data.example" drops the
                // whole folder; with no arguments the result is a full copy.
                if (paths.Any(p => rel.StartsWith(p))) continue;
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(dir, rel)));
                File.Copy(file, Path.Combine(dir, rel));
            }
            return dir;
        }

        public static string[] Lines(string contains = "")
        {
            // The default empty string matches every line.
            lock (_lines) return _lines.Where(l => l.Contains(contains)).ToArray();
        }
    }

    /// <summary>
    /// The phone host with PanoramaApp2, run in a fresh AssemblyLoadContext so that the SDK's static state is its own.
    /// </summary>
    public sealed class PhoneRun : IDisposable
    {
        /// <summary>
        /// base(true) makes the context collectible so Dispose can unload it; Load picks assemblies
        /// from the test's folder, and null falls back to the default context.
        /// </summary>
        sealed class Context : AssemblyLoadContext
        {
            public Context() : base(true) { }

            protected override Assembly Load(AssemblyName name)
            {
                string path = Path.Combine(AppContext.BaseDirectory, name.Name + ".dll");
                return File.Exists(path) ? LoadFromAssemblyPath(path) : null;
            }
        }

        readonly Context _context = new Context();
        readonly object _host;
        readonly StringWriter _out = new StringWriter();
        /// <summary>
        /// Kept so Dispose can restore the console that was in place before this run.
        /// </summary>
        readonly TextWriter _console = Console.Out;
        readonly string[] _settings;
        public readonly List<string> Events = new List<string>();

        /// <summary>
        /// settings: the stand-in's environment variables, "NAME=value"; keepStorage: keep the isolated storage of the
        /// last run; www: the server's files (it starts anew).
        /// </summary>
        public PhoneRun(string[] settings = null, bool keepStorage = false, string www = null, Action<PhoneRun> beforeStart = null)
        {
            Server.Start(www ?? Server.Www);
            _settings = settings ?? new string[0];
            foreach (string s in _settings)
            {
                // Split at the first '=', so a value may itself contain '='.
                Environment.SetEnvironmentVariable(s.Substring(0, s.IndexOf('=')), s.Substring(s.IndexOf('=') + 1));
            }
            if (!keepStorage)
            {
                // Without keepStorage the store is removed, so each run starts with empty storage.
                IsolatedStorageFile.GetUserStoreForApplication().Remove();
            }
            // Synchronized because phone threads and the UI thread may write at the same time.
            Console.SetOut(TextWriter.Synchronized(_out));
            foreach (string name in new[] { "CalnoNoReceived", "CalnoNoLoadCompleted", "CalnoNoClicked", "CalnoNoContentLoaded", "CalnoNoContentUnloading", "CalnoNoContentUnloaded", "CalnoNoReceivedError" })
            {
                // The event types are looked up in this run's context, so handlers attach to this
                // run's copy of the SDK's static events.
                EventInfo e = Type("Prironor.calnoNo.WindowsPhone.CalnoNoEventHandlers").GetEvent(name);
                e.AddEventHandler(null, Delegate.CreateDelegate(e.EventHandlerType, this, typeof(PhoneRun).GetMethod(nameof(OnEvent), BindingFlags.NonPublic | BindingFlags.Instance)));
            }
            // Runs after the handlers are attached and before the host is created, so static
            // changes it makes apply from startup.
            beforeStart?.Invoke(this);
            _host = Activator.CreateInstance(Type("Phone.PhoneHost"), "PanoramaApp2");
            _host.GetType().GetMethod("Start").Invoke(_host, null);
        }

        void OnEvent(object sender, EventArgs e)
        {
            // Error events are recorded by their result's text and all others by the sender's
            // text; these are the names Raised looks for.
            lock (Events) Events.Add(e.GetType().Name == "ReceivedErrorEventArgs" ? ((dynamic)e).Result.ToString() : sender.ToString());
        }

        /// <summary>Waits until condition holds, the phone running meanwhile.</summary>
        public static void Until(Func<bool> condition, int seconds = 15)
        {
            // Polls every 100 ms and fails with "timed out" once the deadline passes; it is static
            // so conditions may read the server alone.
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                Assert.True(DateTime.Now < end, "timed out");
                Thread.Sleep(100);
            }
        }

        public bool Raised(string name)
        {
            lock (Events) return Events.Contains(name);
        }

        /// <summary>One typed command of the phone host; returns what it printed.</summary>
        public string Do(string line) => (string)_host.GetType().GetMethod("Command").Invoke(_host, new object[] { line });

        /// <summary>What the phone printed on its own (launchers, message boxes, analytics).</summary>
        public string Output => _out.ToString();

        public Type Type(string fullName)
        {
            // The first assembly that has the name wins; an ArgumentException is thrown if none
            // does.
            foreach (string assembly in new[] { "Prironor.calnoNo.WindowsPhone", "Microsoft.Phone", "PanoramaApp2", "Phone" })
            {
                Type type = _context.LoadFromAssemblyName(new AssemblyName(assembly)).GetType(fullName);
                if (type != null) return type;
            }
            throw new ArgumentException(fullName);
        }

        public object Enum(string type, string value) => System.Enum.Parse(Type(type), value);

        const BindingFlags Static = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static;

        public object Get(string type, string member)
        {
            Type t = Type(type);
            // A static field is tried first, then a static property; null comes back if neither
            // exists.
            return t.GetField(member, Static)?.GetValue(null) ?? t.GetProperty(member, Static)?.GetValue(null);
        }

        public void Set(string type, string member, object value)
        {
            Type t = Type(type);
            if (t.GetField(member, Static) is FieldInfo f) f.SetValue(null, value);
            else t.GetProperty(member, Static).SetValue(null, value);
        }

        /// <summary>Runs f on the phone's UI thread.</summary>
        public object UI(Func<object> f)
        {
            object result = null;
            var done = new ManualResetEventSlim();
            dynamic dispatcher = ((dynamic)Get("System.Windows.Deployment", "Current")).Dispatcher;
            // done is set in finally, so an exception in f still ends the wait; the 10-second
            // limit fails the test if the UI thread is blocked.
            dispatcher.BeginInvoke((Action)(() => { try { result = f(); } finally { done.Set(); } }));
            Assert.True(done.Wait(10000));
            return result;
        }

        /// <summary>The named element of the page on show.</summary>
        public dynamic Element(string name) => UI(() => ((dynamic)((dynamic)Get("System.Windows.Application", "Current")).RootVisual).Content.FindName(name));

        public void Dispose()
        {
            // The host is told to quit before the console, the environment and the load context
            // are restored or released.
            Do("quit");
            Console.SetOut(_console);
            foreach (string s in _settings)
            {
                Environment.SetEnvironmentVariable(s.Substring(0, s.IndexOf('=')), null);
            }
            _context.Unload();
        }
    }
}
