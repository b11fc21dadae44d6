/*
 * Lists subscriber package groups. InitializeAsync loads packages asynchronously from the
 * subscriber framework key, version, build number and language held in UiInputData, then rebuilds
 * the groups and selects the package stored earlier. LoadingInitialData filters the loaded
 * packages and wraps each group in a SubscriberGroupPackagesViewModel wired to
 * SetCurrentGroupPackages. IsPackageListLoaded is false while a load runs, which both guards
 * against a second load and keeps HasNoPackages false until loading ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Aras.Tools.TallaRia;
using Aras.Tools.TallaRia.Interfaces;
using Aras.Tools.TallaRia.Models;
using Aras.Tools.QuameVanGui.Models;
using Aras.Tools.QuameVanGui.Resources;
using Aras.Tools.QuameVanGui;

namespace Aras.Tools.QuameVanGui.ViewModels
{
    public sealed class SubscriberPackageListViewModel : BasePackagesViewModel<SubscriberGroupPackagesViewModel>
    {
        private readonly ISubscriberPackagesStorage _subscriberPackagesStorage;
        /// <summary>
        /// Starts as true so the first InitializeAsync call passes its guard.
        /// </summary>
        private bool isPackageListLoaded = true;

        public SubscriberPackageListViewModel(Action<string> navigationAction, UiInputData uiInputData) : base(navigationAction, uiInputData)
        {
            _subscriberPackagesStorage = new SubscriberPackagesStorage();
        }

        public bool IsPackageListLoaded
        {
            get
            {
                return isPackageListLoaded;
            }

            set
            {
                isPackageListLoaded = value;
                OnPropertyChanged(nameof(IsPackageListLoaded));
                // HasNoPackages is derived from this flag, so both changes are raised together.
                OnPropertyChanged(nameof(HasNoPackages));
            }
        }

        public bool HasNoPackages
        {
            get
            {
                // Stays false while a load is running, so the empty-list state is not shown during
                // loading.
                return IsPackageListLoaded && (GroupPackageItems == null || GroupPackageItems.Count == 0);
            }
        }

        /// <summary>
        /// Returns true at once if a load is already running, without starting a second one; it
        /// returns false only when the load throws.
        /// </summary>
        public async Task<bool> InitializeAsync()
        {
            if (!IsPackageListLoaded)
            {
                return true;
            }

            IsPackageListLoaded = false;
            bool succeeded = true;
            try
            {
                await _subscriberPackagesStorage.LoadSubscriberPackagesAsync(
                    UiInputData.SubscriberFrameworkKey,
                    UiInputData.SubscriberInnovatorVersion,
                    UiInputData.SubscriberInnovatorBuildNumber,
                    UiInputData.SubscriberLanguage);
            }
            catch(Exception ex)
            {
                succeeded = false;
                MessageBoxWpf.ShowError(CommonResources.FailedToGetPackagesGeneric);
                Logger.Log.Error("Failed to get subscriber packages", ex);
            }
            finally
            {
                // Resets the flag even after a failure, so a later call can try the load again.
                IsPackageListLoaded = true;
            }

            if (!succeeded)
            {
                return false;
            }

            // Runs only after a successful load; the stored selection is restored last because it
            // searches the rebuilt GroupPackageItems.
            RefreshGroupPackageItems();
            OnPropertyChanged(nameof(HasNoPackages));
            TryGetSavedValues();
            return true;
        }

        protected override IList<SubscriberGroupPackagesViewModel> LoadingInitialData(string filterText)
        {
            try
            {
                // Each filtered group from storage is wrapped in its own group view model that
                // reports selection through SetCurrentGroupPackages.
                var result =
               _subscriberPackagesStorage.GetSubscriberAvailablePackagesByFilter(filterText)
                  .ToList()
                  .Select(gr =>
                      new SubscriberGroupPackagesViewModel(NavigationAction, UiInputData, SetCurrentGroupPackages, gr))
                  .ToList();

                CreateGroupPackageItems(result);

                OnPropertyChanged(nameof(HasNoPackages));
            }
            catch (System.Exception ex)
            {
                MessageBoxWpf.ShowError(CommonResources.FailedToGetPackagesGeneric);
                Logger.Log.Error("Failed to get subscriber packages", ex);
                // On failure an empty new list is returned instead of GroupPackageItems, after the
                // error has been shown and logged.
                return new List<SubscriberGroupPackagesViewModel>();
            }

            return GroupPackageItems;
        }

        private void TryGetSavedValues()
        {
            // Runs only when the stored package has a non-empty name and version.
            if (UiInputData != null && UiInputData.Package != null && !String.IsNullOrEmpty(UiInputData.Package.Name) && !String.IsNullOrEmpty(UiInputData.Package.Version))
            {
                // Take(1) limits the search to the first group whose PackageGroupId equals the
                // stored package name. Within that group the version must match as well, and if no
                // package matches, nothing is selected.
                foreach (var gr in GroupPackageItems.Where(x => x.PackageGroupId == UiInputData.Package.Name).Take(1))
                {
                    var p = gr.PackageItems.FirstOrDefault(x => x.Package.Name == UiInputData.Package.Name && x.Package.Version == UiInputData.Package.Version);

                    if (p != null)
                    {
                        gr.SetCurrentPackage(p);
                    }
                }
            }
        }
    }
}
