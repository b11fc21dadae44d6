/*
 * Runs a package download on a background task as soon as the view model is built, and exposes its
 * progress, outcome and log-panel state to a WPF view through bindable properties and relay
 * commands. The constructor subscribes to a static stage-changed event and starts Download.
 * Download copies package identifiers from the UI input into a request, runs the download action
 * with a cancellation token, and routes the result to OnSuccess or OnFail. Closing asks the user;
 * if the download is unfinished it cancels the token under a lock, waits for the task, then sends
 * a cancel action using the same request. Dispose unsubscribes from the static event and releases
 * the token source.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Aras.Tools.TallaRia;
using Aras.Tools.TallaRia.Implementations;
using Aras.Tools.TallaRia.Interfaces;
using Aras.Tools.TallaRia.Helpers;
using Aras.Tools.TallaRia.Models;
using Aras.Tools.QuameVanGui.Extensions;
using Aras.Tools.QuameVanGui.Models;
using Aras.Tools.QuameVanGui.Resources;
using ResourcesCore = Aras.Tools.TallaRia.Resources.CommonResources;

namespace Aras.Tools.QuameVanGui.ViewModels
{
    public class SubscriberDownloadProgressViewModel : ViewModelBase, IDisposable
    {
        /// <summary>
        /// Request object shared by the download and the later cancel action; TryGetSavedValues
        /// fills it, and each action sets ActionType before the call.
        /// </summary>
        private readonly InputParameters _inputPropertyPackage = new InputParameters();
        private readonly QuameVanInstall _packageManager = new QuameVanInstall(Logger.Log);
        private readonly ILocalPackagesStorage _localPackagesStorage;
        private readonly Action<string> _navigationAction;
        private readonly UiInputData _uiInputData;
        private string _logsButtonMessage;
        private string _statusMessage;
        private string _phaseMessage;
        private bool _logsAreVisible;
        private bool _downloadIsFinished;
        private bool _canInstallPackage;

        /// <summary>
        /// Download, OnRequestClose and Dispose all touch this under _cancellationLock; once
        /// Dispose sets it to null, cancelling is skipped and Download falls back to
        /// CancellationToken.None.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();
        private readonly object _cancellationLock = new object();
        /// <summary>
        /// Set on the UI thread before cancelling and read on the download thread, so a stopped
        /// download can be reported as a user cancel rather than as a failure.
        /// </summary>
        private volatile bool _cancelRequested;
        /// <summary>
        /// Kept so OnRequestClose can wait for the download to stop before it issues the cancel
        /// action.
        /// </summary>
        private readonly Task _downloadTask;

        public SubscriberDownloadProgressViewModel(Action<string> navigationAction, UiInputData uiInputData)
            : base(CommonResources.TitleForDownloadWindow.GetStringByFormat(CommonResources.NameProject))
        {
            _localPackagesStorage = new LocalPackagesStorage(Logger.Log);

            _navigationAction = navigationAction;
            _uiInputData = uiInputData;
            Logger.NotificationAppend.CleanNotification();
            _statusMessage = CommonResources.DownloadingIsInProgress;
            _phaseMessage = CommonResources.PreparingPackage;
            _logsButtonMessage = CommonResources.LabelShowLogFile;
            // Static event subscription; Dispose must remove it, or the static event keeps this
            // instance alive and keeps calling it.
            SubscriberDownloadProgressReporter.StageChanged += OnDownloadStageChanged;

            // Download runs on a thread-pool thread, so its property setters raise change
            // notifications off the UI thread.
            _downloadTask = Task.Factory.StartNew(() =>
            {
                Download();
            });
        }

        /// <summary>
        /// Each access builds a new command; OnRequestClose also executes it directly to leave this
        /// view.
        /// </summary>
        public RelayCommand NextStepCommand => new RelayCommand(() =>
        {
            _navigationAction.Invoke(ViewType.PackageList);
        });

        public RelayCommand InstallCommand => new RelayCommand(() =>
        {
            _navigationAction.Invoke(ViewType.PackagePartSelection);
        });

        public RelayCommand ExitCommand => new RelayCommand(() =>
        {
            base.OnRequestClose();
        });

        /// <summary>
        /// Returns a command that flips the log panel: hide and show the 'show' label when visible,
        /// otherwise the reverse. LogsAreVisible raises a change for ShowLog, so after each click
        /// the view re-reads this property and binds the opposite command.
        /// </summary>
        public RelayCommand ShowLog
        {
            get
            {
                if (LogsAreVisible == true)
                {
                    return new RelayCommand(() =>
                    {
                        LogsAreVisible = false;
                        LogsButtonMessage = CommonResources.LabelShowLogFile;
                    });
                }

                return new RelayCommand(() =>
                {
                    LogsAreVisible = true;
                    LogsButtonMessage = CommonResources.LabelHideLogFile;
                });
            }
        }
        public bool LogsAreVisible
        {
            get
            {
                return _logsAreVisible;
            }
            set
            {
                SetProperty(ref _logsAreVisible, value);
                OnPropertyChanged(nameof(ShowLog));
            }
        }

        public bool DownloadIsFinished
        {
            get
            {
                return _downloadIsFinished;
            }
            set
            {
                SetProperty(ref _downloadIsFinished, value);
                // Also notifies StatusMessage so its binding is refreshed whenever the finished
                // flag changes.
                OnPropertyChanged(nameof(StatusMessage));
            }
        }

        public bool CanInstallPackage
        {
            get
            {
                return _canInstallPackage;
            }
            set
            {
                SetProperty(ref _canInstallPackage, value);
                OnPropertyChanged(nameof(CanInstallPackage));
            }
        }

        public string StatusMessage
        {
            get
            {
                return _statusMessage;
            }
            set
            {
                SetProperty(ref _statusMessage, value);
            }
        }

        public string PhaseMessage
        {
            get
            {
                return _phaseMessage;
            }
            set
            {
                SetProperty(ref _phaseMessage, value);
            }
        }

        public string LogsButtonMessage
        {
            get
            {
                return _logsButtonMessage;
            }
            set
            {
                SetProperty(ref _logsButtonMessage, value);
            }
        }

        public string PackageNameAndVersion
        {
            get
            {
                return CommonResources.PackageNameAndVersion.GetStringByFormat(_uiInputData.Package.Label, _uiInputData.Package.VersionLabel);
            }
        }

        public string DownloadLocation
        {
            get
            {
                // With package name "Pkg" and version "1.0", this gives the full path of the
                // workspace folder combined with Pkg\1.0.
                var resultPath = Path.GetFullPath(Path.Combine(QuameVanWorkspace.QuameVanFolder, _uiInputData.Package.Name, _uiInputData.Package.Version));
                return CommonResources.LabelDownloadLocation.GetStringByFormat(resultPath);
            }
        }

        /// <summary>
        /// On any answer but Yes nothing happens; on Yes after the download has finished, only the
        /// navigation runs.
        /// </summary>
        protected override void OnRequestClose()
        {
            if (MessageBoxWpf.ShowQuestion(CommonResources.QuestionCancelDownloading) == MessageBoxResult.Yes)
            {
                if (!DownloadIsFinished)
                {
                    try
                    {
                        // Set before Cancel so that Download, on catching the cancellation or
                        // seeing a failed result, reports a user cancel instead of calling OnFail.
                        _cancelRequested = true;
                        Logger.Log.Info(CommonResources.DownloadCancelledByUser);

                        lock (_cancellationLock)
                        {
                            _cancellationTokenSource?.Cancel();
                        }

                        // The cancel action reuses the download's request, so it waits for the
                        // download to stop first.
                        Task.WaitAny(_downloadTask);
                        // Reuses the request already filled by TryGetSavedValues;
                        // CancellationToken.None is passed because the original source has just
                        // been cancelled.
                        _inputPropertyPackage.ActionType = ActionType.CancelDownload;
                        _packageManager.PerformAction(_inputPropertyPackage, CancellationToken.None);
                    }
                    catch (Exception ex)
                    {
                        // A failure of the cancel steps is only logged; navigation to the package
                        // list still happens.
                        Logger.Log.Error(ResourcesCore.OperationFailed.GetStringByFormat(ActionType.CancelDownload), ex);
                    }
                }

                NextStepCommand.Execute(null);
            }
        }

        public override void OnWindowClosing(object sender, CancelEventArgs e)
        {
            // The window is kept open in every case; on Yes, OnRequestClose navigates to the
            // package list instead.
            OnRequestClose();
            if (e != null)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Fills the request, runs the download with the current token, and sets the status and
        /// install flag by outcome; the finally block marks it finished on every path.
        /// </summary>
        private void Download()
        {
            TryGetSavedValues();
            DownloadIsFinished = false;

            CancellationToken token;
            lock (_cancellationLock)
            {
                // If Dispose already ran, the source is null and the download runs with
                // CancellationToken.None, which cannot be cancelled.
                token = _cancellationTokenSource?.Token ?? CancellationToken.None;
            }

            try
            {
                _inputPropertyPackage.ActionType = ActionType.SubscriberDownload;
                _inputPropertyPackage.LogLevel = LogLevel.ConsoleDetail;

                var operationResult = _packageManager.PerformAction(_inputPropertyPackage, token);

                // A failed result after a user cancel is reported as a cancel; otherwise the
                // result's error message is shown, or a generic failure naming the action type
                // when that message is empty.
                if (operationResult.IsFail)
                {
                    if (_cancelRequested)
                    {
                        Logger.Log.Info(CommonResources.DownloadCancelledByUser);
                        StatusMessage = CommonResources.DownloadCancelledByUser;
                        CanInstallPackage = false;
                    }
                    else
                    {
                        var errorMessage = !string.IsNullOrEmpty(operationResult.ErrorMessage)
                            ? operationResult.ErrorMessage
                            : ResourcesCore.OperationFailed.GetStringByFormat(_inputPropertyPackage.ActionType);
                        OnFail(errorMessage);
                    }
                    return;
                }

                // Warnings are only written to the console; the result is still handled as a
                // success.
                if (operationResult.Status == StatusResult.Warning)
                {
                    foreach (var warning in operationResult.WarningMessages)
                    {
                        System.Console.WriteLine(warning);
                    }
                }
                OnSuccess();

                // CanInstallPackage is false when OnSuccess could not find the package locally, so
                // the success log is written only after that lookup succeeds.
                if (CanInstallPackage)
                    Logger.Log.Info(ResourcesCore.OperationSucceeded.GetStringByFormat(_inputPropertyPackage.ActionType));
            }
            catch (ThreadAbortException)
            {
                // Cancellation can surface as a thread abort or as OperationCanceledException;
                // both branches check _cancelRequested the same way.
                if (_cancelRequested)
                {
                    Logger.Log.Info(CommonResources.DownloadCancelledByUser);
                    StatusMessage = CommonResources.DownloadCancelledByUser;
                    CanInstallPackage = false;
                }
                else
                {
                    OnFail(ResourcesCore.OperationFailed.GetStringByFormat(_inputPropertyPackage.ActionType));
                }
            }
            catch (OperationCanceledException)
            {
                if (_cancelRequested)
                {
                    Logger.Log.Info(CommonResources.DownloadCancelledByUser);
                    StatusMessage = CommonResources.DownloadCancelledByUser;
                    CanInstallPackage = false;
                }
                else
                {
                    OnFail(ResourcesCore.OperationFailed.GetStringByFormat(_inputPropertyPackage.ActionType));
                }
            }
            catch (Exception ex)
            {
                // Other exceptions are reported, then rethrown; this faults _downloadTask, and
                // Task.WaitAny in OnRequestClose returns for a faulted task without throwing.
                OnFail(ex.Message);
                throw;
            }
            finally
            {
                // Runs on every path, so OnDownloadStageChanged stops updating the phase and a
                // later close skips the cancel steps.
                DownloadIsFinished = true;
            }
        }

        private void OnFail(string error)
        {
            CanInstallPackage = false;
            StatusMessage = CommonResources.DownloadingIsFailed;
            Logger.Log.Error(error);
            // OnFail runs on the download thread, so the message box is posted to the UI
            // dispatcher; BeginInvoke does not block the download thread.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                MessageBoxWpf.ShowError(error);
            }));
        }

        private void OnSuccess()
        {
            var packageName = _uiInputData.Package.Name;
            var packageVersion = _uiInputData.Package.Version;

            // Replaces the selected package with the locally stored record so later views use it;
            // null means the download did not yield the selected name and version.
            _uiInputData.Package = _localPackagesStorage.GetPackage(packageName, packageVersion);
            if (_uiInputData.Package == null)
            {
                OnFail(CommonResources.ErrorDownloadPackageIsNotSelectedPackage.GetStringByFormat(packageName, packageVersion));
                return;
            }

            CanInstallPackage = true;
            StatusMessage = CommonResources.DownloadingIsCompleted;
        }

        private void TryGetSavedValues()
        {
            // Called at the start of Download, so the cancel action sent later carries the same
            // key, id, name and version.
            _inputPropertyPackage.SubscriberFrameworkKey = _uiInputData.SubscriberFrameworkKey;
            _inputPropertyPackage.SubscriberPackageId = _uiInputData.Package.PackageId;
            _inputPropertyPackage.SystemProperties.PackageName.Value = _uiInputData.Package.Name;
            _inputPropertyPackage.SystemProperties.PackageVersion.Value = _uiInputData.Package.Version;
        }

        private void OnDownloadStageChanged(object sender, SubscriberDownloadStageEventArgs e)
        {
            // Ignores null arguments and stages reported after the download finished, so a late
            // event cannot overwrite the phase text.
            if (e == null || DownloadIsFinished)
            {
                return;
            }

            // Downloading shows the downloading text; any other stage shows the preparing text.
            PhaseMessage = e.Stage == SubscriberDownloadStage.Downloading
                ? CommonResources.DownloadingPackage
                : CommonResources.PreparingPackage;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the disposing path does work; the source is disposed and nulled under the lock, so
        /// Download and OnRequestClose skip it through their null checks.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                SubscriberDownloadProgressReporter.StageChanged -= OnDownloadStageChanged;
                lock (_cancellationLock)
                {
                    _cancellationTokenSource?.Dispose();
                    _cancellationTokenSource = null;
                }
            }
        }
    }
}
