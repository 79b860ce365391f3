/*
 * Registers two attached int properties, ControlWidth and ControlHeight, both defaulting to 0,
 * with setters that write them on any UIElement so that the host's size for an embedded WPF
 * control travels with the element.
 */
using System.Windows;

namespace DALTAVO
{
    /// <summary>
    /// Attached layout properties that carry the size the host gives an embedded WPF control.
    /// </summary>
    public static class LpWpfControlLayout
    {
        /// <summary>
        /// Reads as 0 on any element whose width SetControlWidth has not yet written.
        /// </summary>
        public static readonly DependencyProperty ControlWidthProperty =
            DependencyProperty.RegisterAttached("ControlWidth", typeof(int), typeof(LpWpfControlLayout), new PropertyMetadata(0));

        /// <summary>
        /// Same as the width, with SetControlHeight as the writer.
        /// </summary>
        public static readonly DependencyProperty ControlHeightProperty =
            DependencyProperty.RegisterAttached("ControlHeight", typeof(int), typeof(LpWpfControlLayout), new PropertyMetadata(0));

        public static void SetControlWidth(UIElement element, int value)
        {
            element.SetValue(ControlWidthProperty, value);
        }

        public static void SetControlHeight(UIElement element, int value)
        {
            element.SetValue(ControlHeightProperty, value);
        }
    }
}
