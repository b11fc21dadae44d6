/*
 * Lists locally stored packages in groups and lets the user add a package by reference, either by
 * picking a folder or by dropping one on the view. The constructor creates the
 * LocalPackagesStorage that every group it builds shares. Initialize then loads the groups, shows
 * a modal window when the storage reports broken packages, and finally reselects the package
 * already held in UiInputData. Each group view model gets SetCurrentGroupPackages and
 * RefreshGroupPackageItems as callbacks, so it can report its selection and trigger a reload.
 * After a reference is added, the list is reloaded and the new package is selected by name,
 * version and reference flag.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using Aras.Tools.TallaRia;
using Aras.Tools.TallaRia.Implementations;
using Aras.Tools.TallaRia.Interfaces;
using Aras.Tools.TallaRia.Models;
using Aras.Tools.QuameVanGui.Extensions;
using Aras.Tools.QuameVanGui.Implementations;
using Aras.Tools.QuameVanGui.Models;
using Aras.Tools.QuameVanGui.Resources;
using Aras.Tools.QuameVanGui.Views;
using Linq = System.Linq;

namespace Aras.Tools.QuameVanGui.ViewModels
{
    public class LocalPackagesViewModel : BasePackagesViewModel<LocalGroupPackagesViewModel>
    {
        #region Init

        private readonly ILocalPackagesStorage _localPackagesStorage;

        public LocalPackagesViewModel(Action<string> navigationAction, UiInputData uiInputData)
            : base(navigationAction, uiInputData)
        {
            // This single storage instance is shared with every LocalGroupPackagesViewModel and
            // with the broken packages window.
            _localPackagesStorage = new LocalPackagesStorage(Logger.Log);

            AddReferenceCommand = new RelayCommand(AddReferenceMethod);
            AddReferenceDropAndDropCommand = new RelayCommand<object>(AddReferenceDropAndDrop);
            Initialize();
        }
        #endregion

        #region Properties

        public RelayCommand AddReferenceCommand { get; private set; }
        public RelayCommand<object> AddReferenceDropAndDropCommand { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// Order matters here. Groups must be loaded before TryGetSavedValues, which searches
        /// GroupPackageItems, and the broken packages dialog blocks until it is closed.
        /// </summary>
        public void Initialize()
        {
            RefreshGroupPackageItems();
            if (_localPackagesStorage.HasBrokenPackages)
            {
                ShowBrokenPackagesWindow();
            }
            TryGetSavedValues();
        }

        private void AddReferenceMethod()
        {
            // Nothing is added when the dialog returns null.
            string path = Dialogs.ShowDirectoryDialog(CommonResources.SelectFolderWithPackage);

            if (path is not null)
            {
                AddReferencePackage(path);
            }
        }

        private void AddReferencePackage(string path)
        {
            try
            {
                var operationResult = _localPackagesStorage.CreatePackageReference(path);
                // A failed result is only shown; only thrown exceptions are also logged.
                if (operationResult.IsFail)
                {
                    MessageBoxWpf.ShowError(operationResult.ErrorMessage);
                }
                else
                {
                    // The list is reloaded first so the new package exists in GroupPackageItems
                    // before it is selected.
                    RefreshGroupPackageItems();
                    SetCurrentPackageIsChecked(operationResult.Result.Name,
                        operationResult.Result.Version,
                        operationResult.Result.IsPackageReference);

                }
            }
            catch (Exception ex)
            {
                MessageBoxWpf.ShowError(ex.Message);
                Logger.Log.Error("Failed to add reference package", ex);
            }
        }
        private void AddReferenceDropAndDrop(object inObject)
        {
            // Only file drops are handled; other data, or a parameter that is not an IDataObject,
            // is ignored.
            if (!(inObject is IDataObject dataObject) || !dataObject.GetDataPresent(DataFormats.FileDrop))
            {
                return;
            }

            var data = dataObject.GetData(DataFormats.FileDrop, true) as string[];
            if (data is not null && Linq::Enumerable.Any(data))
            {
                // Only the first dropped item is used, and only when it is a directory; dropped
                // files are ignored.
                var attr = File.GetAttributes(data[0]);
                if (attr.HasFlag(FileAttributes.Directory))
                {
                    AddReferencePackage(data[0]);
                }
            }
        }

        private void ShowBrokenPackagesWindow()
        {
            var brokenPackageWindow = new BrokenPackagesWindow(_localPackagesStorage);
            brokenPackageWindow.ShowDialog();
        }

        protected override IList<LocalGroupPackagesViewModel> LoadingInitialData(string filterText)
        {
            try
            {
                // Each group gets this view model's SetCurrentGroupPackages and
                // RefreshGroupPackageItems as callbacks, plus the shared storage.
                var groupPackages = Linq::Enumerable.ToList(Linq::Enumerable.Select(_localPackagesStorage.GetLocalAvailableGroupPackagesByFilter(filterText),
        (GroupPackages gr) => new LocalGroupPackagesViewModel(NavigationAction, UiInputData,
            SetCurrentGroupPackages, RefreshGroupPackageItems, gr, _localPackagesStorage)));

                CreateGroupPackageItems(groupPackages);
            }
            catch (Exception ex)
            {
                MessageBoxWpf.ShowError(CommonResources.FailedTogetPackages.GetStringByFormat(ex.Message));
                Logger.Log.Error("Failed to get local packages", ex);
            }

            // GroupPackageItems is returned even when loading failed, after the error has been
            // shown and logged.
            return GroupPackageItems;
        }

        private void TryGetSavedValues()
        {
            // A saved package is reselected only when it has both a name and a version, since the
            // matching below compares both.
            if (UiInputData != null && UiInputData.Package is not null &&
                !string.IsNullOrEmpty(UiInputData.Package.Name) &&
                !string.IsNullOrEmpty(UiInputData.Package.Version))
            {
                SetCurrentPackageIsChecked(UiInputData.Package.Name, UiInputData.Package.Version,
                    UiInputData.Package.IsPackageReference);
            }
        }

        private void SetCurrentPackageIsChecked(string name, string version, bool isPackageReference)
        {
            // Groups are matched on PackageGroupId equal to the package name, and only the first
            // matching group is searched.
            foreach (var packageGroup in Linq::Enumerable.Take(Linq::Enumerable.Where(GroupPackageItems, x => x.PackageGroupId == name), 1))
            {
                // The match is exact on name, version and reference flag, so a reference and a
                // stored copy of the same version are told apart.
                var package = Linq::Enumerable.FirstOrDefault(packageGroup.PackageItems, x =>
                    x.Package.Name == name &&
                    x.Package.Version == version &&
                    x.Package.IsPackageReference == isPackageReference);
                if (package is not null)
                {
                    // If the saved version is incompatible but the group has compatible ones, the
                    // last compatible item is chosen instead. For items 1.0 (compatible), 2.0
                    // (compatible) and 3.0 (saved, incompatible), 2.0 becomes current.
                    if (!package.Package.IsCompatible && Linq::Enumerable.Any(
                        packageGroup.PackageItems, p => p.Package.IsCompatible))
                    {
                        package = Linq::Enumerable.LastOrDefault(
                            packageGroup.PackageItems,
                            p => p.Package.IsCompatible);
                    }

                    packageGroup.SetCurrentPackage(package);
                }

            }
        }

        #endregion
    }
}
