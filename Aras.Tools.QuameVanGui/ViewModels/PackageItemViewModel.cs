/*
 * Wraps one Package for a bindable list row: it exposes the package, its icon as a BitmapImage,
 * and a check state whose changes are reported to the owner through a callback.
 */
using System;
using System.Windows.Media.Imaging;
using Aras.Tools.TallaRia.Models;
using Aras.Tools.QuameVanGui.Converters;

namespace Aras.Tools.QuameVanGui.ViewModels
{
    /// <summary>
    /// One version of a package in a group.
    /// </summary>
    public class PackageItemViewModel : BindableBase
    {
        private readonly Action _refreshButton;
        private bool _isChecked;

        public PackageItemViewModel(Package package, Action refreshButton)
        {
            Package = package;
            _refreshButton = refreshButton;
        }

        public Package Package { get; }

        /// <summary>
        /// A new converter runs on every read, so each read of this property builds a new image
        /// from the package's icon data.
        /// </summary>
        public BitmapImage PackageIcon => (BitmapImage)new BitmapConverter().Convert(Package.PackageIcon, typeof(BitmapImage), null, null);

        public bool IsChecked
        {
            get => _isChecked;
            set
            {
                // The callback runs only when SetProperty reports a change, and a null callback is
                // skipped.
                if (SetProperty(ref _isChecked, value))
                {
                    _refreshButton?.Invoke();
                }
            }
        }
    }
}
