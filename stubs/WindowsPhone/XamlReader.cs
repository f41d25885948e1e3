// Stand-in for the phone's XAML reader: builds the elements of an embedded .xaml, sets plain attributes,
// wires events to the page's (or App's) methods, registers x:Name, and keeps {Binding} for the console phone.
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Data;
using System.Xml.Linq;

namespace Microsoft.Phone
{
    internal static class XamlReader
    {
        static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";
        static readonly string[] DefaultNamespaces = { "System.Windows.Controls", "System.Windows", "Microsoft.Phone.Controls" };
        static readonly Regex BindingMarkup = new Regex(@"^\{Binding\s*(?:Path=)?([\w.]*)\s*(?:,\s*Converter=\{StaticResource\s+(\w+)\})?\s*\}$");

        static XElement Read(Assembly assembly, string resource)
        {
            using (var stream = assembly.GetManifestResourceStream(resource))
            {
                return XElement.Load(stream);
            }
        }

        public static string ClassOf(Assembly assembly, string resource)
        {
            return (string)Read(assembly, resource).Attribute(X + "Class");
        }

        public static void Load(object component, Uri resourceLocator)
        {
            Fill(component, Read(component.GetType().Assembly, resourceLocator.OriginalString), component);
        }

        // Makes an element of a DataTemplate for one item.
        public static FrameworkElement Instantiate(DataTemplate template, object item, FrameworkElement parent)
        {
            var element = (FrameworkElement)Create(template.Content, template.Component);
            element.DataContext = item;
            element.Parent = parent;
            return element;
        }

        static object Create(XElement xe, object component)
        {
            var type = Resolve(xe.Name, component);
            if (type == null) return null;
            var o = Activator.CreateInstance(type);
            Fill(o, xe, component);
            return o;
        }

        static Type Resolve(XName name, object component)
        {
            var ns = name.NamespaceName;
            var namespaces = ns.StartsWith("clr-namespace:") ? new[] { ns.Substring(14).Split(';')[0] } : DefaultNamespaces;
            return (from n in namespaces
                    from a in new[] { typeof(XamlReader).Assembly, component.GetType().Assembly }
                    select a.GetType(n + "." + name.LocalName)).FirstOrDefault(t => t != null);
        }

        static void Fill(object target, XElement xe, object component)
        {
            var type = target.GetType();
            foreach (var attribute in xe.Attributes())
            {
                var name = attribute.Name.LocalName;
                var value = attribute.Value;
                // Attributes for attached properties, such as Grid.Row, are skipped in this stub,
                // unlike the phone's XAML parser, which sets them.
                if (attribute.IsNamespaceDeclaration || name.Contains('.')) continue;
                if (attribute.Name == X + "Name")
                {
                    // As on the phone, FindName finds no application bar button.
                    if (target is FrameworkElement)
                    {
                        ((FrameworkElement)target).Name = value;
                        ((FrameworkElement)component).Names[value] = target;
                    }
                    continue;
                }
                var evt = type.GetEvent(name);
                if (evt != null)
                {
                    var method = component.GetType().GetMethod(value, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    evt.AddEventHandler(target, Delegate.CreateDelegate(evt.EventHandlerType, component, method));
                    continue;
                }
                var property = type.GetProperty(name);
                // Only a binding with a path and an optional StaticResource converter is kept; any
                // other value in braces, such as {StaticResource} or a binding with Mode, is left
                // unset, unlike the phone's parser, which resolves every markup extension.
                var binding = BindingMarkup.Match(value);
                if (property == null || !property.CanWrite) continue;
                if (binding.Success)
                {
                    ((DependencyObject)target).Bindings[name] = new Binding
                    {
                        Path = binding.Groups[1].Value,
                        Converter = binding.Groups[2].Success ? (IValueConverter)Application.Current.Resources[binding.Groups[2].Value] : null
                    };
                }
                else if (!value.StartsWith("{"))
                {
                    var plain = property.PropertyType.IsEnum ? Enum.Parse(property.PropertyType, value)
                        : property.PropertyType == typeof(object) ? value
                        : Convert.ChangeType(value, Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType, CultureInfo.InvariantCulture);
                    property.SetValue(target, plain);
                }
            }

            foreach (var child in xe.Elements())
            {
                var name = child.Name.LocalName;
                if (name.Contains('.'))
                {
                    var property = type.GetProperty(name.Substring(name.IndexOf('.') + 1));
                    if (property == null) continue;
                    var current = property.GetValue(target);
                    if (property.PropertyType == typeof(DataTemplate))
                    {
                        property.SetValue(target, new DataTemplate { Content = child.Elements().First().Elements().First(), Component = component });
                    }
                    else if (current is IDictionary)
                    {
                        foreach (var e in child.Elements()) ((IDictionary)current)[(string)e.Attribute(X + "Key")] = Create(e, component);
                    }
                    else if (current is IList)
                    {
                        foreach (var e in child.Elements()) ((IList)current).Add(Create(e, component));
                    }
                    else property.SetValue(target, Create(child.Elements().First(), component));
                    continue;
                }
                var o = Create(child, component);
                if (o is FrameworkElement) ((FrameworkElement)o).Parent = target as FrameworkElement;
                var content = type.GetProperty("Children") ?? type.GetProperty("Items") ?? type.GetProperty("Buttons");
                if (content != null) ((IList)content.GetValue(target)).Add(o);
                else type.GetProperty("Content").SetValue(target, o);
            }
        }

        // Sets each bound property from the element's DataContext (or its parent's), through its converter.
        public static void ApplyBindings(FrameworkElement element)
        {
            // Values are copied once per call, so a later change to the source reaches the element
            // only when this runs again, unlike a Silverlight binding, which follows property
            // change notifications.
            foreach (var pair in element.Bindings)
            {
                var context = element;
                while (context.DataContext == null && context.Parent != null) context = context.Parent;
                object value = context.DataContext;
                foreach (var step in pair.Value.Path.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    value = value == null ? null : value.GetType().GetProperty(step).GetValue(value);
                }
                var property = element.GetType().GetProperty(pair.Key);
                if (pair.Value.Converter != null) value = pair.Value.Converter.Convert(value, property.PropertyType, null, CultureInfo.CurrentCulture);
                if (property.PropertyType == typeof(string) && value != null) value = value.ToString();
                property.SetValue(element, value);
            }
        }
    }
}
