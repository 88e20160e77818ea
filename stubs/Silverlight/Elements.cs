// Stand-in for Silverlight's element tree (System.Windows): visibility, opacity, size, Loaded and the
// mouse events, which go from the element up to its parents until a handler marks them Handled.
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Threading;

namespace System.Windows
{
    public enum Visibility
    {
        Visible,
        Collapsed
    }

    public class RoutedEventArgs : EventArgs
    {
    }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public abstract class DependencyObject
    {
        public Dispatcher Dispatcher => Dispatcher.UIThread;
    }

    public abstract class UIElement : DependencyObject
    {
        internal UIElement Parent;

        public Visibility Visibility { get; set; }
        public double Opacity { get; set; } = 1;

        public event MouseButtonEventHandler MouseLeftButtonDown;
        public event MouseButtonEventHandler MouseLeftButtonUp;
        public event MouseButtonEventHandler MouseRightButtonDown;

        // What the user sees: the element and every parent are Visible.
        internal bool Shows => Visibility == Visibility.Visible && (Parent == null || Parent.Shows);

        // Raises the mouse event here, then on each parent until a handler marks it Handled; tells whether one did.
        internal bool RaiseMouse(string eventName)
        {
            var e = new MouseButtonEventArgs();
            for (UIElement element = this; element != null && !e.Handled; element = element.Parent)
            {
                MouseButtonEventHandler handler = eventName switch
                {
                    nameof(MouseLeftButtonDown) => element.MouseLeftButtonDown,
                    nameof(MouseLeftButtonUp) => element.MouseLeftButtonUp,
                    _ => element.MouseRightButtonDown
                };
                handler?.Invoke(element, e);
            }
            return e.Handled;
        }
    }

    public abstract class FrameworkElement : UIElement
    {
        // The names of the XAML that built this element, kept on its root.
        internal Dictionary<string, object> NameScope;

        public double Width { get; set; } = double.NaN;
        public double Height { get; set; } = double.NaN;

        public event RoutedEventHandler Loaded;

        public object FindName(string name)
        {
            return NameScope != null ? NameScope.GetValueOrDefault(name) : (Parent as FrameworkElement)?.FindName(name);
        }

        internal void RaiseLoaded() => Loaded?.Invoke(this, new RoutedEventArgs());
    }
}
