/*
 * Shows a folder picker owned by the WPF window behind a handle and keeps the confirmed folder in
 * FileName. Dispose has no work to do.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using Microsoft.Win32;

namespace Aras.Tools.QuameVanGui.Implementations
{
    /// <summary>
    /// Folder picker over WPF's OpenFolderDialog, owned by the window of the given handle.
    /// </summary>
    public sealed class FolderSelectDialog : IDisposable
    {
        public string Title { get; set; }

        public string FileName { get; private set; }

        public bool ShowDialog(IntPtr owner)
        {
            var dialog = new OpenFolderDialog { Title = Title ?? string.Empty };
            // A zero handle, or a handle with no WPF window behind it, shows the dialog without an
            // owner.
            var ownerWindow = owner == IntPtr.Zero ? null : HwndSource.FromHwnd(owner)?.RootVisual as Window;
            var result = ownerWindow == null ? dialog.ShowDialog() : dialog.ShowDialog(ownerWindow);
            // A cancelled dialog returns false and leaves FileName at its earlier value.
            if (result == true)
            {
                FileName = dialog.FolderName;
                return true;
            }

            return false;
        }

        public void Dispose()
        {
        }
    }
}
