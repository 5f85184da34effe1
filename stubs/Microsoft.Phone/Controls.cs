// Stand-in for Windows Phone: System.Windows.Controls and System.Windows.Media elements over a plain element tree.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace System.Windows.Controls
{
    /// <summary>
    /// IsEnabled is a plain flag here; on the real control, false also blocks input and disables
    /// its children.
    /// </summary>
    public class Control : FrameworkElement
    {
        public bool IsEnabled { get; set; } = true;
    }

    /// <summary>
    /// A non-element Content such as a string adds no child to Kids here; the real control shows it
    /// through a generated text element in its visual tree.
    /// </summary>
    public class ContentControl : Control
    {
        private object content;

        public object Content
        {
            get { return content; }
            set
            {
                Orphan(content as FrameworkElement);
                Adopt(value as FrameworkElement, () => content = value);
            }
        }

        internal override IEnumerable<FrameworkElement> Kids
        {
            get { return content is FrameworkElement e ? new[] { e } : base.Kids; }
        }
    }

    /// <summary>
    /// Click fires only when RaiseClick is called; on the real Button, a tap or key press raises
    /// it.
    /// </summary>
    public class Button : ContentControl
    {
        public event RoutedEventHandler Click;

        internal void RaiseClick()
        {
            Click?.Invoke(this, new RoutedEventArgs { OriginalSource = this });
        }
    }

    public class UserControl : Control
    {
        private UIElement content;

        protected UIElement Content
        {
            get { return content; }
            set
            {
                Orphan(content as FrameworkElement);
                Adopt(value as FrameworkElement, () => content = value);
            }
        }

        internal override IEnumerable<FrameworkElement> Kids
        {
            get { return content is FrameworkElement e ? new[] { e } : base.Kids; }
        }
    }

    public class UIElementCollection : Collection<UIElement>
    {
        private readonly FrameworkElement owner;

        internal UIElementCollection(FrameworkElement owner)
        {
            this.owner = owner;
        }

        protected override void InsertItem(int index, UIElement item)
        {
            owner.Adopt(item as FrameworkElement, () => base.InsertItem(index, item));
        }

        protected override void SetItem(int index, UIElement item)
        {
            var old = this[index];
            owner.Adopt(item as FrameworkElement, () => base.SetItem(index, item));
            owner.Orphan(old as FrameworkElement);
        }

        protected override void RemoveItem(int index)
        {
            var old = this[index];
            base.RemoveItem(index);
            owner.Orphan(old as FrameworkElement);
        }

        protected override void ClearItems()
        {
            var old = this.ToList();
            base.ClearItems();
            old.ForEach(e => owner.Orphan(e as FrameworkElement));
        }
    }

    public class Panel : FrameworkElement
    {
        public Panel()
        {
            Children = new UIElementCollection(this);
        }

        public UIElementCollection Children { get; private set; }

        public Brush Background { get; set; }

        internal override IEnumerable<FrameworkElement> Kids
        {
            get { return Children.OfType<FrameworkElement>(); }
        }
    }

    public class RowDefinition : DependencyObject
    {
        public GridLength Height { get; set; } = new GridLength(1, GridUnitType.Star);
    }

    public class Grid : Panel
    {
        public Collection<RowDefinition> RowDefinitions { get; } = new Collection<RowDefinition>();

        public static void SetRow(UIElement element, int value)
        {
            element.Attached["Grid.Row"] = value;
        }
    }

    public class StackPanel : Panel
    {
    }

    public class Border : FrameworkElement
    {
        private UIElement child;

        public UIElement Child
        {
            get { return child; }
            set
            {
                Orphan(child as FrameworkElement);
                Adopt(value as FrameworkElement, () => child = value);
            }
        }

        public Brush Background { get; set; }

        internal override IEnumerable<FrameworkElement> Kids
        {
            get { return child is FrameworkElement e ? new[] { e } : base.Kids; }
        }
    }

    public class TextBlock : FrameworkElement
    {
        public string Text { get; set; } = "";
    }

    public class ProgressBar : Control
    {
        public bool IsIndeterminate { get; set; }

        public double Value { get; set; }
    }

    public class Image : FrameworkElement
    {
        private ImageSource source;

        public ImageSource Source
        {
            get { return source; }
            set
            {
                if (source is BitmapImage old)
                {
                    old.ImageOpened -= Opened;
                    old.ImageFailed -= Failed;
                }
                source = value;
                if (value is BitmapImage bitmap)
                {
                    bitmap.ImageOpened += Opened;
                    bitmap.ImageFailed += Failed;
                }
            }
        }

        public Stretch Stretch { get; set; } = Stretch.Uniform;

        public event EventHandler<RoutedEventArgs> ImageOpened;

        public event EventHandler<ExceptionRoutedEventArgs> ImageFailed;

        internal override double NaturalWidth
        {
            get { return source is BitmapSource b ? b.PixelWidth : 0; }
        }

        private void Opened(object sender, RoutedEventArgs e)
        {
            ImageOpened?.Invoke(this, new RoutedEventArgs { OriginalSource = this });
        }

        private void Failed(object sender, ExceptionRoutedEventArgs e)
        {
            ImageFailed?.Invoke(this, new ExceptionRoutedEventArgs(e.ErrorException) { OriginalSource = this });
        }
    }
}

namespace System.Windows.Media
{
    public enum Stretch
    {
        None,
        Fill,
        Uniform,
        UniformToFill
    }

    public struct Color
    {
        public byte A { get; set; }

        public byte R { get; set; }

        public byte G { get; set; }

        public byte B { get; set; }

        public static Color FromArgb(byte a, byte r, byte g, byte b)
        {
            return new Color { A = a, R = r, G = g, B = b };
        }
    }

    public class Brush : DependencyObject
    {
    }

    public class SolidColorBrush : Brush
    {
        public SolidColorBrush(Color color)
        {
            Color = color;
        }

        public Color Color { get; set; }
    }

    public class ImageBrush : Brush
    {
        public ImageSource ImageSource { get; set; }
    }

    /// <summary>
    /// The tree walked here is only the content each element holds; the real helper also returns
    /// template parts, so a real Button's first child is its template root, not its Content.
    /// </summary>
    public static class VisualTreeHelper
    {
        public static int GetChildrenCount(DependencyObject reference)
        {
            return reference is FrameworkElement e ? e.Kids.Count() : 0;
        }

        public static DependencyObject GetChild(DependencyObject reference, int childIndex)
        {
            return ((FrameworkElement)reference).Kids.ElementAt(childIndex);
        }

        public static DependencyObject GetParent(DependencyObject reference)
        {
            return (reference as FrameworkElement)?.Parent;
        }
    }
}
