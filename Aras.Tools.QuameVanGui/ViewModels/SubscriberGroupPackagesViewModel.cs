/*
 * Holds one group of subscriber packages and adds Download and Install commands, which are enabled
 * only when the current package is checked and compatible. Download asks before overwriting a
 * local copy with the same name and version, stores the package in the shared UiInputData and
 * navigates to "SubscriberDownloadProgress". Install uses the local copy from LocalPackagesStorage
 * if there is one; otherwise it runs the download path and reads storage again. The package it
 * finds is saved into UiInputData, which is cleared first when it held a different package, and
 * then the view moves to "PackagePartSelection".
 */
using System.Windows;
using Aras.Tools.TallaRia;
using Aras.Tools.TallaRia.Implementations;
using Aras.Tools.TallaRia.Interfaces;
using Aras.Tools.TallaRia.Models;
using Aras.Tools.QuameVanGui.Extensions;
using Aras.Tools.QuameVanGui.Models;
using Aras.Tools.QuameVanGui.Resources;
using Aras.Tools.QuameVanGui;

namespace Aras.Tools.QuameVanGui.ViewModels
{
    public class SubscriberGroupPackagesViewModel: BaseGroupPackagesViewModel<SubscriberGroupPackagesViewModel>
    {
        private readonly ILocalPackagesStorage _localPackagesStorage;

        public SubscriberGroupPackagesViewModel(System.Action<string> navigationAction, UiInputData uiInputData, System.Action<SubscriberGroupPackagesViewModel> setCurrentGroupPackagesAction, GroupPackages groupPackages)
            : base(navigationAction, uiInputData, setCurrentGroupPackagesAction, groupPackages)
        {
            _localPackagesStorage = new LocalPackagesStorage(Logger.Log);
            // Both commands use CanActionButton as their can-execute check, and RefreshButton
            // re-queries it.
            DownloadCommand = new RelayCommand(DownloadPackage, CanActionButton);
            InstallCommand = new RelayCommand(InstallPackage, CanActionButton);
        }

        #region Commands

        public RelayCommand DownloadCommand { get; set; }
        #endregion

        #region Overrides

        protected override void SetCurrentGroupPackages()
        {
            // Passes this group to the owner when it is selected and null when it is not, so
            // deselecting clears the owner's current group.
            SetCurrentGroupPackagesAction(IsSelected ? this : null);
        }

        protected override void RefreshButton()
        {
            DownloadCommand.RaiseCanExecuteChanged();
            InstallCommand.RaiseCanExecuteChanged();
        }
        #endregion

        #region Private methods

        private void DownloadPackage()
        {
            // The null check runs before AskToRewritePackage, which reads CurrentPackage.Package.
            // If the user declines to overwrite, UiInputData is left unchanged and nothing
            // navigates.
            if (CurrentPackage != null && AskToRewritePackage)
            {
                UiInputData.Package = CurrentPackage.Package;
                NavigationAction("SubscriberDownloadProgress");
            }
        }

        private bool AskToRewritePackage
        {
            get
            {
                // Returns false only when a local copy exists and the answer is anything other
                // than Yes; with no local copy no question is asked.
                if (_localPackagesStorage.PackageExists(CurrentPackage.Package.Name, CurrentPackage.Package.Version) &&
                    MessageBoxWpf.ShowQuestion(CommonResources.QuestionForOverwriteExistsPackage.GetStringByFormat(CurrentPackage.Package.FullName)) != MessageBoxResult.Yes)
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Example: if a local copy exists it goes straight to NextStep. Otherwise DownloadPackage
        /// runs and storage is read again; if that read still returns null, SaveData returns false
        /// and nothing navigates.
        /// </summary>
        private void InstallPackage()
        {
            var package = _localPackagesStorage.GetPackage(CurrentPackage.Package.Name, CurrentPackage.Package.Version);
            if (package != null)
            {
                NextStep(package);
                return;
            }

            DownloadPackage();
            var packageWithCredentials = _localPackagesStorage.GetPackage(CurrentPackage.Package.Name, CurrentPackage.Package.Version);
            NextStep(packageWithCredentials);
        }

        private void NextStep(Package package)
        {
            if (CurrentPackage != null && SaveData(package))
            {
                NavigationAction("PackagePartSelection");
            }
        }

        private bool SaveData(Package package)
        {
            if (package != null)
            {
                // Earlier data is cleaned only when a different package, compared by FullName, was
                // stored; choosing the same package again keeps it.
                if (UiInputData.Package != null && UiInputData.Package.FullName != package.FullName)
                {
                    UiInputData.Clean();
                }
                UiInputData.Package = package;
                UiInputData.SelectedTab = PackageGroupType.Installed;

                return true;
            }

            return false;
        }

        private bool CanActionButton()
        {
            // All three conditions must hold: a current package exists, it is checked, and it is
            // compatible.
            return CurrentPackage != null && CurrentPackage.IsChecked && CurrentPackage.Package.IsCompatible;
        }

        #endregion
    }
}
