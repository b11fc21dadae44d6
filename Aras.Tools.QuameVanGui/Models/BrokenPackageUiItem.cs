/*
 * Bindable row for a broken package: its path, icon and error message. Each set of IsChecked
 * stores the value through SetProperty and then calls the optional RefreshCanDeleteCommand
 * callback.
 */
using System;
using System.Windows.Media.Imaging;

namespace Aras.Tools.QuameVanGui.Models
{
    public class BrokenPackageUiItem : BindableBase
    {
        private bool _isChecked;

        public string PackagePath { get; set; }
        public BitmapImage PackageIcon { get; set; }

        public bool IsChecked
        {
            get => _isChecked;
            set
            {
                SetProperty(ref _isChecked, value);

                // Runs on every set, even when the value is unchanged; a null callback is skipped.
                RefreshCanDeleteCommand?.Invoke();
            }
        }
        public string ErrorMessage { get; set; }
        public Action RefreshCanDeleteCommand { get; set; }
    }
}
