/*
 * View model for the form that collects a server URL, database and credentials before the
 * subscriber packages are listed. Changing the URL starts a background database lookup, and a
 * request counter discards answers from lookups that a newer one has overtaken. The get-packages
 * command is enabled only when all four fields are filled and no fetch is running. The fetch reads
 * three server values in order on a worker thread, stores them in the shared UiInputData, and then
 * calls the callback that shows the package list.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Aras.Tools.QuameVanGui.Interfaces;
using Aras.Tools.QuameVanGui.Models;
using Aras.Tools.QuameVanGui.Resources;
using Aras.Tools.TallaRia.Implementations;
using Aras.Tools.TallaRia.Models;

namespace Aras.Tools.QuameVanGui.ViewModels
{
    public class SubscriberPackagesViewModel : ViewModelBase, IPackagesListViewModel
    {
        private readonly UiInputData _uiInputData;
        private readonly Action _showPackageList;

        private string _serverUrl;
        private string _database;
        private string _userName;
        private string _password;
        private string _filterValue;
        private IEnumerable<string> _databases = Enumerable.Empty<string>();
        /// <summary>
        /// Incremented on each URL change. A lookup applies its result only while its id still
        /// equals this value, so the latest request wins.
        /// </summary>
        private int _databasesRequestId;
        /// <summary>
        /// Set for the whole of a fetch. It blocks re-entry and disables the command.
        /// </summary>
        private bool _isGettingPackages;
        private bool _isLoadingDatabases;

        public SubscriberPackagesViewModel(UiInputData uiInputData, Action showPackageList)
            : base(CommonResources.NameProject)
        {
            _uiInputData = uiInputData;
            _showPackageList = showPackageList;
            GetPackagesCommand = new RelayCommand(OnGetPackages, CanGetPackages);
        }

        public string ServerUrl
        {
            get => _serverUrl;
            set
            {
                // Returning early on an ordinal-equal value keeps a repeated assignment of the
                // same URL from starting another database lookup.
                if (string.Equals(_serverUrl, value, StringComparison.Ordinal))
                    return;

                SetProperty(ref _serverUrl, value);
                GetPackagesCommand.RaiseCanExecuteChanged();
                // Called after the new value is stored, because RefreshDatabases reads _serverUrl.
                RefreshDatabases();
            }
        }

        public string Database
        {
            get => _database;
            set
            {
                SetProperty(ref _database, value);
                GetPackagesCommand.RaiseCanExecuteChanged();
            }
        }

        public IEnumerable<string> Databases
        {
            get => _databases;
            private set => SetProperty(ref _databases, value);
        }

        public bool IsLoadingDatabases
        {
            get => _isLoadingDatabases;
            private set => SetProperty(ref _isLoadingDatabases, value);
        }

        public string UserName
        {
            get => _userName;
            set
            {
                SetProperty(ref _userName, value);
                GetPackagesCommand.RaiseCanExecuteChanged();
            }
        }

        public string Password
        {
            get => _password;
            set
            {
                SetProperty(ref _password, value);
                GetPackagesCommand.RaiseCanExecuteChanged();
            }
        }

        public RelayCommand GetPackagesCommand { get; private set; }

        public string FilterValue
        {
            get => _filterValue;
            set => SetProperty(ref _filterValue, value);
        }

        public RelayCommand SearchCommand { get; set; }

        private void RefreshDatabases()
        {
            // Example: two URL edits in a row give ids 1 and 2. If lookup 1 finishes last, its
            // list is dropped because 1 no longer equals 2.
            var requestId = ++_databasesRequestId;
            // The task is not awaited, and lookup errors are caught inside LoadDatabasesAsync.
            _ = LoadDatabasesAsync(_serverUrl, requestId);
        }

        private async Task LoadDatabasesAsync(string url, int requestId)
        {
            IsLoadingDatabases = true;

            try
            {
                // A blank URL clears the list without a server call and leaves Database unchanged.
                if (string.IsNullOrWhiteSpace(url))
                {
                    Databases = Enumerable.Empty<string>();
                    return;
                }

                IEnumerable<string> values;
                try
                {
                    // The lookup runs on a worker thread, and the await resumes on the captured
                    // context, so the property setters below run there.
                    values = await Task.Run(() =>
                    {
                        var loader = new InnovatorWrapper(url);
                        return loader.GetDatabases();
                    });
                }
                catch
                {
                    // Any failure becomes an empty list, so an unreachable URL just shows no
                    // databases.
                    values = Enumerable.Empty<string>();
                }

                if (requestId == _databasesRequestId)
                {
                    var databasesList = values.ToList();
                    Databases = databasesList;
                    // Selects the first database, or null when the list is empty. Going through
                    // the property setter also re-evaluates the command.
                    Database = databasesList.FirstOrDefault();
                }
            }
            finally
            {
                // Only the newest request clears the busy flag, so an older lookup that finishes
                // early does not hide the indicator while a newer one is still running.
                if (requestId == _databasesRequestId)
                    IsLoadingDatabases = false;
            }
        }

        private bool CanGetPackages()
        {
            return !_isGettingPackages &&
                !string.IsNullOrWhiteSpace(_serverUrl) &&
                !string.IsNullOrWhiteSpace(_database) &&
                !string.IsNullOrWhiteSpace(_userName) &&
                !string.IsNullOrWhiteSpace(_password);
        }

        private void OnGetPackages()
        {
            // A second guard besides CanGetPackages, for an execute call that arrives while a
            // fetch is still in flight.
            if (_isGettingPackages)
                return;

            _isGettingPackages = true;
            GetPackagesCommand.RaiseCanExecuteChanged();

            // Field values are passed as arguments, so edits made during the fetch do not change
            // the request.
            _ = GetPackagesAsync(_serverUrl, _database, _userName, _password);
        }

        private async Task GetPackagesAsync(string url, string database, string userName, string password)
        {
            try
            {
                // A result stays null if an earlier call failed and the lambda returned early,
                // which the null checks below cover.
                var frameworkKeyResult = default(OperationResult<string>);
                var versionResult = default(OperationResult<string>);
                var buildNumberResult = default(OperationResult<string>);

                await Task.Run(() =>
                {
                    var loader = new LoadDataFromInnovator(url, database, userName, password);
                    frameworkKeyResult = loader.GetInnovatorFrameworkKey();
                    if (frameworkKeyResult.IsFail)
                        return;

                    versionResult = loader.GetInnovatorFullVersion();
                    if (versionResult.IsFail)
                        return;

                    buildNumberResult = loader.GetInnovatorBuildNumber();
                });

                // The checks run in call order, so only the first failure is logged, and the user
                // sees the same generic message in every case.
                if (frameworkKeyResult == null || frameworkKeyResult.IsFail)
                {
                    Logger.Log.Error("Failed to get subscriber packages due to problems with getting framework key: " +
                        (frameworkKeyResult != null ? frameworkKeyResult.ErrorMessage : string.Empty));
                    MessageBoxWpf.ShowError(CommonResources.FailedToGetPackagesGeneric);
                    return;
                }
                if (versionResult == null || versionResult.IsFail)
                {
                    Logger.Log.Error("Failed to get subscriber packages due to problems with getting version: " +
                        (versionResult != null ? versionResult.ErrorMessage : string.Empty));
                    MessageBoxWpf.ShowError(CommonResources.FailedToGetPackagesGeneric);
                    return;
                }
                if (buildNumberResult == null || buildNumberResult.IsFail)
                {
                    Logger.Log.Error("Failed to get subscriber packages due to problems with getting the build number: " +
                        (buildNumberResult != null ? buildNumberResult.ErrorMessage : string.Empty));
                    MessageBoxWpf.ShowError(CommonResources.FailedToGetPackagesGeneric);
                    return;
                }

                if (_uiInputData != null)
                {
                    _uiInputData.SubscriberFrameworkKey = frameworkKeyResult.Result;
                    _uiInputData.SubscriberInnovatorVersion = versionResult.Result;
                    _uiInputData.SubscriberInnovatorBuildNumber = buildNumberResult.Result;
                    // The language comes from the current UI culture's two-letter ISO code, e.g.
                    // "en".
                    _uiInputData.SubscriberLanguage = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
                }

                // Reached only when all three values were read.
                _showPackageList?.Invoke();
            }
            catch (Exception ex)
            {
                // Also catches exceptions thrown inside the worker lambda, which the await
                // rethrows here.
                MessageBoxWpf.ShowError(CommonResources.FailedToGetPackagesGeneric);
                Logger.Log.Error("Failed to get subscriber packages", ex);
            }
            finally
            {
                // Runs on every path, including the early returns, so the command is enabled again
                // after any outcome.
                _isGettingPackages = false;
                GetPackagesCommand.RaiseCanExecuteChanged();
            }
        }
    }
}
