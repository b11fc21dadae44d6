/*
 * Keeps a PasswordBox and the BoundPassword attached property in step in both directions. The two
 * handlers would otherwise feed each other: writing the box raises PasswordChanged, and writing
 * BoundPassword raises its change callback. The equality checks on both sides end that chain after
 * one round.
 */
using System.Windows;
using System.Windows.Controls;

namespace Aras.Tools.QuameVanGui.Behaviors
{
    /// <summary>
    /// Two-way binding for PasswordBox.Password, which is not a dependency property. Attach="True"
    /// sends the typed password to BoundPassword; BoundPassword changes are written to the box.
    /// </summary>
    public static class PasswordBoxHelper
    {
        /// <summary>
        /// BindsTwoWayByDefault lets a plain binding on BoundPassword push typed text back to the
        /// source without Mode=TwoWay.
        /// </summary>
        public static readonly DependencyProperty BoundPasswordProperty =
            DependencyProperty.RegisterAttached("BoundPassword", typeof(string), typeof(PasswordBoxHelper),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnBoundPasswordChanged));

        public static readonly DependencyProperty AttachProperty =
            DependencyProperty.RegisterAttached("Attach", typeof(bool), typeof(PasswordBoxHelper),
                new PropertyMetadata(false, OnAttachChanged));

        public static string GetBoundPassword(DependencyObject d) => (string)d.GetValue(BoundPasswordProperty);

        public static void SetBoundPassword(DependencyObject d, string value) => d.SetValue(BoundPasswordProperty, value);

        public static bool GetAttach(DependencyObject d) => (bool)d.GetValue(AttachProperty);

        public static void SetAttach(DependencyObject d, bool value) => d.SetValue(AttachProperty, value);

        private static void OnAttachChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is PasswordBox passwordBox)
            {
                // Removing the handler before adding keeps it attached once when Attach is set
                // true twice, and Attach=false just detaches.
                passwordBox.PasswordChanged -= OnPasswordChanged;
                if ((bool)e.NewValue)
                {
                    passwordBox.PasswordChanged += OnPasswordChanged;
                }
            }
        }

        private static void OnBoundPasswordChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // A null bound value clears the box.
            var value = (string)e.NewValue ?? string.Empty;
            // This runs for any PasswordBox, with or without Attach, so writing into the box works
            // even when reading from it is off.
            if (d is PasswordBox passwordBox && passwordBox.Password != value)
            {
                passwordBox.Password = value;
            }
        }

        private static void OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            var passwordBox = (PasswordBox)sender;
            // When the box change came from OnBoundPasswordChanged the values already match, so
            // nothing is written back.
            if (GetBoundPassword(passwordBox) != passwordBox.Password)
            {
                SetBoundPassword(passwordBox, passwordBox.Password);
            }
        }
    }
}
