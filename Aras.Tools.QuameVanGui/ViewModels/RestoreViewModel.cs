/*
 * Runs a restore through a QuameVanInstall package manager on a background task started from the
 * constructor, and reports the outcome through bound properties. Restore clears RestoreIsFinished,
 * takes the shared restore-point input parameters, marks them as a restore and calls
 * PerformAction; a failed result or any exception sets StatusMessage to the failure text, and
 * anything else sets the success text. RestoreIsFinished is set true again at the end of every
 * path. The commands navigate to "PackageList", request the window to close, or toggle log
 * visibility together with the log button label.
 */
using System;
using System.Windows;
using Aras.Tools.TallaRia;
using Aras.Tools.TallaRia.Implementations;
using Aras.Tools.QuameVanGui.Extensions;
using Aras.Tools.QuameVanGui.Resources;
using Aras.Tools.QuameVanGui;

namespace Aras.Tools.QuameVanGui.ViewModels
{
    public class RestoreViewModel : ViewModelBase
    {
        #region Fields

        /// <summary>
        /// Built with the shared logger; Restore is the only method here that calls it.
        /// </summary>
        private readonly QuameVanInstall _packageManager = new QuameVanInstall(Logger.Log);
        /// <summary>
        /// Host-supplied callback that takes a view name, for example "PackageList".
        /// </summary>
        private readonly Action<string> _navigationAction;
        private string _statusMessage;
        private bool logsAreVisible;
        private string _logsButtonMessage;
        private bool _restoreIsFinished;

        #endregion

        #region ctor
        /// <summary>
        /// The initial status and log-button label are set before the background task starts, so
        /// bindings show the in-progress text from the start.
        /// </summary>
        public RestoreViewModel(Action<string> navigationAction) : base(CommonResources.NameProject)
        {
            _navigationAction = navigationAction;

            _statusMessage = CommonResources.RestoringIsInProgress;
            _logsButtonMessage = CommonResources.LabelShowLogFile;

            // Resets the logger's notification appender before the background restore starts
            // writing to the log.
            Logger.NotificationAppend.CleanNotification();

            // Runs the restore off the UI thread so the window stays responsive; a failure is
            // logged and shown as the restore status.
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                Restore();
            });
        }
        #endregion
        #region Commands
        #region NextStepCommandExec
        /// <summary>
        /// Each read of the property builds a new command that navigates to the package list.
        /// </summary>
        public RelayCommand NextStepCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    _navigationAction("PackageList");
                });
            }
        }
        #endregion
        #region ExitCommandExec

        public RelayCommand ExitCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    OnRequestClose();
                });
            }
        }
        #endregion
        #region ShowLogExec
        /// <summary>
        /// Picks the command from the current LogsAreVisible value: when logs are visible it
        /// returns one that hides them and sets the label to "show", otherwise one that shows them
        /// and sets the label to "hide". The LogsAreVisible setter raises a change for ShowLog, so
        /// bindings read this property again after each toggle and get the opposite command.
        /// </summary>
        public RelayCommand ShowLog
        {
            get
            {
                RelayCommand result = null;
                if (LogsAreVisible)
                {
                    result = new RelayCommand(() =>
                    {
                        LogsAreVisible = false;
                        LogsButtonMessage = CommonResources.LabelShowLogFile;
                    });
                }
                else
                {
                    result = new RelayCommand(() =>
                    {
                        LogsAreVisible = true;
                        LogsButtonMessage = CommonResources.LabelHideLogFile;
                    });
                }
                return result;
            }
        }
        #endregion
        #endregion

        #region Properties

        public bool LogsAreVisible
        {
            get { return logsAreVisible; }
            set
            {
                SetProperty(ref logsAreVisible, value);
                // Makes the bound button fetch ShowLog again, so its command matches the new
                // visibility.
                OnPropertyChanged("ShowLog");
            }
        }

        public string StatusMessage
        {
            get { return _statusMessage; }
            set { SetProperty(ref _statusMessage, value); }
        }

        public string LogsButtonMessage
        {
            get { return _logsButtonMessage; }
            set { SetProperty(ref _logsButtonMessage, value); }
        }

        public bool RestoreIsFinished
        {
            get { return _restoreIsFinished; }
            set
            {
                SetProperty(ref _restoreIsFinished, value);
                // Also raises a change for StatusMessage, so the status text is read again when
                // the restore starts and when it ends.
                OnPropertyChanged("StatusMessage");
            }
        }

        #endregion

        #region Private methods

        private void OnFail()
        {
            StatusMessage = CommonResources.RestoreFailed;
        }

        private void OnSuccess()
        {
            StatusMessage = CommonResources.RestoreSucceed;
        }

        /// <summary>
        /// Runs on the background task started by the constructor, so every property it sets raises
        /// its change notification from that thread.
        /// </summary>
        private void Restore()
        {
            RestoreIsFinished = false;
            try
            {
                var restoreInput = RestorePointWrapper.Get().InputParameters;
                // Overwrites ActionType on the shared input object, so PerformAction runs a
                // restore whatever action that object held before.
                restoreInput.ActionType = TallaRia.Models.ActionType.Restore;
                // CancellationToken.None means this restore cannot be cancelled from the view
                // model.
                var result = _packageManager.PerformAction(restoreInput, System.Threading.CancellationToken.None);
                if (result.IsFail)
                {
                    Logger.Log.Error(TallaRia.Resources.CommonResources.OperationFailed.GetStringByFormat(restoreInput.ActionType));
                    OnFail();
                }
                else
                {
                    // SuccessWithwarning still counts as success: its warnings go to the console,
                    // and then the success status is set.
                    if (result.Status == TallaRia.Models.StatusResult.SuccessWithwarning)
                    {
                        foreach (var warning in result.WarningMessages)
                        {
                            Console.WriteLine(warning);
                        }
                    }

                    OnSuccess();
                    Logger.Log.Info(TallaRia.Resources.CommonResources.OperationSucceeded.GetStringByFormat(restoreInput.ActionType));
                }
            }
            catch (Exception ex)
            {
                OnFail();
                // The action type is named directly because restoreInput may not be assigned if
                // the exception came from RestorePointWrapper.Get.
                Logger.Log.Error(TallaRia.Resources.CommonResources.OperationFailed.GetStringByFormat(TallaRia.Models.ActionType.Restore), ex);
            }
            // Every exception is caught above, so this line runs after both success and failure.
            RestoreIsFinished = true;
        }
        #endregion
    }
}
