/*
 * Acts as the navigation hub. Every screen gets Navigate as its callback and the same UiInputData,
 * so all wizard pages share one set of answers. Navigate builds the screen for a key, and
 * CurrentViewModel swaps it in, moving the close-request subscription and disposing the old
 * screen. The package list shown depends on SelectedTab, which SelectTabCommand changes. A close
 * request from the current screen is passed on as this model's own.
 */
using System;
using Aras.Tools.TallaRia.Models;
using Aras.Tools.QuameVanGui.Interfaces;
using Aras.Tools.QuameVanGui.Models;
using Aras.Tools.QuameVanGui.Resources;

namespace Aras.Tools.QuameVanGui.ViewModels
{
    /// <summary>
    /// The main window's model: owns the wizard's input data, builds the screen for each
    /// navigation key and shows the package list tabs.
    /// </summary>
    public class MainViewModel : ViewModelBase
    {
        #region Init

        /// <summary>
        /// Created once and never replaced, so answers persist across every page and tab switch.
        /// </summary>
        private readonly UiInputData _uiInputData = new UiInputData();
        private ViewModelBase _currentViewModel;

        public MainViewModel() : base(CommonResources.NameProject)
        {
            SelectTabCommand = new RelayCommand<string>(SelectTab);
        }

        #endregion

        #region Properties

        public ViewModelBase CurrentViewModel
        {
            get => _currentViewModel;
            private set
            {
                // The old screen is detached before disposal, so a later close request from it is
                // no longer forwarded.
                if (_currentViewModel != null)
                {
                    _currentViewModel.RequestClose -= OnCurrentRequestClose;
                    (_currentViewModel as IDisposable)?.Dispose();
                }

                _currentViewModel = value;
                // The value must not be null; every caller passes a newly built screen.
                _currentViewModel.RequestClose += OnCurrentRequestClose;
                OnPropertyChanged(nameof(CurrentViewModel));
                // These three are derived from the current screen or the shared tab, so they are
                // raised again on every swap.
                OnPropertyChanged(nameof(PackagesList));
                OnPropertyChanged(nameof(IsPackageList));
                OnPropertyChanged(nameof(SelectedTab));
            }
        }

        /// <summary>
        /// The current screen when it is a package list; the search box binds to it.
        /// </summary>
        public IPackagesListViewModel PackagesList => CurrentViewModel as IPackagesListViewModel;

        public bool IsPackageList => PackagesList != null;

        public PackageGroupType SelectedTab => _uiInputData.SelectedTab;

        /// <summary>
        /// Takes the tab name: Local, Online or Subscriber.
        /// </summary>
        public RelayCommand<string> SelectTabCommand { get; }

        #endregion

        #region Methods

        public void Navigate(string viewType)
        {
            ViewModelBase next;
            try
            {
                // Each visit builds a fresh screen. For example, going back to the backup page
                // creates a new BackupViewModel that reads the same UiInputData.
                switch (viewType)
                {
                    case ViewType.PackageList:
                        next = CreatePackageList();
                        break;
                    case ViewType.PackagePartSelection:
                        next = new ModuleSelectionViewModel(Navigate, _uiInputData);
                        break;
                    case ViewType.Backup:
                        next = new BackupViewModel(Navigate, _uiInputData);
                        break;
                    case ViewType.RequiredProperties:
                        next = new RequiredPropertiesViewModel(Navigate, _uiInputData);
                        break;
                    case ViewType.LanguageSelection:
                        next = new LanguageSelectionViewModel(Navigate, _uiInputData);
                        break;
                    case ViewType.ProgressPage:
                        next = new InstallProgressViewModel(Navigate, _uiInputData);
                        break;
                    case ViewType.DownloadProgress:
                        next = new DownloadProgressViewModel(Navigate, _uiInputData);
                        break;
                    case ViewType.SubscriberDownloadProgress:
                        next = new SubscriberDownloadProgressViewModel(Navigate, _uiInputData);
                        break;
                    case ViewType.Restore:
                        next = new RestoreViewModel(Navigate);
                        break;
                    default:
                        // An unknown key is logged, and the current screen stays.
                        Logger.Log.Error("Unknown view: " + viewType);
                        return;
                }
            }
            catch (Exception ex)
            {
                // The screen that failed to open is not shown; the current one stays.
                Logger.Log.Error("Failed to open view " + viewType, ex);
                MessageBoxWpf.ShowError(ex.Message);
                return;
            }

            // The swap is outside the try, so only failures while building a screen are reported
            // as a failed open.
            CurrentViewModel = next;
        }

        private ViewModelBase CreatePackageList()
        {
            switch (_uiInputData.SelectedTab)
            {
                case PackageGroupType.Online:
                    var onlinePackagesViewModel = new OnlinePackagesViewModel(Navigate, _uiInputData);
                    // The list is returned at once and loads in the background; InitializeAsync
                    // handles its own load errors.
                    _ = onlinePackagesViewModel.InitializeAsync();
                    return onlinePackagesViewModel;
                case PackageGroupType.Subscriber:
                    // This screen does not navigate by key. It gets a callback that replaces it
                    // with the subscriber package list.
                    return new SubscriberPackagesViewModel(_uiInputData, ShowSubscriberPackageList);
                default:
                    // Local, and any other tab value, falls back to the local list.
                    return new LocalPackagesViewModel(Navigate, _uiInputData);
            }
        }

        private void ShowSubscriberPackageList()
        {
            var subscriberPackageListViewModel = new SubscriberPackageListViewModel(Navigate, _uiInputData);
            CurrentViewModel = subscriberPackageListViewModel;
            // The list becomes current before its loading starts, and the loading task is not
            // awaited.
            _ = subscriberPackageListViewModel.InitializeAsync();
        }

        private void SelectTab(string tabName)
        {
            // Enum.TryParse is case-sensitive here and also accepts numeric strings, and a null or
            // unknown name changes nothing. A valid name rebuilds the list even when that tab is
            // already shown.
            if (Enum.TryParse(tabName, out PackageGroupType tab))
            {
                _uiInputData.SelectedTab = tab;
                Navigate(ViewType.PackageList);
            }
        }

        private void OnCurrentRequestClose(object sender, EventArgs e)
        {
            OnRequestClose();
        }

        #endregion
    }
}
