// Stand-in for WPF's PresentationCore under Mono, which has none: just the types and members that
// LpDotNetProxy names, with plain bodies, so that its classes load. It draws nothing.
using System;

namespace System.Windows.Media
{
    public class Visual : System.Windows.DependencyObject
    {
    }
}

namespace System.Windows
{
    public class UIElement : System.Windows.Media.Visual
    {
    }

    public class PresentationSource
    {
        public System.Windows.Media.Visual RootVisual { get; set; }
    }

    public enum SizeToContent
    {
        Manual,
        Width,
        Height,
        WidthAndHeight
    }
}

namespace System.Windows.Interop
{
    public struct HwndSourceParameters
    {
        public HwndSourceParameters(string name)
        {
            PositionX = 0;
            PositionY = 0;
            Width = 0;
            Height = 0;
            WindowStyle = 0;
            ParentWindow = IntPtr.Zero;
        }

        public int PositionX { get; set; }
        public int PositionY { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public int WindowStyle { get; set; }
        public IntPtr ParentWindow { get; set; }
    }

    public class HwndSource : System.Windows.PresentationSource
    {
        public HwndSource(HwndSourceParameters parameters)
        {
        }

        public IntPtr Handle
        {
            get { return IntPtr.Zero; }
        }

        public System.Windows.SizeToContent SizeToContent { get; set; }
    }
}
