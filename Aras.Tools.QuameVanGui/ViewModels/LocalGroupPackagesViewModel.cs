/*
 * Represents one group of locally stored package versions in the package list, with Install and
 * Delete buttons that act on the group's current package. Selecting the group reports it to the
 * owner through the supplied action, or reports null when it is deselected. RefreshButton then
 * re-evaluates both buttons. Install stores the package in the shared UiInputData and moves to the
 * part selection page. Delete asks for confirmation, removes the package from the storage that was
 * passed in and then from the list. It asks the owner to rebuild everything when at most one item
 * remains.
 */
using System;
using System.Globalization;
using System.Linq;
using Aras.Tools.TallaRia.Models;
using Aras.Tools.QuameVanGui.Extensions;
using Aras.Tools.QuameVanGui.Models;
using Aras.Tools.QuameVanGui.Resources;
using Aras.Tools.TallaRia.Interfaces;
using System.Windows;

namespace Aras.Tools.QuameVanGui.ViewModels
{
    public class LocalGroupPackagesViewModel : BaseGroupPackagesViewModel<LocalGroupPackagesViewModel>
    {
        #region Init

        /// <summary>
        /// The owner's callback that reloads all groups; it is used after a deletion leaves this
        /// group with one item or none.
        /// </summary>
        private readonly Action _refreshGroupPackageItems;
        private readonly ILocalPackagesStorage _localPackagesStorage;

        public LocalGroupPackagesViewModel(Action<string> navigationAction, UiInputData uiInputData,
            Action<LocalGroupPackagesViewModel> setCurrentGroupPackagesAction, Action refreshGroupPackageItems,
            GroupPackages groupPackages, ILocalPackagesStorage localPackagesStorage)
            : base(navigationAction, uiInputData, setCurrentGroupPackagesAction, groupPackages)
        {
            _refreshGroupPackageItems = refreshGroupPackageItems;
            _localPackagesStorage = localPackagesStorage;

            DeleteCommand = new RelayCommand(DeleteLocalPackage, CanDeleteButton);
            InstallCommand = new RelayCommand(NextStep, CanInstallButton);
        }

        #endregion

        #region Properties

        public RelayCommand DeleteCommand { get; set; }

        #endregion

        #region Methods

        protected override void SetCurrentGroupPackages()
        {
            // Passing null on deselection lets the owner clear its current group instead of
            // keeping a stale one.
            SetCurrentGroupPackagesAction.Invoke(IsSelected ? this : null);
        }

        protected override void RefreshButton()
        {
            DeleteCommand.RaiseCanExecuteChanged();
            InstallCommand.RaiseCanExecuteChanged();
        }

        #region Buttons

        private void NextStep()
        {
            // Navigation happens only after the package has been stored in UiInputData.
            if (!(CurrentPackage?.Package is null) && SaveData(CurrentPackage.Package))
            {
                NavigationAction.Invoke("PackagePartSelection");
            }
        }

        private bool SaveData(Package package)
        {
            if (package is null)
            {
                return false;
            }

            // Clean runs only when a different package, compared by FullName, was stored before;
            // choosing the same package again leaves the rest of UiInputData untouched.
            if (UiInputData.Package != null && UiInputData.Package.FullName != package.FullName)
            {
                UiInputData.Clean();
            }

            UiInputData.Package = package;

            return true;
        }

        private bool CanInstallButton()
        {
            // Install needs a checked package that is neither broken nor incompatible.
            return CurrentPackage != null && CurrentPackage.IsChecked && !(CurrentPackage.Package is null) && !CurrentPackage.Package.IsBroken && CurrentPackage.Package.IsCompatible;
        }

        private bool CanDeleteButton()
        {
            // Delete has no such restriction, so broken or incompatible packages can still be
            // removed.
            return CurrentPackage != null && CurrentPackage.IsChecked;
        }

        private void DeleteLocalPackage()
        {
            var packageItemViewModel = CurrentPackage;
            if (packageItemViewModel != null)
            {
                // Package references get their own confirmation text. The format argument is the
                // label and version joined by a space, for example MyPackage 1.2.
                var removePackageResult = MessageBoxWpf.ShowQuestion(string.Format(CultureInfo.InvariantCulture, packageItemViewModel.Package.IsPackageReference ? CommonResources.DoYouWantDeletePackageReference : CommonResources.DoYouWantDeletePackage,
                    packageItemViewModel.Package.Label + " " + packageItemViewModel.Package.VersionLabel));
                if (removePackageResult == MessageBoxResult.Yes)
                {
                    RemovePackage(packageItemViewModel);
                }
            }
        }

        private void RemovePackage(PackageItemViewModel packageItemViewModel)
        {
            try
            {
                string pathPackageVersion = packageItemViewModel.Package.PackagePath;
                // The package is removed from storage first, so if that fails the list still shows
                // it. The error is reported and logged.
                RemovePackageFromLocalStorage(pathPackageVersion);
                RemovePackageFromPackageList(packageItemViewModel);
            }
            catch (Exception ex)
            {
                MessageBoxWpf.ShowError(CommonResources.FailedTogetPackages.GetStringByFormat(ex.Message));
                Logger.Log.Error("Failed to remove local package", ex);
            }
        }

        private void RemovePackageFromLocalStorage(string pathPackageVersion)
        {
            _localPackagesStorage.RemovePackage(pathPackageVersion);
        }

        private void RemovePackageFromPackageList(PackageItemViewModel packageItemViewModel)
        {
            PackageItems.Remove(packageItemViewModel);
            // When one item or none is left, the whole list is reloaded through the owner's
            // callback; otherwise the last remaining item becomes current.
            if (PackageItems.Count <= 1)
            {
                _refreshGroupPackageItems();
            }
            else
            {
                SetCurrentPackage(PackageItems.Last());
            }
        }

        #endregion
        #endregion
    }
}
