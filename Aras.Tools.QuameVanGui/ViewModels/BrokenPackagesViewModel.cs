/*
 * Shows the packages that the local package storage reports as broken and lets the user either
 * delete the checked ones or skip them, closing the window in both cases. The UI item list is
 * built lazily from the storage on first read. Each item is given the delete command's
 * RaiseCanExecuteChanged as its RefreshCanDeleteCommand. The delete command is enabled only while
 * at least one item is checked.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Aras.Tools.TallaRia.Interfaces;
using Aras.Tools.TallaRia.Models;
using Aras.Tools.QuameVanGui.Converters;
using Aras.Tools.QuameVanGui.Models;
using Aras.Tools.QuameVanGui.Resources;

namespace Aras.Tools.QuameVanGui.ViewModels
{
    public class BrokenPackagesViewModel : ViewModelBase
    {
        private readonly ILocalPackagesStorage _localPackagesStorage;
        private readonly Window _window;

        /// <summary>
        /// Filled once on first read and then reused, so later changes to the storage's broken list
        /// are not reflected here.
        /// </summary>
        private IList<BrokenPackageUiItem> _brokenPackageUiItems;
        private RelayCommand _deleteBrokenPackagesCommand;
        private RelayCommand _skipBrokenPackagesCommand;

        public BrokenPackagesViewModel(Window window, ILocalPackagesStorage localPackagesStorage) : base(CommonResources.NameProject)
        {
            _window = window;
            _localPackagesStorage = localPackagesStorage;
        }

        public IList<BrokenPackageUiItem> BrokenPackageUiItems
        {
            get
            {
                if (_brokenPackageUiItems == null)
                {
                    _brokenPackageUiItems = new List<BrokenPackageUiItem>();
                    // Reading DeleteBrokenPackagesCommand here creates that command if it does not
                    // exist yet. Every item starts with the default package icon.
                    BrokenPackages.ToList().ForEach(p => _brokenPackageUiItems.Add(
                                                        new BrokenPackageUiItem
                                                        {
                                                            PackagePath = p.PackagePath,
                                                            ErrorMessage = p.ErrorMessage,
                                                            PackageIcon = BitmapConverter.DefaultPackageIcon,
                                                            RefreshCanDeleteCommand = DeleteBrokenPackagesCommand.RaiseCanExecuteChanged
                                                        }));
                }
                return _brokenPackageUiItems;
            }
        }

        public RelayCommand DeleteBrokenPackagesCommand
        {
            get
            {
                if (_deleteBrokenPackagesCommand == null)
                    _deleteBrokenPackagesCommand = new RelayCommand(() => DeleteBrokenPackages(), CanDeleteBrokenPackage);
                return _deleteBrokenPackagesCommand;
            }
        }

        public RelayCommand SkipBrokenPackagesCommand
        {
            get
            {
                if (_skipBrokenPackagesCommand == null)
                    _skipBrokenPackagesCommand = new RelayCommand(SkipBrokenPackages);
                return _skipBrokenPackagesCommand;
            }
        }

        /// <summary>
        /// Reads through to the storage on every access rather than caching.
        /// </summary>
        private IList<Package> BrokenPackages => _localPackagesStorage.BrokenPackages;

        private void DeleteBrokenPackages()
        {
            // Removal is by path only. If a removal throws, the exception propagates and the
            // window stays open.
            foreach (var i in SelectedBrokenPackages)
            {
                _localPackagesStorage.RemovePackage(i.PackagePath);
            }
            CloseWindow(_window);
        }

        private IList<Package> SelectedBrokenPackages
        {
            get
            {
                // Builds a new list on every call, and each Package carries only PackagePath, so
                // its other fields are left at their defaults.
                return BrokenPackageUiItems.Where(p => p.IsChecked).
                                            Select(p => new Package { PackagePath = p.PackagePath }).
                                            ToList();

            }
        }

        private bool CanDeleteBrokenPackage()
        {
            return SelectedBrokenPackages.Any();
        }

        private void SkipBrokenPackages()
        {
            CloseWindow(_window);
        }

        private static void CloseWindow(Window window)
        {
            // A null window is tolerated. Deletion still happens, but nothing is closed.
            window?.Close();
        }
    }
}
