// Stand-in for the Windows Phone SDK: the XAML reader behind Application.LoadComponent. It builds
// the elements of an embedded XAML file into its component, sets the attributes that name a
// property of the stand-in, wires those that name an event to the component's handlers, and
// records every x:Name for FindName. What the stand-in lacks is passed over.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace System.Windows
{
    internal static class XamlLoader
    {
        internal static readonly XNamespace XamlNamespace = "http://schemas.microsoft.com/winfx/2006/xaml";
        private static readonly XNamespace PresentationNamespace = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";

        internal static XElement Read(Assembly assembly, string path)
        {
            using (Stream stream = assembly.GetManifestResourceStream(path))
            {
                return stream == null ? null : XElement.Load(stream);
            }
        }

        // resourceLocator: "/Assembly;component/Path.xaml"
        internal static void Load(object component, Uri resourceLocator)
        {
            string[] parts = resourceLocator.OriginalString.TrimStart('/').Split(new string[] { ";component/" }, StringSplitOptions.None);
            Dictionary<string, object> names = new Dictionary<string, object>();
            Fill(component, Read(Assembly.Load(parts[0]), parts[1]), component, names);
            FrameworkElement element = component as FrameworkElement;
            if (element != null)
            {
                element.NameScope = names;
            }
        }

        private static void Fill(object target, XElement element, object component, Dictionary<string, object> names)
        {
            Type type = target.GetType();
            foreach (XAttribute attribute in element.Attributes())
            {
                string name = attribute.Name.LocalName;
                if (attribute.Name == XamlNamespace + "Name")
                {
                    names[attribute.Value] = target;
                    if (target is FrameworkElement) (target as FrameworkElement).Name = attribute.Value;
                    continue;
                }
                // Markup extensions such as {Binding}, attached properties written Owner.Property
                // and attributes in other XML namespaces are passed over here, while the
                // platform's XAML parser evaluates or applies them.
                if (attribute.IsNamespaceDeclaration || attribute.Name.Namespace != XNamespace.None
                    || name.Contains('.') || attribute.Value.StartsWith("{"))
                {
                    continue;
                }
                EventInfo e = type.GetEvent(name);
                PropertyInfo property = type.GetProperty(name);
                if (e != null)
                {
                    MethodInfo handler = component.GetType().GetMethod(attribute.Value, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    e.AddEventHandler(target, Delegate.CreateDelegate(e.EventHandlerType, component, handler));
                }
                else if (property != null && property.CanWrite)
                {
                    property.SetValue(target, Parse(attribute.Value, property.PropertyType));
                }
            }
            foreach (XElement child in element.Elements())
            {
                string name = child.Name.LocalName;
                if (!name.Contains('.'))
                {
                    object value = Create(child, component, names);
                    IList children = type.GetProperty("Children")?.GetValue(target) as IList;
                    if (children != null) children.Add(value);
                    else (type.GetProperty("Content") ?? type.GetProperty("Child")).SetValue(target, value);
                    continue;
                }
                // A property element, Owner.Property: passed over with its content where the
                // stand-in lacks the property.
                PropertyInfo property = type.GetProperty(name.Substring(name.IndexOf('.') + 1));
                if (property == null)
                {
                    continue;
                }
                foreach (XElement item in child.Elements())
                {
                    object value = Create(item, component, names);
                    object current = property.GetValue(target);
                    if (current is IList) (current as IList).Add(value);
                    else if (current is IDictionary) (current as IDictionary).Add((string)item.Attribute(XamlNamespace + "Key") ?? (string)item.Attribute(XamlNamespace + "Name"), value);
                    else property.SetValue(target, value);
                }
            }
        }

        private static object Create(XElement element, object component, Dictionary<string, object> names)
        {
            object created = Activator.CreateInstance(TypeOf(element.Name));
            Fill(created, element, component, names);
            return created;
        }

        // The default XAML namespace maps to the stand-in's System.Windows namespaces, and
        // "clr-namespace:X;assembly=Y" to namespace X of assembly Y.
        private static Type TypeOf(XName name)
        {
            if (name.Namespace == PresentationNamespace)
            {
                return typeof(XamlLoader).Assembly.GetTypes().First(t => t.Name == name.LocalName && t.IsPublic
                    && t.Namespace.StartsWith("System.Windows"));
            }
            string[] parts = name.NamespaceName.Substring("clr-namespace:".Length).Split(new string[] { ";assembly=" }, StringSplitOptions.None);
            return Assembly.Load(parts[1]).GetType(parts[0] + "." + name.LocalName, true);
        }

        private static object Parse(string text, Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type.IsEnum)
            {
                return Enum.Parse(type, text);
            }
            // The platform's parser converts attribute text through the property type's
            // converters; here only Enum.Parse and Convert.ChangeType with the invariant culture
            // are tried.
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
    }
}
