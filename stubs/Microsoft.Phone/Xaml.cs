// Stand-in for Windows Phone: the XAML loader behind Application.LoadComponent (builds the element tree from embedded XAML).
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Xml.Linq;
using Microsoft.Phone.Shell;

namespace System.Windows.Xaml
{
    internal static class XamlLoader
    {
        internal static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";
        private const string Presentation = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        private static readonly string[] presentationNamespaces =
        {
            "System.Windows", "System.Windows.Controls", "System.Windows.Media", "System.Windows.Media.Animation",
            "System.Windows.Media.Imaging", "Microsoft.Phone.Controls", "Microsoft.Phone.Shell"
        };

        internal static XDocument Read(Assembly assembly, string component)
        {
            using (var stream = assembly.GetManifestResourceStream(component))
            {
                return stream == null ? null : XDocument.Load(stream);
            }
        }

        internal static void Load(object component, Uri uri)
        {
            string path = uri.OriginalString;
            int c = path.IndexOf(";component/");
            var assembly = component.GetType().Assembly;
            if (c >= 0 && path.Substring(1, c - 1) != assembly.GetName().Name)
            {
                assembly = AssemblyLoadContext.GetLoadContext(assembly).LoadFromAssemblyName(new AssemblyName(path.Substring(1, c - 1)));
            }
            var doc = Read(assembly, c < 0 ? path.TrimStart('/') : path.Substring(c + 11));
            if (doc == null)
            {
                throw new InvalidOperationException("No XAML resource for " + path);
            }
            var scope = new Dictionary<string, object>();
            if (component is FrameworkElement root)
            {
                root.NameScope = scope;
            }
            new Builder { Component = component, Scope = scope, Assembly = assembly }.Fill(component, doc.Root);
        }

        private class Builder
        {
            public object Component;
            public Dictionary<string, object> Scope;
            public Assembly Assembly;

            public void Fill(object target, XElement element)
            {
                var type = target.GetType();
                // Attribute values that start with "{" are skipped by the empty branch below.
                // These are markup extensions such as Binding or StaticResource. In this stub they
                // leave the property at its default, unlike Silverlight, which evaluates the
                // extension.
                foreach (var a in element.Attributes().Where(a => !a.IsNamespaceDeclaration))
                {
                    string name = a.Name.LocalName;
                    if (a.Name.Namespace == X)
                    {
                        if (name == "Name")
                        {
                            Scope[a.Value] = target;
                            var property = type.GetProperty("Name", Members);
                            property?.SetValue(target, a.Value);
                        }
                    }
                    else if (a.Value.StartsWith("{"))
                    {
                    }
                    else if (name.Contains('.'))
                    {
                        var ns = a.Name.Namespace == XNamespace.None ? element.GetDefaultNamespace() : a.Name.Namespace;
                        var owner = ResolveType(ns + name.Substring(0, name.IndexOf('.')));
                        var setter = owner.GetMethod("Set" + name.Substring(name.IndexOf('.') + 1), BindingFlags.Static | BindingFlags.Public);
                        setter.Invoke(null, new[] { target, Convert(a.Value, setter.GetParameters()[1].ParameterType) });
                    }
                    else if (type.GetEvent(name) is EventInfo ev)
                    {
                        MethodInfo handler = null;
                        for (var t = Component.GetType(); handler == null && t != null; t = t.BaseType)
                        {
                            handler = t.GetMethod(a.Value, Members | BindingFlags.DeclaredOnly);
                        }
                        ev.AddEventHandler(target, Delegate.CreateDelegate(ev.EventHandlerType, Component, handler));
                    }
                    else
                    {
                        var property = type.GetProperty(name, Members);
                        if (property == null)
                        {
                            throw new InvalidOperationException("No property " + name + " on " + type.Name);
                        }
                        property.SetValue(target, Convert(a.Value, property.PropertyType));
                    }
                }
                var content = new List<XElement>();
                foreach (var child in element.Elements())
                {
                    string name = child.Name.LocalName;
                    if (name.Contains('.'))
                    {
                        SetProperty(target, name.Substring(name.IndexOf('.') + 1), child.Elements());
                    }
                    else
                    {
                        content.Add(child);
                    }
                }
                if (content.Count > 0)
                {
                    // The content property is picked from a fixed list of types here, and every
                    // other type gets Content, unlike Silverlight, which takes it from the class's
                    // ContentPropertyAttribute.
                    string property = target is Panel || target is Storyboard ? "Children" : target is Border ? "Child"
                        : target is IApplicationBar ? "Buttons" : "Content";
                    SetProperty(target, property, content);
                }
            }

