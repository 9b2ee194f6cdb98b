// Stand-in for Silverlight's XAML parser: builds a component's tree from its embedded .xaml, with
// only what the project's .xaml files use.
using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace System.Windows
{
    internal static class XamlLoader
    {
        private const string Presentation = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        private static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";

        /// <summary>The address reads "/Assembly;component/Path.xaml".</summary>
        public static void Load(object component, Uri resourceLocator)
        {
            var parts = resourceLocator.OriginalString.TrimStart('/').Split(new[] { ";component/" }, StringSplitOptions.None);
            using (var stream = Assembly.Load(parts[0]).GetManifestResourceStream(parts[1]))
            {
                Fill(component, XElement.Load(stream), component);
            }
        }

        public static object Create(XElement element, object component)
        {
            var instance = Activator.CreateInstance(TypeOf(element.Name, component));
            var template = instance as DataTemplate;
            if (template != null)
            {
                template.Content = element.Elements().Single();
                template.Component = component;
            }
            else
            {
                Fill(instance, element, component);
            }
            return instance;
        }

        /// <summary>The default namespace holds the runtime's types; clr-namespace names a namespace of the given or the component's assembly.</summary>
        private static Type TypeOf(XName name, object component)
        {
            if (name.NamespaceName == Presentation)
            {
                return typeof(UIElement).Assembly.GetTypes().First(type => type.IsPublic && type.Name == name.LocalName);
            }
            var clr = name.NamespaceName.Substring("clr-namespace:".Length).Split(new[] { ";assembly=" }, StringSplitOptions.None);
            var assembly = clr.Length > 1 ? Assembly.Load(clr[1]) : component.GetType().Assembly;
            return assembly.GetType(clr[0] + "." + name.LocalName, true);
        }

        private static void Fill(object instance, XElement element, object component)
        {
            var type = instance.GetType();
            foreach (var attribute in element.Attributes().Where(a => !a.IsNamespaceDeclaration && a.Name != X + "Class"))
            {
                var name = attribute.Name.LocalName;
                var value = attribute.Value;
                var dot = name.IndexOf('.');
                var handled = type.GetEvent(name);
                var property = type.GetProperty(name);
                if (attribute.Name == X + "Name")
                {
                    ((FrameworkElement)instance).Name = value;
                }
                else if (dot > 0)
                {
                    // An attached property, such as Grid.Row, goes through its owner's static setter.
                    var setter = TypeOf(XName.Get(name.Substring(0, dot), Presentation), component).GetMethod("Set" + name.Substring(dot + 1));
                    setter.Invoke(null, new[] { instance, Convert(value, setter.GetParameters()[1].ParameterType) });
                }
                else if (handled != null)
                {
                    handled.AddEventHandler(instance, Delegate.CreateDelegate(handled.EventHandlerType, component, value));
                }
                else if (value.StartsWith("{Binding "))
                {
                    ((FrameworkElement)instance).SetBinding(property, value.Substring(9).TrimEnd('}').Trim());
                }
                else
                {
                    // In this stub a bare {Binding} with no path lands here as literal text for
                    // the type's converter, as does any other markup extension such as
                    // {StaticResource ...}; Silverlight's parser resolves these.
                    property.SetValue(instance, Convert(value, property.PropertyType));
                }
            }
            foreach (var child in element.Elements())
            {
                // A property element, such as Grid.RowDefinitions, or else the content.
                var dot = child.Name.LocalName.IndexOf('.');
                var property = dot > 0
                    ? type.GetProperty(child.Name.LocalName.Substring(dot + 1))
                    : type.GetProperty("Children") ?? type.GetProperty("Content") ?? type.GetProperty("Child");
                foreach (var item in dot > 0 ? child.Elements() : new[] { child })
                {
                    var value = Create(item, component);
                    var list = property.GetValue(instance) as IList;
                    if (list != null)
                    {
                        list.Add(value);
                    }
                    else
                    {
                        property.SetValue(instance, value);
                    }
                }
            }
        }

        /// <summary>Through the type's converter, else through its constructor of one argument.</summary>
        private static object Convert(string text, Type type)
        {
            if (type == typeof(object))
            {
                return text;
            }
            var converter = TypeDescriptor.GetConverter(type);
            if (converter.CanConvertFrom(typeof(string)))
            {
                return converter.ConvertFromInvariantString(text);
            }
            var constructor = type.GetConstructors().First(c => c.GetParameters().Length == 1);
            return constructor.Invoke(new[] { Convert(text, constructor.GetParameters()[0].ParameterType) });
        }
    }
}
