// Stand-in for Silverlight namespaces that MainPage imports and does not use: one empty type each keeps them.
namespace System.Windows.Ink
{
    public class Stroke
    {
    }
}

namespace System.Windows.Media.Animation
{
    public class Storyboard
    {
    }
}
