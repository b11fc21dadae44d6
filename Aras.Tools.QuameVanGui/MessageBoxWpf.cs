/*
 * Shows question and error boxes captioned with the project name or the error label. The boxes run
 * on the dispatcher's thread, so callers on worker threads get the same result as UI callers.
 */
using System;
using System.Windows;
using Aras.Tools.QuameVanGui.Resources;

namespace Aras.Tools.QuameVanGui
{
    /// <summary>
    /// Message boxes shown on the UI thread, whichever thread asks.
    /// </summary>
    public static class MessageBoxWpf
    {
        public static MessageBoxResult ShowQuestion(string message)
        {
            return OnUiThread(() => MessageBox.Show(message, CommonResources.NameProject, MessageBoxButton.YesNo, MessageBoxImage.Question));
        }

        public static void ShowError(string message)
        {
            OnUiThread(() => MessageBox.Show(message, CommonResources.LabelError, MessageBoxButton.OK, MessageBoxImage.Error));
        }

        private static MessageBoxResult OnUiThread(Func<MessageBoxResult> show)
        {
            var dispatcher = Application.Current?.Dispatcher;
            // Without an application, or when already on its thread, the box runs directly;
            // otherwise Invoke blocks the caller until the user closes it.
            return dispatcher == null || dispatcher.CheckAccess() ? show() : dispatcher.Invoke(show);
        }
    }
}
