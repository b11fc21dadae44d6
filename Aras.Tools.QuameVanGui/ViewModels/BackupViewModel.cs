/*
 * Backs the backup page. Its properties read and write straight through to the wizard's shared
 * UiInputData, which the install page later turns into input parameters. Nothing is copied, so the
 * values survive moving back and forth between pages. The three commands only hand a page key to
 * the navigation callback.
 */
using System;
using Aras.Tools.TallaRia.Models;
using Aras.Tools.QuameVanGui.Models;
using Aras.Tools.QuameVanGui.Resources;

namespace Aras.Tools.QuameVanGui.ViewModels
{
    /// <summary>
    /// Wizard page "Backup": code tree and database backups before the install, and the log level.
    /// </summary>
    public class BackupViewModel : ViewModelBase
    {
        private readonly UiInputData _uiInputData;
        private readonly Action<string> _navigationAction;

        public BackupViewModel(Action<string> navigationAction, UiInputData uiInputData)
            : base(CommonResources.NameProject)
        {
            _navigationAction = navigationAction;
            _uiInputData = uiInputData;
            // When the package allows no backup, both flags are forced off, so ticks left from an
            // earlier visit cannot reach the install.
            if (!IsBackupAvailable)
            {
                _uiInputData.CodeTreeBackup = false;
                _uiInputData.DbBackup = false;
            }

            PreviousStepCommand = new RelayCommand(() => _navigationAction(ViewType.PackagePartSelection));
            NextStepCommand = new RelayCommand(() => _navigationAction(ViewType.RequiredProperties));
            CancelCommand = new RelayCommand(() => _navigationAction(ViewType.PackageList));
        }

        /// <summary>
        /// Only packages whose config allows a backup offer one.
        /// </summary>
        public bool IsBackupAvailable => _uiInputData.Package.DoBackupAvailable;

        public bool CodeTreeBackup
        {
            get => _uiInputData.CodeTreeBackup;
            set
            {
                _uiInputData.CodeTreeBackup = value;
                OnPropertyChanged(nameof(CodeTreeBackup));
            }
        }

        public bool DbBackup
        {
            get => _uiInputData.DbBackup;
            set
            {
                _uiInputData.DbBackup = value;
                OnPropertyChanged(nameof(DbBackup));
            }
        }

        /// <summary>
        /// Detailed logging writes debug messages; simple logging writes information messages.
        /// </summary>
        public bool IsDetailedLogging
        {
            // Any level other than Debug, including one set elsewhere, reads as simple logging.
            get => _uiInputData.LogLevel == LogLevel.Debug;
            set
            {
                _uiInputData.LogLevel = value ? LogLevel.Debug : LogLevel.Information;
                OnPropertyChanged(nameof(IsDetailedLogging));
                // IsSimpleLogging is derived from the same level, so both notifications are
                // raised.
                OnPropertyChanged(nameof(IsSimpleLogging));
            }
        }

        public bool IsSimpleLogging
        {
            get => !IsDetailedLogging;
            // Goes through IsDetailedLogging so that the level and both notifications stay in
            // step.
            set => IsDetailedLogging = !value;
        }

        public RelayCommand PreviousStepCommand { get; }
        public RelayCommand NextStepCommand { get; }
        public RelayCommand CancelCommand { get; }
    }
}
