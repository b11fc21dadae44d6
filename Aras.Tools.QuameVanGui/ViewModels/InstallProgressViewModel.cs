/*
 * Runs the install on a task as soon as the page is built and reports the outcome through
 * StatusMessage and InstallIsFinished. GetInputParameters turns the wizard's shared UiInputData
 * into InputParameters, and GetSelectedLanguages into language packs; both are read once, when the
 * install starts. The window's closing handler uses InstallIsFinished and the shared cancellation
 * source, which is the only link from the UI to the running install. On failure the page may hand
 * over to the restore page through the navigation callback.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Aras.Tools.TallaRia;
using Aras.Tools.TallaRia.Implementations;
using Aras.Tools.TallaRia.Interfaces;
using Aras.Tools.TallaRia.Models;
using Aras.Tools.QuameVanGui.Extensions;
using Aras.Tools.QuameVanGui.Models;
using Aras.Tools.QuameVanGui.Resources;
using CoreResources = Aras.Tools.TallaRia.Resources.CommonResources;

namespace Aras.Tools.QuameVanGui.ViewModels
{
    /// <summary>
    /// Wizard page "ProgressPage": installs the package with the input gathered by the wizard, as
    /// the console's INSTALL does, and offers a restore when the install fails.
    /// </summary>
    public class InstallProgressViewModel : ViewModelBase
    {
        #region Fields

        private readonly QuameVanInstall _packageManager = new QuameVanInstall(Logger.Log);
        private readonly Action<string> _navigationAction;
        private readonly UiInputData _uiInputData;
        private readonly CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();
        private string _statusMessage;
        private string _logsButtonMessage;
        private bool _logsAreVisible;
        private bool _installIsFinished;

        #endregion

        #region ctor

        public InstallProgressViewModel(Action<string> navigationAction, UiInputData uiInputData)
            : base(CommonResources.NameProject)
        {
            _navigationAction = navigationAction;
            _uiInputData = uiInputData;
            _statusMessage = CommonResources.InstallationIsInProgress;
            _logsButtonMessage = CommonResources.LabelShowLogFile;
            // Clears the logger's notification appender before the new install begins.
            Logger.NotificationAppend.CleanNotification();

            // Started from the constructor and not awaited. Install catches its own exceptions,
            // and its state reaches the view only through property changes.
            Task.Factory.StartNew(Install);
        }

        #endregion

        #region Commands

        public RelayCommand NextStepCommand => new RelayCommand(() => _navigationAction(ViewType.PackageList));

        public RelayCommand ExitCommand => new RelayCommand(OnRequestClose);

        public RelayCommand ShowLog => new RelayCommand(() =>
        {
            LogsAreVisible = !LogsAreVisible;
            LogsButtonMessage = LogsAreVisible ? CommonResources.LabelHideLogFile : CommonResources.LabelShowLogFile;
        });

        #endregion

        #region Properties

        public string PackageNameAndVersion => CommonResources.PackageNameAndVersion.GetStringByFormat(_uiInputData.Package.Label, _uiInputData.Package.VersionLabel);

        public string StatusMessage
        {
            get => _statusMessage;
            set => SetProperty(ref _statusMessage, value);
        }

        public string LogsButtonMessage
        {
            get => _logsButtonMessage;
            set => SetProperty(ref _logsButtonMessage, value);
        }

        public bool LogsAreVisible
        {
            get => _logsAreVisible;
            set => SetProperty(ref _logsAreVisible, value);
        }

        public bool InstallIsFinished
        {
            get => _installIsFinished;
            set => SetProperty(ref _installIsFinished, value);
        }

        #endregion

        #region Methods

        /// <summary>
        /// While the install runs the window stays open; the user may ask to cancel it.
        /// </summary>
        public override void OnWindowClosing(object sender, CancelEventArgs e)
        {
            // Once the install has finished, or when there are no event args, closing goes ahead.
            if (InstallIsFinished || e == null)
            {
                return;
            }

            // The window stays open even after a Yes: the cancel only signals the token. The
            // window can close once Install has set InstallIsFinished.
            e.Cancel = true;
            if (MessageBoxWpf.ShowQuestion(CommonResources.QuestionCancelInstallation) == MessageBoxResult.Yes)
            {
                _cancellationTokenSource.Cancel();
            }
        }

        private void Install()
        {
            OperationResult result;
            try
            {
                // Runs synchronously on the task. The token is the one that OnWindowClosing
                // cancels.
                result = _packageManager.PerformAction(GetInputParameters(), GetSelectedLanguages(), _cancellationTokenSource.Token);
            }
            catch (Exception ex)
            {
                Logger.Log.Error(CoreResources.OperationFailed.GetStringByFormat(ActionType.Install), ex);
                // A thrown exception is logged here with its details and then handled like a
                // failed result, without a second error line.
                result = null;
            }

            if (result != null && !result.IsFail)
            {
                StatusMessage = CommonResources.InstallationCompletedSuccessfully;
                Logger.Log.Info(CoreResources.OperationSucceeded.GetStringByFormat(ActionType.Install));
                InstallIsFinished = true;
                return;
            }

            StatusMessage = CommonResources.InstallationFailed;
            if (result != null)
            {
                Logger.Log.Error(result.ErrorMessage);
            }

            // Set before the restore question, so the page no longer holds the window open while
            // the user answers.
            InstallIsFinished = true;
            if (RestorePointWrapper.IsExists() &&
                MessageBoxWpf.ShowQuestion(CommonResources.RestoreSystemOffer) == MessageBoxResult.Yes)
            {
                // Install runs off the UI thread, so the page swap is queued on the dispatcher
                // instead of running on the task.
                Application.Current.Dispatcher.BeginInvoke(new Action(() => _navigationAction(ViewType.Restore)));
            }
        }

        private InputParameters GetInputParameters()
        {
            var package = _uiInputData.Package;
            var inputParameters = new InputParameters
            {
                ActionType = ActionType.Install,
                LogLevel = _uiInputData.LogLevel,
                BackupCodeTree = _uiInputData.CodeTreeBackup,
                BackupDb = _uiInputData.DbBackup,
                PackageRealPath = package.PackageRealPath,
                PackagePath = package.PackagePath
            };
            inputParameters.SystemProperties.PackageName.Value = package.Name;
            inputParameters.SystemProperties.PackageVersion.Value = package.Version;
            inputParameters.SetInstallationModuleIdsSelectedByUser(_uiInputData.Modules.Select(m => m.Id).ToList());

            // The values entered on the properties page are the user's, like the console's
            // Name=Value arguments.
            foreach (var propertyUi in _uiInputData.PropertiesUi ?? new List<PropertyModelUiItem>())
            {
                // Each property is looked up by the name carried by its properties-page item.
                var property = inputParameters.SystemProperties[propertyUi.Name];
                property.Value = propertyUi.Value;
                property.SetByUser = true;
            }

            // Credentials are written only when a database backup was chosen; otherwise these
            // properties keep what earlier steps set.
            if (_uiInputData.DbBackup)
            {
                inputParameters.SystemProperties.DbUserName.Value = _uiInputData.BackupSettings.DbUserName;
                inputParameters.SystemProperties.DbPassword.Value = _uiInputData.BackupSettings.DbPassword;
            }

            IPackageConfigWrapper configWrapper = new PackageConfigWrapper(package.ConfigPath);
            // Applied last, once the user's values and the credentials are in place.
            inputParameters.SystemProperties.UpdateSystemPropertiesStates(configWrapper.PropertyConfigDictionary);
            return inputParameters;
        }

        /// <summary>
        /// Null when the language page was not shown, which keeps every language pack; English,
        /// which is always there, has no pack of its own.
        /// </summary>
        private IList<SelectedLanguagePackage> GetSelectedLanguages()
        {
            // Each module contributes one entry per ticked language that has a pack path. For
            // example, a module with three ticked languages, one of them without a path, adds two
            // entries.
            return _uiInputData.SelectedLanguagesUiModels?
                .SelectMany(m => m.LanguageImports
                    .Where(l => l.IsChecked && !string.IsNullOrEmpty(l.Path))
                    .Select(l => new SelectedLanguagePackage(m.ModuleId, l.Path, l.Code)))
                .ToList();
        }

        #endregion
    }
}
