/*
 * Attaches a drop handler to any UIElement that has a DropCommand set. Setting the command turns
 * on AllowDrop and subscribes to Drop, and clearing it turns both off. Each drop passes the raw
 * drag data to the command.
 */
using System.Windows;
using System.Windows.Input;

namespace Aras.Tools.QuameVanGui.Behaviors
{
    /// <summary>
    /// Runs the attached command with the dropped data (an IDataObject) when something is dropped
    /// on the element.
    /// </summary>
    public static class DropHelper
    {
        public static readonly DependencyProperty DropCommandProperty =
            DependencyProperty.RegisterAttached("DropCommand", typeof(ICommand), typeof(DropHelper),
                new PropertyMetadata(null, OnDropCommandChanged));

        public static ICommand GetDropCommand(DependencyObject d) => (ICommand)d.GetValue(DropCommandProperty);

        public static void SetDropCommand(DependencyObject d, ICommand value) => d.SetValue(DropCommandProperty, value);

        private static void OnDropCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is UIElement element)
            {
                element.AllowDrop = e.NewValue != null;
                // Unsubscribing first keeps repeated assignments from attaching OnDrop more than
                // once.
                element.Drop -= OnDrop;
                if (e.NewValue != null)
                {
                    element.Drop += OnDrop;
                }
            }
        }

        private static void OnDrop(object sender, DragEventArgs e)
        {
            // The command is read at drop time, so a rebinding after attachment takes effect
            // without resubscribing.
            var command = GetDropCommand((DependencyObject)sender);
            if (command != null && command.CanExecute(e.Data))
            {
                command.Execute(e.Data);
            }
        }
    }
}
