// Stand-in for Windows Phone: the UI thread (System.Windows.Threading Dispatcher and DispatcherTimer).
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace System.Windows.Threading
{
    public class Dispatcher
    {
        private readonly Queue<Action> queue = new Queue<Action>();
        private readonly List<KeyValuePair<long, Action>> timers = new List<KeyValuePair<long, Action>>();
        private Thread thread;
        private bool running;
        private bool busy;

        internal Dispatcher()
        {
        }

        internal bool CheckAccess()
        {
            return Thread.CurrentThread == thread;
        }

        /// <summary>
        /// Unlike Silverlight's Dispatcher.BeginInvoke, this returns no DispatcherOperation for
        /// tracking the queued call.
        /// </summary>
        public void BeginInvoke(Action a)
        {
            lock (queue)
            {
                queue.Enqueue(a);
                Monitor.PulseAll(queue);
            }
        }

        public void BeginInvoke(Delegate d, params object[] args)
        {
            BeginInvoke(() => d.DynamicInvoke(args));
        }

        internal void After(TimeSpan delay, Action a)
        {
            lock (queue)
            {
                timers.Add(new KeyValuePair<long, Action>(Environment.TickCount64 + (long)delay.TotalMilliseconds, a));
                Monitor.PulseAll(queue);
            }
        }

        internal void Start()
        {
            running = true;
            thread = new Thread(Loop) { IsBackground = true, Name = "UI" };
            thread.Start();
        }

        internal void Stop()
        {
            lock (queue)
            {
                running = false;
                Monitor.PulseAll(queue);
            }
            if (!CheckAccess())
            {
                thread?.Join(5000);
            }
        }

        internal void Invoke(Action a)
        {
            var done = new ManualResetEventSlim();
            BeginInvoke(() =>
            {
                try
                {
                    a();
                }
                finally
                {
                    done.Set();
                }
            });
            while (running && !done.Wait(100))
            {
            }
        }

        internal void WaitIdle()
        {
            lock (queue)
            {
                while (running && (busy || queue.Count > 0))
                {
                    Monitor.Wait(queue);
                }
            }
        }

        private void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new UISynchronizationContext(this));
            while (true)
            {
                Action a;
                lock (queue)
                {
                    busy = false;
                    Monitor.PulseAll(queue);
                    while (running && queue.Count == 0)
                    {
                        long now = Environment.TickCount64;
                        timers.FindAll(t => t.Key <= now).ForEach(t => queue.Enqueue(t.Value));
                        timers.RemoveAll(t => t.Key <= now);
                        if (queue.Count == 0)
                        {
                            Monitor.Wait(queue, timers.Count == 0 ? -1 : (int)Math.Min(int.MaxValue, timers.Min(t => t.Key) - now));
                        }
                    }
                    if (!running)
                    {
                        return;
                    }
                    a = queue.Dequeue();
                    busy = true;
                }
                try
                {
                    a();
                }
                catch (Exception e)
                {
                    // An exception from a queued action is unwrapped from
                    // TargetInvocationException, printed, and the loop goes on, whereas on the
                    // phone it reaches Application.UnhandledException and may end the app.
                    var inner = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
                    Console.WriteLine("[phone] unhandled exception: " + inner);
                }
            }
        }

        private class UISynchronizationContext : SynchronizationContext
        {
            private readonly Dispatcher dispatcher;

            public UISynchronizationContext(Dispatcher dispatcher)
            {
                this.dispatcher = dispatcher;
            }

            public override void Post(SendOrPostCallback d, object state)
            {
                dispatcher.BeginInvoke(() => d(state));
            }

            public override void Send(SendOrPostCallback d, object state)
            {
                if (dispatcher.CheckAccess())
                {
                    d(state);
                }
                else
                {
                    dispatcher.Invoke(() => d(state));
                }
            }

            public override SynchronizationContext CreateCopy()
            {
                return this;
            }
        }
    }

    public class DispatcherTimer
    {
        private int generation;

        public TimeSpan Interval { get; set; }

        public bool IsEnabled { get; private set; }

        public event EventHandler Tick;

        public void Start()
        {
            if (!IsEnabled)
            {
                IsEnabled = true;
                Schedule();
            }
        }

        public void Stop()
        {
            IsEnabled = false;
            generation++;
        }

        private void Schedule()
        {
            int g = generation;
            Deployment.Current.Dispatcher.After(Interval, () =>
            {
                if (g == generation)
                {
                    Tick?.Invoke(this, EventArgs.Empty);
                    if (g == generation)
                    {
                        Schedule();
                    }
                }
            });
        }
    }
}
