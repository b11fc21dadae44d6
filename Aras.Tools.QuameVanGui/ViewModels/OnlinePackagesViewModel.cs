/*
 * Fills the public package list. InitializeAsync loads from the package service and then rebuilds
 * the groups. LoadingInitialData turns the loaded, filtered groups into view models wired to
 * SetCurrentGroupPackages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Aras.Tools.TallaRia;
using Aras.Tools.TallaRia.Interfaces;
using Aras.Tools.QuameVanGui.Models;
using Aras.Tools.QuameVanGui.Resources;

namespace Aras.Tools.QuameVanGui.ViewModels
{
    /// <summary>
    /// Lists the public packages of the package service.
    /// </summary>
    public sealed class OnlinePackagesViewModel : BasePackagesViewModel<OnlineGroupPackagesViewModel>
    {
        private readonly IOnlinePackagesStorage _onlinePackagesStorage = new OnlinePackagesStorage();
        /// <summary>
        /// Starts true, so the list counts as loaded until InitializeAsync runs.
        /// </summary>
        private bool _isPackageListLoaded = true;

        public OnlinePackagesViewModel(Action<string> navigationAction, UiInputData uiInputData)
            : base(navigationAction, uiInputData)
        {
        }

        public bool IsPackageListLoaded
        {
            get => _isPackageListLoaded;
            private set => SetProperty(ref _isPackageListLoaded, value);
        }

        public async Task InitializeAsync()
        {
            IsPackageListLoaded = false;
            try
            {
                await _onlinePackagesStorage.LoadPublicPackagesAsync();
            }
            catch (Exception ex)
            {
                // A failed load shows a generic error and is logged, and the flag still returns to
                // true.
                MessageBoxWpf.ShowError(CommonResources.FailedToGetPackagesGeneric);
                Logger.Log.Error("Failed to get online packages", ex);
            }
            finally
            {
                IsPackageListLoaded = true;
            }

            // Runs after success and failure alike, so the list is rebuilt from whatever the
            // storage holds.
            RefreshGroupPackageItems();
        }

        protected override IList<OnlineGroupPackagesViewModel> LoadingInitialData(string filterText)
        {
            // Each call creates new group view models for the given filter text.
            CreateGroupPackageItems(_onlinePackagesStorage.GetOnlineAvailablePackagesByFilter(filterText)
                .Select(gr => new OnlineGroupPackagesViewModel(NavigationAction, UiInputData, SetCurrentGroupPackages, gr))
                .ToList());

            return GroupPackageItems;
        }
    }
}
