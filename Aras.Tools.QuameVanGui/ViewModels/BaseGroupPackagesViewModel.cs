/*
 * Base for one package group in a list. It wraps each version in a PackageItemViewModel, tracks
 * which version is current and whether the group is selected, and keeps the current item's check
 * mark equal to the group's selection. Derived classes report selection to the owning list through
 * SetCurrentGroupPackages and refresh their command states in RefreshButton. T is the derived type
 * itself, so the callback receives it without a cast.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Aras.Tools.TallaRia.Models;
using Aras.Tools.QuameVanGui.Models;
using Aras.Tools.QuameVanGui.Resources;

namespace Aras.Tools.QuameVanGui.ViewModels
{
    /// <summary>
    /// One group of packages (the versions of one package name) in a package list; the chosen
    /// version is CurrentPackage, and it is checked while the group is selected.
    /// </summary>
    public abstract class BaseGroupPackagesViewModel<T> : ViewModelBase
        where T : BaseGroupPackagesViewModel<T>
    {
        #region Init

        private PackageItemViewModel _currentPackage;
        private bool _isSelected;

        protected BaseGroupPackagesViewModel(Action<string> navigationAction, UiInputData uiInputData,
            Action<T> setCurrentGroupPackagesAction, GroupPackages groupPackages)
            : base(CommonResources.NameProject)
        {
            NavigationAction = navigationAction;
            UiInputData = uiInputData;
            SetCurrentGroupPackagesAction = setCurrentGroupPackagesAction;
            PackageGroupId = groupPackages.Name;
            LabelName = groupPackages.LabelName;
            PackageItems = new ObservableCollection<PackageItemViewModel>(
                groupPackages.Packages.Select(p => new PackageItemViewModel(p, RefreshButton)));
            // The last version starts as current. This bypasses the setter, so it is not checked
            // and no button refresh runs. An empty group starts with no current package.
            _currentPackage = PackageItems.LastOrDefault();
        }

        #endregion

        #region Properties

        protected Action<string> NavigationAction { get; }

        protected UiInputData UiInputData { get; }

        protected Action<T> SetCurrentGroupPackagesAction { get; }

        public string PackageGroupId { get; }

        public string LabelName { get; }

        public ObservableCollection<PackageItemViewModel> PackageItems { get; }

        public PackageItemViewModel CurrentPackage
        {
            get => _currentPackage;
            set
            {
                // The old item is unchecked and the new one takes the group's selection state. For
                // a selected group, switching from one version to another moves the check mark to
                // the new version.
                var previous = _currentPackage;
                if (SetProperty(ref _currentPackage, value))
                {
                    if (previous != null)
                    {
                        previous.IsChecked = false;
                    }

                    if (value != null)
                    {
                        value.IsChecked = IsSelected;
                    }

                    RefreshButton();
                }
            }
        }

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                // Only a real change propagates. The check mark is set first, then the list is
                // told, then the commands are re-queried.
                if (SetProperty(ref _isSelected, value))
                {
                    if (CurrentPackage != null)
                    {
                        CurrentPackage.IsChecked = value;
                    }

                    SetCurrentGroupPackages();
                    RefreshButton();
                }
            }
        }

        public RelayCommand InstallCommand { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Makes the package the chosen, checked one and selects this group.
        /// </summary>
        public void SetCurrentPackage(PackageItemViewModel packageItemViewModel)
        {
            CurrentPackage = packageItemViewModel;
            IsSelected = true;
            if (packageItemViewModel != null)
            {
                // Covers the case where neither setter changed anything, such as the same package
                // passed again after its check mark was cleared.
                packageItemViewModel.IsChecked = true;
            }
        }

        protected abstract void SetCurrentGroupPackages();

        protected abstract void RefreshButton();

        #endregion
    }
}