            private void SetProperty(object target, string name, IEnumerable<XElement> children)
            {
                var property = target.GetType().GetProperty(name, Members);
                var current = property.GetValue(target);
                foreach (var child in children)
                {
                    var value = Create(child);
                    if (current is ResourceDictionary resources)
                    {
                        resources[(string)child.Attribute(X + "Key") ?? (string)child.Attribute(X + "Name")] = value;
                        if (value is Storyboard storyboard)
                        {
                            storyboard.Owner = Component as FrameworkElement;
                        }
                    }
                    else if (current is IList list)
                    {
                        list.Add(value);
                    }
                    else
                    {
                        property.SetValue(target, value);
                    }
                }
            }

            private object Create(XElement element)
            {
                var value = Activator.CreateInstance(ResolveType(element.Name));
                Fill(value, element);
                return value;
            }

            private Type ResolveType(XName name)
            {
                string ns = name.NamespaceName;
                Type type;
                if (ns == Presentation)
                {
                    var own = typeof(XamlLoader).Assembly;
                    type = presentationNamespaces.Select(n => own.GetType(n + "." + name.LocalName)).FirstOrDefault(t => t != null);
                }
                else
                {
                    var parts = ns.Substring("clr-namespace:".Length).Split(';');
                    var assembly = parts.Length < 2 ? Assembly : AssemblyLoadContext.GetLoadContext(Assembly)
                        .LoadFromAssemblyName(new AssemblyName(parts[1].Substring("assembly=".Length)));
                    type = assembly.GetType(parts[0] + "." + name.LocalName);
                }
                return type ?? throw new InvalidOperationException("Unknown XAML type " + name);
            }
        }

        internal static object Convert(string text, Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            var inv = CultureInfo.InvariantCulture;
            if (type == typeof(string) || type == typeof(object))
            {
                return text;
            }
            if (type.IsEnum)
            {
                return Enum.Parse(type, text, true);
            }
            if (type == typeof(double) && text == "Auto")
            {
                return double.NaN;
            }
            if (type == typeof(Uri))
            {
                return new Uri(text, UriKind.RelativeOrAbsolute);
            }
            // A piece that does not parse as a number becomes 0 here, so "10,x" gives a Thickness
            // of 10,0,10,0, unlike Silverlight, which raises a parse error.
            var numbers = text.Split(',', ' ').Where(s => s.Length > 0).Select(s => double.TryParse(s, NumberStyles.Float, inv, out double d) ? d : 0).ToArray();
            if (type == typeof(Thickness))
            {
                return numbers.Length == 1 ? new Thickness(numbers[0]) : numbers.Length == 2
                    ? new Thickness(numbers[0], numbers[1], numbers[0], numbers[1]) : new Thickness(numbers[0], numbers[1], numbers[2], numbers[3]);
            }
            if (type == typeof(GridLength))
            {
                return text == "Auto" ? GridLength.Auto : text.EndsWith("*")
                    ? new GridLength(text == "*" ? 1 : double.Parse(text.TrimEnd('*'), inv), GridUnitType.Star) : new GridLength(numbers[0], GridUnitType.Pixel);
            }
            if (type == typeof(Duration))
            {
                // Only TimeSpan text such as "0:0:0.5" is accepted here, and "Automatic" or
                // "Forever" throw, unlike Silverlight, which maps them to Duration.Automatic and
                // Duration.Forever.
                return new Duration(TimeSpan.Parse(text, inv));
            }
            if (type == typeof(Point))
            {
                return new Point(numbers[0], numbers[1]);
            }
            if (typeof(Brush).IsAssignableFrom(type))
            {
                var c = text.StartsWith("#") ? System.Drawing.Color.FromArgb(int.Parse(text.Length == 7 ? "FF" + text.Substring(1) : text.Substring(1), NumberStyles.HexNumber))
                    : System.Drawing.Color.FromName(text);
                if (!text.StartsWith("#") && !c.IsKnownColor)
                {
                    throw new FormatException("Unknown color " + text);
                }
                return new SolidColorBrush(Color.FromArgb(c.A, c.R, c.G, c.B));
            }
            return System.Convert.ChangeType(text, type, inv);
        }
    }
}
