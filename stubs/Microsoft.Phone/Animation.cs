// Stand-in for Windows Phone: System.Windows.Media.Animation (storyboards that end after their duration).
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Threading;

namespace System.Windows.Media.Animation
{
    public abstract class Timeline : DependencyObject
    {
        public Duration Duration { get; set; } = new Duration(TimeSpan.FromSeconds(1));

        public event EventHandler Completed;

        internal void RaiseCompleted()
        {
            Completed?.Invoke(this, EventArgs.Empty);
        }
    }

    public class DoubleAnimation : Timeline
    {
        public double? From { get; set; }

        public double? To { get; set; }
    }

    public class Storyboard : Timeline
    {
        private DispatcherTimer timer;

        public Storyboard()
        {
            Duration = new Duration();
        }

        internal FrameworkElement Owner { get; set; }

        public Collection<Timeline> Children { get; } = new Collection<Timeline>();

        public static void SetTargetName(Timeline element, string name)
        {
            element.Attached["Storyboard.TargetName"] = name;
        }

        public static void SetTargetProperty(Timeline element, string path)
        {
            element.Attached["Storyboard.TargetProperty"] = path;
        }

        /// <summary>
        /// Begin here sets each target straight to From, then after the storyboard's duration (or
        /// its longest child's) jumps to To and raises Completed; the real Storyboard changes the
        /// value smoothly over that time.
        /// </summary>
        public void Begin()
        {
            Stop();
            Apply(a => a.From);
            var length = Duration.HasTimeSpan ? Duration.TimeSpan : Children.Select(c => c.Duration.TimeSpan).DefaultIfEmpty().Max();
            timer = new DispatcherTimer { Interval = length };
            timer.Tick += (s, e) =>
            {
                Stop();
                Apply(a => a.To);
                RaiseCompleted();
            };
            timer.Start();
        }

        public void Stop()
        {
            timer?.Stop();
            timer = null;
        }

        private void Apply(Func<DoubleAnimation, double?> value)
        {
            foreach (var a in Children.OfType<DoubleAnimation>())
            {
                string name = a.GetAttached<string>("Storyboard.TargetName");
                string path = a.GetAttached<string>("Storyboard.TargetProperty")?.Trim('(', ')') ?? "";
                var target = name == null ? null : Owner?.FindName(name);
                var property = target?.GetType().GetProperty(path.Substring(path.LastIndexOf('.') + 1));
                if (property != null && value(a).HasValue)
                {
                    property.SetValue(target, value(a).Value);
                }
            }
        }
    }
}
