/*
 * Wraps folder and file pickers so callers get the chosen path as a string, or null when the user
 * cancels.
 */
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
        /// <summary>
        /// Calls the titled overload with an empty title.
        /// </summary>
        internal static string ShowDirectoryDialog()
        {
            return ShowDirectoryDialog(string.Empty);
        }

        internal static string ShowDirectoryDialog(string title)
        {
            string folderPath = null;
            using (FolderSelectDialog dlg = new FolderSelectDialog())
            {
                dlg.Title = title;
                // Hands the WPF main window's Win32 handle to the folder dialog, so
                // Application.Current.MainWindow must exist when this is called; the using block
                // disposes the dialog before the path is returned.
                IntPtr windowHandle = new WindowInteropHelper(Application.Current.MainWindow).Handle;

                if (dlg.ShowDialog(windowHandle))
                {
                    folderPath = dlg.FileName;
                }
            }

            return folderPath;
        }

        internal static string ShowFileDialog(string filter)
        {
            string filePath = null;
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = filter;

            // ShowDialog returns bool?, so only an explicit true counts. Cancel leaves filePath null.
            if (openFileDialog.ShowDialog() == true)
            {
                filePath = openFileDialog.FileName;
            }

            return filePath;
        }
    }
}
