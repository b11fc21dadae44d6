/*
 * Finds the Window that hosts a WPF element and runs a callback on it, either by walking up the
 * visual tree or through a template's TemplatedParent, and reads a window's native handle.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;

namespace Aras.Tools.QuameVanGui.Styles
{
    internal static class LocalExtensions
    {
        public static void ForWindowFromChild(this object childDependencyObject, Action<Window> action)
        {
            var treeDependencyObject = childDependencyObject as DependencyObject;
            while (treeDependencyObject != null)
            {
                // Only ancestors are tested, not the starting object, and the loop ends without
                // calling action once GetParent returns null.
                treeDependencyObject = VisualTreeHelper.GetParent(treeDependencyObject);
                if (treeDependencyObject is Window window)
                {
                    action(window);
                    return;
                }
            }
        }

        public static void ForWindowFromTemplate(this object templateFrameworkElement, Action<Window> action)
        {
            var element = (FrameworkElement)templateFrameworkElement;
            if (element.TemplatedParent is Window window)
            {
                action(window);
            }
        }

        public static IntPtr GetWindowHandle(this Window window)
        {
            return new WindowInteropHelper(window).Handle;
        }
    }
}
