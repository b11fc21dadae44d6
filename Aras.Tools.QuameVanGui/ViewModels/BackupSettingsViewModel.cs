/*
 * Holds the database user name and password for the backup and re-queries the next-step command
 * whenever either is assigned.
 */
namespace Aras.Tools.QuameVanGui.ViewModels
{
    /// <summary>
    /// Database credentials for the backup taken before the install.
    /// </summary>
    public class BackupSettingsViewModel : BindableBase
    {
        private readonly RelayCommand _nextStepCommand;
        private string _dbUserName;
        private string _dbPassword;

        public BackupSettingsViewModel(RelayCommand nextStepCommand)
        {
            _nextStepCommand = nextStepCommand;
        }

        public string DbUserName
        {
            get => _dbUserName;
            set
            {
                SetProperty(ref _dbUserName, value);
                // Raised on every assignment, even one that leaves the value unchanged, so a
                // command that depends on these fields is queried again.
                _nextStepCommand?.RaiseCanExecuteChanged();
            }
        }

        public string DbPassword
        {
            get => _dbPassword;
            set
            {
                SetProperty(ref _dbPassword, value);
                _nextStepCommand?.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Both values must be non-empty, so a user name with an empty password is invalid.
        /// </summary>
        public bool IsValidInputParameters => !string.IsNullOrEmpty(DbUserName) && !string.IsNullOrEmpty(DbPassword);
    }
}
