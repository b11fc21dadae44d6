#region using

using System;
using System.Windows;
using System.Windows.Interop;
using Microsoft.Win32;

#endregion using

namespace Aras.Tools.QuameVanGui.Implementations
{
    internal static class Dialogs
    {
        internal static string ShowDirectoryDialog()
        {
            return ShowDirectoryDialog(string.Empty);
        }

        /// <summary>
        /// Returns null when the user cancels the picker.
        /// </summary>
        internal static string ShowDirectoryDialog(string title)
        {
            string url = null;
            using (FolderSelectDialog dlg = new FolderSelectDialog())
            {
                dlg.Title = title;
                // The main window's handle is passed as the owner, so
                // Application.Current.MainWindow must already exist.
                IntPtr windowHandle = new WindowInteropHelper(Application.Current.MainWindow).Handle;

                if (dlg.ShowDialog(windowHandle))
                {
                    url = dlg.FileName;
                }
            }

            return url;
        }

        internal static string ShowFileDialog(string filter)
        {
            string url = null;
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = filter;

            // ShowDialog returns bool?, so only an explicit true counts. Cancel leaves url null.
            if (openFileDialog.ShowDialog() == true)
            {
                url = openFileDialog.FileName;
            }

            return url;
        }
    }
}
