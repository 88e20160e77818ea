// Stand-in for Silverlight's Application (System.Windows): the current application, its host's
// initParams, its root visual, Startup, and LoadComponent, which builds a component's elements from
// its embedded XAML, names them and hooks each event attribute to the component's method of that name.
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Xml.Linq;

namespace System.Windows
{
    public class StartupEventArgs : EventArgs
    {
    }

    public delegate void StartupEventHandler(object sender, StartupEventArgs e);

    public class Application
    {
        private static readonly XNamespace Xaml = "http://schemas.microsoft.com/winfx/2006/xaml";

        public Application()
        {
            Current = this;
        }

        public static Application Current { get; private set; }

        public SilverlightHost Host { get; } = new SilverlightHost();

        public UIElement RootVisual { get; set; }

        public event StartupEventHandler Startup;

        internal void RaiseStartup() => Startup?.Invoke(this, new StartupEventArgs());

        public static void LoadComponent(object component, Uri resourceLocator)
        {
            string location = resourceLocator.OriginalString;
            string resource = location.Substring(location.IndexOf(";component/") + ";component/".Length);
            using Stream stream = component.GetType().Assembly.GetManifestResourceStream(resource)
                ?? throw new ArgumentException("No XAML resource for " + location);
            var names = new Dictionary<string, object>();
            Build(component, XElement.Load(stream), component, names);
            if (component is FrameworkElement element)
            {
                element.NameScope = names;
            }
        }

        private static void Build(object target, XElement xaml, object component, Dictionary<string, object> names)
        {
            foreach (XAttribute attribute in xaml.Attributes())
            {
                if (attribute.Name == Xaml + "Name")
                {
                    names.Add(attribute.Value, target);
                }
                else if (!attribute.IsNamespaceDeclaration && attribute.Name != Xaml + "Class")
                {
                    // Every other attribute must name an event of the element; in this stub a
                    // property attribute such as Width throws, whereas Silverlight's XAML parser
                    // sets that property.
                    EventInfo raised = target.GetType().GetEvent(attribute.Name.LocalName)
                        ?? throw new NotSupportedException(attribute.Name + " is not an event of " + target.GetType());
                    raised.AddEventHandler(target, Delegate.CreateDelegate(raised.EventHandlerType, component, attribute.Value));
                }
            }
            foreach (XElement child in xaml.Elements())
            {
                // Child types are looked up by local name only in System.Windows.Controls of this
                // stub, unlike Silverlight, which maps XAML namespaces to types.
                var element = (UIElement)Activator.CreateInstance(typeof(Canvas).Assembly.GetType("System.Windows.Controls." + child.Name.LocalName, true));
                element.Parent = (UIElement)target;
                if (target is Canvas canvas)
                {
                    canvas.Children.Add(element);
                }
                else
                {
                    ((UserControl)target).Content = element;
                }
                Build(element, child, component, names);
            }
        }
    }
}

namespace System.Windows.Interop
{
    public class SilverlightHost
    {
        public IDictionary<string, string> InitParams { get; internal set; } = new Dictionary<string, string>();
    }
}
