// Stand-in for the Silverlight plug-in's part, through calls of the stand-in's own: it loads an
// application with an initParams string, passes the user's presses, releases and right clicks and page
// script's calls on to it, runs the UI thread's queue after each, and tells what the user sees.
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Browser;
using System.Windows.Controls;
using System.Windows.Messaging;
using System.Windows.Threading;

namespace Silverlight
{
    public static class PlugIn
    {
        public static void Load<T>(string initParams) where T : Application, new()
        {
            LocalMessageReceiver.Listening.Clear();
            HtmlPage.ScriptableObjects.Clear();
            var application = new T();
            application.Host.InitParams = initParams.Split(',', StringSplitOptions.RemoveEmptyEntries)
                .Select(pair => pair.Split('=', 2))
                .ToDictionary(pair => pair[0].Trim(), pair => pair.Length > 1 ? pair[1].Trim() : "");
            application.RaiseStartup();
            ((FrameworkElement)application.RootVisual).RaiseLoaded();
            Dispatcher.UIThread.Run();
        }

        // Presses the named element, or the control itself when no name is given.
        public static void Press(string name = null) => Mouse(name, nameof(UIElement.MouseLeftButtonDown));

        public static void Release(string name = null) => Mouse(name, nameof(UIElement.MouseLeftButtonUp));

        // Tells whether the plug-in's own menu opens: it does when nothing marks the right click Handled.
        public static bool RightClick(string name = null) => !Mouse(name, nameof(UIElement.MouseRightButtonDown));

        public static void Call(string scriptKey, string memberName)
        {
            object target = HtmlPage.ScriptableObjects[scriptKey];
            MethodInfo member = target.GetType().GetMethod(memberName);
            if (member?.GetCustomAttribute<ScriptableMemberAttribute>() == null)
            {
                throw new MissingMethodException(scriptKey + " has no scriptable member " + memberName);
            }
            member.Invoke(target, null);
            Dispatcher.UIThread.Run();
        }

        // What the user sees: the control's size, then each named image that shows, with its opacity.
        public static string Seen()
        {
            var root = (FrameworkElement)Application.Current.RootVisual;
            return root.Width + "x" + root.Height + ": " + string.Join(", ", root.NameScope
                .Where(named => named.Value is Image image && image.Shows)
                .Select(named => named.Key + " " + ((Image)named.Value).Opacity));
        }

        private static bool Mouse(string name, string eventName)
        {
            var root = (FrameworkElement)Application.Current.RootVisual;
            UIElement element = name == null ? root : (UIElement)root.FindName(name) ?? throw new ArgumentException("No element named " + name);
            bool handled = element.Shows && element.RaiseMouse(eventName);
            Dispatcher.UIThread.Run();
            return handled;
        }
    }
}
