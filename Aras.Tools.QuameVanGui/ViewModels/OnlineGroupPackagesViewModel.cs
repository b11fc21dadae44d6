/*
 * Adds the download and install commands to a package group and reports its selection to the
 * owning list. Both commands act on CurrentPackage. Each writes the chosen package into the shared
 * UiInputData before navigating, clearing that data first when it held a different package.
 */
using System;
using System.Windows;
using Aras.Tools.TallaRia.Implementations;
using Aras.Tools.TallaRia.Interfaces;
using Aras.Tools.TallaRia.Models;
using Aras.Tools.QuameVanGui.Extensions;
using Aras.Tools.QuameVanGui.Models;
using Aras.Tools.QuameVanGui.Resources;

namespace Aras.Tools.QuameVanGui.ViewModels
{
    /// <summary>
    /// One group of public packages; downloads the chosen version, or installs the local copy
    /// when there is one.
    /// </summary>
    public class OnlineGroupPackagesViewModel : BaseGroupPackagesViewModel<OnlineGroupPackagesViewModel>
    {
        private readonly ILocalPackagesStorage _localPackagesStorage;

        public OnlineGroupPackagesViewModel(Action<string> navigationAction, UiInputData uiInputData,
            Action<OnlineGroupPackagesViewModel> setCurrentGroupPackagesAction, GroupPackages groupPackages)
            : base(navigationAction, uiInputData, setCurrentGroupPackagesAction, groupPackages)
        {
            // Each group creates its own local storage, used to look for an already downloaded
            // copy.
            _localPackagesStorage = new LocalPackagesStorage(Logger.Log);
            DownloadCommand = new RelayCommand(DownloadPackage, CanActionButton);
            InstallCommand = new RelayCommand(InstallPackage, CanActionButton);
        }

        public RelayCommand DownloadCommand { get; set; }

        protected override void SetCurrentGroupPackages()
        {
            // A deselected group reports null instead of itself.
            SetCurrentGroupPackagesAction(IsSelected ? this : null);
        }

        protected override void RefreshButton()
        {
            // The null checks cover calls made while the base constructor runs, before this
            // constructor has created the commands.
            DownloadCommand?.RaiseCanExecuteChanged();
            InstallCommand?.RaiseCanExecuteChanged();
        }

        private void DownloadPackage()
        {
            // An existing copy is overwritten only after a Yes; any other answer stops here.
            if (_localPackagesStorage.PackageExists(CurrentPackage.Package.Name, CurrentPackage.Package.Version) &&
                MessageBoxWpf.ShowQuestion(CommonResources.QuestionForOverwriteExistsPackage.GetStringByFormat(CurrentPackage.Package.FullName)) != MessageBoxResult.Yes)
            {
                return;
            }

            // Packages are compared by full name: the same package keeps the earlier wizard
            // answers, while a different one clears them.
            if (UiInputData.Package != null && UiInputData.Package.FullName != CurrentPackage.Package.FullName)
            {
                UiInputData.Clean();
            }

            UiInputData.Package = CurrentPackage.Package;
            NavigationAction(ViewType.DownloadProgress);
        }

        /// <summary>
        /// A local copy is installed at once; otherwise the package is downloaded first and the
        /// download screen offers the install.
        /// </summary>
        private void InstallPackage()
        {
            // The local copy replaces the online entry, so later pages work with the local package
            // object.
            var package = _localPackagesStorage.GetPackage(CurrentPackage.Package.Name, CurrentPackage.Package.Version);
            if (package == null)
            {
                DownloadPackage();
                return;
            }

            if (UiInputData.Package != null && UiInputData.Package.FullName != package.FullName)
            {
                UiInputData.Clean();
            }

            UiInputData.Package = package;
            NavigationAction(ViewType.PackagePartSelection);
        }

        private bool CanActionButton()
        {
            // Enabled only for the checked, compatible version of a selected group.
            return CurrentPackage != null && CurrentPackage.IsChecked && CurrentPackage.Package.IsCompatible;
        }
    }
}
