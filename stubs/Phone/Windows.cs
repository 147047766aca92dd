// Stand-in for the Windows Phone framework (assembly Microsoft.Phone), namespace System.Windows: the
// application, message boxes on the console, and the element base that names, data contexts and
// {Binding Path} values rest on. Application.LoadComponent builds a page's elements from its XAML.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace System.Windows
{
    public enum Visibility { Visible, Collapsed }

    public enum MessageBoxButton { OK, OKCancel }

    public enum MessageBoxResult { None, OK, Cancel }

    public class RoutedEventArgs : EventArgs
    {
    }

    public delegate void RoutedEventHandler(Object sender, RoutedEventArgs e);

    public static class MessageBox
    {
        public static MessageBoxResult Show(String messageBoxText)
        {
            return Show(messageBoxText, "", MessageBoxButton.OK);
        }

        // The OK/Cancel form takes its answer from the next line of standard input: "ok" is OK.
        public static MessageBoxResult Show(String messageBoxText, String caption, MessageBoxButton button)
        {
            Console.WriteLine("MessageBox: " + (caption + " " + messageBoxText).Trim());
            if (MessageBoxButton.OK == button) return MessageBoxResult.OK;
            Console.WriteLine("[ok] [cancel]");
            return "ok" == Console.ReadLine()?.Trim() ? MessageBoxResult.OK : MessageBoxResult.Cancel;
        }
    }

    public class Application
    {
        private static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";

        public static Application Current { get; } = new Application();

        // Raised when the app ends; the launcher stand-in ends on it.
        public event EventHandler Exit;

        public void Terminate()
        {
            Exit?.Invoke(this, EventArgs.Empty);
        }

        // Reads the XAML behind "/Assembly;component/path", or null where there is none.
        private static XElement ReadXaml(String uri, out Assembly assembly)
        {
            String[] parts = uri.TrimStart('/').Split(";component/");
            assembly = Assembly.Load(parts[0]);
            Stream stream = assembly.GetManifestResourceStream(parts[1]);
            return null == stream ? null : XElement.Load(stream);
        }

        // Creates the page named by the x:Class of the XAML behind the URI, or null.
        internal static Object CreatePage(String uri)
        {
            Assembly assembly;
            XElement xaml = ReadXaml(uri, out assembly);
            return null == xaml ? null : Activator.CreateInstance(assembly.GetType((String)xaml.Attribute(X + "Class")));
        }

        public static void LoadComponent(Object component, Uri resourceLocator)
        {
            Assembly assembly;
            Build((FrameworkElement)component, ReadXaml(resourceLocator.OriginalString, out assembly), (FrameworkElement)component);
        }

        // Sets x:Name and the string and object properties, wires events to the page's methods and
        // keeps {Binding Path} values; resources, layout and property elements are left out.
        private static void Build(FrameworkElement element, XElement xaml, FrameworkElement page)
        {
            foreach (XAttribute attribute in xaml.Attributes().Where(a => XNamespace.None == a.Name.Namespace || X + "Name" == a.Name))
            {
                PropertyInfo property = element.GetType().GetProperty(attribute.Name.LocalName);
                EventInfo handler = element.GetType().GetEvent(attribute.Name.LocalName);
                if (attribute.Value.StartsWith("{Binding "))
                {
                    element.Bindings.Add(new KeyValuePair<PropertyInfo, String>(property, attribute.Value.Substring(9).TrimEnd('}').Trim()));
                }
                else if (attribute.Value.StartsWith("{"))
                {
                    continue;
                }
                else if (null != handler)
                {
                    MethodInfo method = page.GetType().GetMethod(attribute.Value, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    handler.AddEventHandler(element, Delegate.CreateDelegate(handler.EventHandlerType, page, method));
                }
                else if (null != property && (typeof(String) == property.PropertyType || typeof(Object) == property.PropertyType))
                {
                    property.SetValue(element, attribute.Value);
                }
            }
            foreach (XElement child in xaml.Elements().Where(e => !e.Name.LocalName.Contains('.')))
            {
                FrameworkElement control = (FrameworkElement)Activator.CreateInstance(typeof(Application).Assembly.GetType("System.Windows.Controls." + child.Name.LocalName));
                control.Parent = element;
                element.Children.Add(control);
                Build(control, child, page);
            }
        }
    }

    public class FrameworkElement
    {
        private Object gDataContext;
        internal readonly List<KeyValuePair<PropertyInfo, String>> Bindings = new List<KeyValuePair<PropertyInfo, String>>();

        public String Name { get; set; }

        public Visibility Visibility { get; set; }

        public FrameworkElement Parent { get; internal set; }

        public List<FrameworkElement> Children { get; } = new List<FrameworkElement>();

        // Inherited from the parent unless set here; setting it resolves the bindings below.
        public Object DataContext
        {
            get { return gDataContext ?? Parent?.DataContext; }
            set { gDataContext = value; Bind(); }
        }

        public Object FindName(String name)
        {
            return name == Name ? this : Children.Select(c => c.FindName(name)).FirstOrDefault(f => null != f);
        }

        private void Bind()
        {
            Object context = DataContext;
            foreach (KeyValuePair<PropertyInfo, String> binding in Bindings)
            {
                binding.Key.SetValue(this, context?.GetType().GetProperty(binding.Value).GetValue(context));
            }
            foreach (FrameworkElement child in Children)
            {
                child.Bind();
            }
        }
    }
}
