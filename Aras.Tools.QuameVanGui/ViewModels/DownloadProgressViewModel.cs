/*
 * Runs a package download screen. The constructor starts a background task that copies the
 * selected package into shared input parameters and runs a download through the package manager
 * with a cancellation token. The task reports the outcome through bindable status properties.
 * Closing the window or running the exit command asks the user to confirm. On yes, an unfinished
 * download is cancelled and waited for, a cleanup run reuses the same input parameters, and the
 * view then navigates to the package list. A lock guards the token source, which download, cancel
 * and dispose all touch, and a volatile flag tells a user cancel apart from a real failure.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Aras.Tools.TallaRia;
using Aras.Tools.TallaRia.Implementations;
using Aras.Tools.TallaRia.Helpers;
using Aras.Tools.TallaRia.Interfaces;
using Aras.Tools.TallaRia.Models;
using Aras.Tools.QuameVanGui.Extensions;
using Aras.Tools.QuameVanGui.Models;
using Aras.Tools.QuameVanGui.Resources;
using CoreResources = Aras.Tools.TallaRia.Resources.CommonResources;


namespace Aras.Tools.QuameVanGui.ViewModels {
  public class DownloadProgressViewModel : ViewModelBase, IDisposable {
    /// <summary>
    /// Shared by Download and the cleanup in OnRequestClose; the cleanup depends on the URL, name
    /// and version that TryGetSavedValues writes here.
    /// </summary>
    private readonly InputParameters _inputPropertyPackage = new InputParameters();
    private readonly ILocalPackagesStorage _localPackagesStorage;
    private readonly QuameVanInstall _packageManager = new QuameVanInstall(Logger.Log);
    private readonly Action<string> _navigationAction;
    private readonly UiInputData _uiInputData;
    private string _logsButtonMessage;
    private string _statusMessage;
    private bool _logsAreVisible;
    private bool _downloadIsFinished;
    private bool _canInstallPackage;
    /// <summary>
    /// Dispose sets this to null, so every read goes through _cancellationLock and the
    /// null-conditional operator.
    /// </summary>
    private CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();
    private readonly object _cancellationLock = new object();
    /// <summary>
    /// Written on the UI thread and read on the download thread, hence volatile.
    /// </summary>
    private volatile bool _cancelRequested;
    private readonly Task _downloadTask;

    public DownloadProgressViewModel(Action<string> navigationAction, UiInputData uiInputData)
      : base(CommonResources.TitleForDownloadWindow.GetStringByFormat(CommonResources.NameProject)) {
      _localPackagesStorage = new LocalPackagesStorage(Logger.Log);
      _navigationAction = navigationAction;
      _uiInputData = uiInputData;
      Logger.NotificationAppend.CleanNotification();

      _statusMessage = CommonResources.DownloadingIsInProgress;
      _logsButtonMessage = CommonResources.LabelShowLogFile;

      // The task is kept so OnRequestClose can wait for Download to stop before starting cleanup.
      _downloadTask = Task.Factory.StartNew(() => {
        Download();
      });
    }

    public RelayCommand NextStepCommand {
      get {
        return new RelayCommand(() => {
          _navigationAction("PackageList");
        });
      }
    }

    public RelayCommand InstallCommand {
      get {
        return new RelayCommand(() => {
          _navigationAction("PackagePartSelection");
        });
      }
    }

    public RelayCommand ExitCommand {
      get {
        return new RelayCommand(() => {
          base.OnRequestClose();
        });
      }
    }

    /// <summary>
    /// A new command is built on each read, and LogsAreVisible raises a change for ShowLog. The
    /// bound button therefore gets the opposite action after each toggle: while logs are hidden it
    /// shows them and relabels the button to hide.
    /// </summary>
    public RelayCommand ShowLog {
      get {
        RelayCommand command;
        if (LogsAreVisible) {
          command = new RelayCommand(() => {
            LogsAreVisible = false;
            LogsButtonMessage = CommonResources.LabelShowLogFile;
          });
        }
        else {
          command = new RelayCommand(() => {
            LogsAreVisible = true;
            LogsButtonMessage = CommonResources.LabelHideLogFile;
          });
        }
        return command;
      }
    }

    public bool LogsAreVisible {
      get { return _logsAreVisible; }
      set {
        SetProperty(ref _logsAreVisible, value);
        OnPropertyChanged(nameof(ShowLog));
      }
    }

    public bool DownloadIsFinished {
      get { return _downloadIsFinished; }
      set {
        SetProperty(ref _downloadIsFinished, value);
        // Also notifies StatusMessage so views re-read it once the download ends.
        OnPropertyChanged(nameof(StatusMessage));
      }
    }

    public bool CanInstallPackage {
      get { return _canInstallPackage; }
      set {
        SetProperty(ref _canInstallPackage, value);
        OnPropertyChanged(nameof(CanInstallPackage));
      }
    }

    public string StatusMessage {
      get { return _statusMessage; }
      set { SetProperty(ref _statusMessage, value); }
    }

    public string LogsButtonMessage {
      get { return _logsButtonMessage; }
      set { SetProperty(ref _logsButtonMessage, value); }
    }

    public string PackageNameAndVersion {
      get { return CommonResources.PackageNameAndVersion.GetStringByFormat(_uiInputData.Package.Label, _uiInputData.Package.VersionLabel); }
    }

    public string PhaseMessage {
      get { return CommonResources.Downloading; }
    }

    public string DownloadLocation {
      get {
        // Resolves to an absolute path of the form workspace folder, then package name, then
        // version.
        string downloadLocation = Path.GetFullPath(Path.Combine(QuameVanWorkspace.QuameVanFolder, _uiInputData.Package.Name, _uiInputData.Package.Version));
        return CommonResources.LabelDownloadLocation.GetStringByFormat(downloadLocation);
      }
    }

    protected override void OnRequestClose() {
      // Answering no leaves the download running and the window open.
      if (MessageBoxWpf.ShowQuestion(CommonResources.QuestionCancelDownloading) == MessageBoxResult.Yes) {
        if (!DownloadIsFinished) {
          try {
            _cancelRequested = true;
            Logger.Log.Info(CommonResources.DownloadCancelledByUser);
            lock (_cancellationLock) {
              _cancellationTokenSource?.Cancel();
            }
            // Cleanup reuses the download's input parameters, so it waits for the download to stop.
            Task.WaitAny(_downloadTask);
            this._inputPropertyPackage.ActionType = ActionType.Cleanup;
            // Cleanup gets CancellationToken.None because the shared token has just been
            // cancelled. Only ActionType changes from the download run.
            this._packageManager.PerformAction(this._inputPropertyPackage, CancellationToken.None);
          }
          catch (Exception ex) {
            Logger.Log.Error(CoreResources.OperationFailed.GetStringByFormat(ActionType.Cleanup), ex);
          }
        }
        // Runs after any confirmed close, whether or not the download had finished.
        NextStepCommand.Execute(null);
      }
    }

    public override void OnWindowClosing(object sender, CancelEventArgs e) {
      OnRequestClose();
      if (e != null) {
        // The close is always cancelled, so this event never closes the window itself; a confirmed
        // request navigates away instead.
        e.Cancel = true;
      }
    }

    private void Download() {
      TryGetSavedValues();
      DownloadIsFinished = false;
      CancellationToken cancellationToken;

      // Taken under the lock so the token is not read while Dispose is disposing its source; a
      // disposed source yields CancellationToken.None.
      lock (_cancellationLock) {
        cancellationToken = _cancellationTokenSource?.Token ?? CancellationToken.None;
      }

      try {
        this._inputPropertyPackage.ActionType = ActionType.Download;
        this._inputPropertyPackage.LogLevel = LogLevel.Info;

        var operationResult = this._packageManager.PerformAction(this._inputPropertyPackage, cancellationToken);
        // After a user cancel, a failed result shows the cancel message instead of the failure
        // status.
        if (operationResult.IsFail) {
          if (this._cancelRequested) {
            Logger.Log.Info(CommonResources.DownloadCancelledByUser);
            StatusMessage = CommonResources.DownloadCancelledByUser;
            CanInstallPackage = false;
          }
          else {
            OnFail(CoreResources.OperationFailed.GetStringByFormat(this._inputPropertyPackage.ActionType));
          }
        }
        else {
          // Warnings only go to the console; the run is still handled as a success.
          if (operationResult.Status == StatusResult.Warning)
            foreach (var msg in operationResult.WarningMessages) {
              Console.WriteLine(msg);
            }

          this.OnSuccess();
          // OnSuccess clears CanInstallPackage when the downloaded package is not found locally,
          // so success is logged only when it is found.
          if (CanInstallPackage)
            Logger.Log.Info(CoreResources.OperationSucceeded.GetStringByFormat(this._inputPropertyPackage.ActionType));
        }
      }
      catch (OperationCanceledException) {
        if (this._cancelRequested) {
          Logger.Log.Info(CommonResources.DownloadCancelledByUser);
          StatusMessage = CommonResources.DownloadCancelledByUser;
          CanInstallPackage = false;
        }
        else {
          OnFail(CoreResources.OperationFailed.GetStringByFormat(this._inputPropertyPackage.ActionType));
        }
      }
      catch (Exception ex) {
        OnFail(ex.Message);
        // The rethrow leaves the exception on _downloadTask, while the finally block still marks
        // the download finished.
        throw;
      }
      finally {
        // Runs on every path, so a later close skips cancel and cleanup once the download is done.
        DownloadIsFinished = true;
      }
    }

    private void OnFail(string error) {
      CanInstallPackage = false;
      StatusMessage = CommonResources.DownloadingIsFailed;
      Logger.Log.Error(error);
    }

    private void OnSuccess() {
      string name = _uiInputData.Package.Name;
      string version = _uiInputData.Package.Version;
      // Replaces the selected package with the locally stored copy; null means no package with
      // that name and version is stored.
      _uiInputData.Package = _localPackagesStorage.GetPackage(name, version);

      if (_uiInputData.Package == null) {
        OnFail(CommonResources.ErrorDownloadPackageIsNotSelectedPackage.GetStringByFormat(name, version));
        return;
      }
      CanInstallPackage = true;

      StatusMessage = CommonResources.DownloadingIsCompleted;
    }

    /// <summary>
    /// Must run before PerformAction, since both the download and the later cleanup read these
    /// values.
    /// </summary>
    private void TryGetSavedValues() {
      _inputPropertyPackage.PackageDownloadUniformResourceLocator = _uiInputData.Package.DownloadUniformResourceLocator;
      _inputPropertyPackage.SystemProperties.PackageName.Value = _uiInputData.Package.Name;
      _inputPropertyPackage.SystemProperties.PackageVersion.Value = _uiInputData.Package.Version;
    }

    public void Dispose() {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Only managed state is released. The source is nulled under the lock so a later close or
    /// download sees null and skips it.
    /// </summary>
    protected virtual void Dispose(bool disposing) {
      if (disposing) {
        lock (_cancellationLock) {
          _cancellationTokenSource?.Dispose();
          _cancellationTokenSource = null;
        }
      }
    }
  }
}
