// Stand-in for Silverlight's controls (System.Windows.Controls) that CaptureButton's XAML holds.
using System.Collections.Generic;

namespace System.Windows.Controls
{
    public class UserControl : FrameworkElement
    {
        /// <summary>
        /// Only protected in Silverlight.
        /// </summary>
        protected internal UIElement Content { get; set; }
    }

    public class Canvas : FrameworkElement
    {
        public List<UIElement> Children { get; } = new List<UIElement>();
    }

    public class Image : FrameworkElement
    {
    }
}
