using System;
using System.Collections.Generic;
using System.Linq;
using Aras.Tools.QuameVanGui.Interfaces;
using Aras.Tools.QuameVanGui.Models;
using Aras.Tools.QuameVanGui.Resources;

namespace Aras.Tools.QuameVanGui.ViewModels
{
    /// <summary>
    /// A package list screen: the groups of packages found by the filter, of which one is current.
    /// </summary>
    public abstract class BasePackagesViewModel<T> : ViewModelBase, IPackagesListViewModel
        where T : BaseGroupPackagesViewModel<T>
    {
        #region Init

        private IList<T> _groupPackageItems = new List<T>();
        private string _filterValue;

        protected BasePackagesViewModel(Action<string> navigationAction, UiInputData uiInputData)
            : base(CommonResources.NameProject)
        {
            NavigationAction = navigationAction;
            UiInputData = uiInputData;
            SearchCommand = new RelayCommand(RefreshGroupPackageItems);
        }

        #endregion

        #region Properties

        protected Action<string> NavigationAction { get; }

        protected UiInputData UiInputData { get; }

        public IList<T> GroupPackageItems
        {
            get => _groupPackageItems;
            private set => SetProperty(ref _groupPackageItems, value);
        }

        public string FilterValue
        {
            get => _filterValue;
            set => SetProperty(ref _filterValue, value);
        }

        public RelayCommand SearchCommand { get; }

        #endregion

        #region Methods

        protected abstract IList<T> LoadingInitialData(string filterText);

        protected void CreateGroupPackageItems(IList<T> groupPackageItems)
        {
            GroupPackageItems = groupPackageItems;
        }

        /// <summary>
        /// Loads the groups again with the current filter.
        /// </summary>
        protected void RefreshGroupPackageItems()
        {
            LoadingInitialData(FilterValue);
        }

        /// <summary>
        /// A group that becomes current unselects the others; null (a group unselected) changes
        /// nothing.
        /// </summary>
        protected void SetCurrentGroupPackages(T groupPackages)
        {
            if (groupPackages == null)
            {
                return;
            }

            foreach (var other in GroupPackageItems.Where(g => g != groupPackages && g.IsSelected).ToList())
            {
                other.IsSelected = false;
            }
        }

        #endregion
    }
}
