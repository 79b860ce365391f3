// Stand-in for WPF's PresentationFramework under Mono, which has none: just the types and members
// that LpDotNetProxy names, with plain bodies, so that its classes load. It lays nothing out.
using System.Collections.Generic;

namespace System.Windows
{
    public class FrameworkElement : UIElement
    {
        public double Width { get; set; }
        public double Height { get; set; }
    }
}

namespace System.Windows.Controls
{
    public class Control : System.Windows.FrameworkElement
    {
    }

    public class UIElementCollection
    {
        private List<System.Windows.UIElement> mElements = new List<System.Windows.UIElement>();

        public int Add(System.Windows.UIElement element)
        {
            mElements.Add(element);
            return mElements.Count - 1;
        }
    }

    public class Panel : System.Windows.FrameworkElement
    {
        private UIElementCollection mChildren = new UIElementCollection();

        public UIElementCollection Children
        {
            get { return mChildren; }
        }
    }

    public class Canvas : Panel
    {
        public static void SetLeft(System.Windows.UIElement element, double length)
        {
        }

        public static void SetTop(System.Windows.UIElement element, double length)
        {
        }
    }
}
