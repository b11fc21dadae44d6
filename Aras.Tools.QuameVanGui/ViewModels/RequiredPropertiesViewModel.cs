/*
 * Collects and checks the property values needed to install the selected modules. Properties are
 * grouped per module, and values, saved answers and backup credentials are stored in and read back
 * from the shared UiInputData. Every edit goes through RefreshRelationProperty. It sends the value
 * to all groups, updates dependent values such as component paths and the database list, and then
 * re-evaluates the next-step command. NextStep runs the checks in a fixed order and may read
 * installed languages from the server. It then saves the values and passes either
 * "LanguageSelection" or "ProgressPage" to the navigation delegate.
 */
using Aras.Tools.TallaRia.Constants;
using Aras.Tools.TallaRia.Extensions;
using Aras.Tools.TallaRia.Implementations;
using Aras.Tools.TallaRia.Interfaces;
using Aras.Tools.TallaRia.Models;
using Aras.Tools.QuameVanGui.Implementations;
using Aras.Tools.QuameVanGui.Models;
using Aras.Tools.QuameVanGui.Resources;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using CoreResources = Aras.Tools.TallaRia.Resources.CommonResources;
using FileManager = Aras.Tools.QuameVanGui.Implementations.FileManager;

namespace Aras.Tools.QuameVanGui.ViewModels
{
    public class RequiredPropertiesViewModel : ViewModelBase
    {
        /// <summary>
        /// Built on first access of RequiredPropertiesGroups and reused afterwards, with one group
        /// per selected module.
        /// </summary>
        private IList<RequiredPropertiesGroup> _requiredPropertiesGroups;
        /// <summary>
        /// Created on first access, with NextStepCommand handed to it.
        /// </summary>
        private BackupSettingsViewModel _backupSettingsViewModel;
        private readonly IList<ModuleForInstall> _currentModules;
        private readonly UiInputData _uiInputData;
        private readonly Action<string> _navigationAction;
        private readonly IPackageConfigWrapper _packageConfigWrapper;
        /// <summary>
        /// Package-config modules that have language pack imports and whose Id matches a selected
        /// module. Its count decides HasLanguages.
        /// </summary>
        private IList<ModuleInstallation> _modulesWithLanguages;
        /// <summary>
        /// Some checks append to this text and others overwrite it, and CanNextStep clears it each
        /// time it is evaluated.
        /// </summary>
        private string _errorMessage;

        /// <summary>
        /// Field order matters here: _currentModules and _packageConfigWrapper must be set before
        /// GetModulesWithLanguages runs, and NextStepCommand must exist before TryGetSavedValues,
        /// because RefreshRelationProperty calls its RaiseCanExecuteChanged. Only uiInputData is
        /// checked for null.
        /// </summary>
        public RequiredPropertiesViewModel(Action<string> navigationAction, UiInputData uiInputData) : base(CommonResources.NameProject)
        {
            if (uiInputData == null)
            {
                throw new ArgumentNullException(nameof(uiInputData));
            }

            _navigationAction = navigationAction;
            _uiInputData = uiInputData;
            _currentModules = uiInputData.Modules;
            _packageConfigWrapper = new PackageConfigWrapper(uiInputData.Package.ConfigPath);
            _modulesWithLanguages = GetModulesWithLanguages();
            uiInputData.SetModulesWithLanguages(_modulesWithLanguages);
            PreviousStepCommand = new RelayCommand(() => navigationAction("Backup"));
            NextStepCommand = new RelayCommand(NextStep, CanNextStep);
            CancelCommand = new RelayCommand(() => _navigationAction("PackageList"));
            // Replays values saved on an earlier visit to this step.
            TryGetSavedValues();
        }

        public RelayCommand PreviousStepCommand { get; private set; }
        public RelayCommand NextStepCommand { get; private set; }
        public RelayCommand CancelCommand { get; private set; }

        /// <summary>
        /// Modules are processed in order, and each property is checked against the groups already
        /// added. A property name that already appears in an earlier group is left out of later
        /// groups. For example, modules A {Innovator.URL, X} and B {Innovator.URL, Y} give group A
        /// {Innovator.URL, X} and group B {Y}.
        /// </summary>
        public IList<RequiredPropertiesGroup> RequiredPropertiesGroups
        {
            get
            {
                if (_requiredPropertiesGroups == null)
                {
                    _requiredPropertiesGroups = new List<RequiredPropertiesGroup>();
                    _currentModules.ToList().ForEach(m =>
                    {
                        var requiredProperties = m.RequiredPropertiesHashSet.Where(x => !_requiredPropertiesGroups.Any(r => r.PropertyModelUiItems.Any(y => y.Name == x.Name))).ToList();
                        var nonEssentialProperties = m.OptionalPropertiesHashSet.Where(x => !_requiredPropertiesGroups.Any(r => r.PropertyModelUiItems.Any(y => y.Name == x.Name))).ToList();
                        _requiredPropertiesGroups.Add(new RequiredPropertiesGroup(m.LabelModule, GetPropertiesUiFromProperties(requiredProperties, nonEssentialProperties)));
                    });
                    // The first group is expanded only when no database backup is requested.
                    if (!DbBackup && _requiredPropertiesGroups.Any())
                    {
                        _requiredPropertiesGroups[0].IsExpanded = true;
                    }
                }

                return _requiredPropertiesGroups;
            }
        }

        public bool DbBackup => _uiInputData.DbBackup;

        public BackupSettingsViewModel BackupSettingsViewModel => _backupSettingsViewModel ?? (_backupSettingsViewModel = new BackupSettingsViewModel(NextStepCommand));

        public bool HasLanguages => _modulesWithLanguages.Count > 0;

        public string ErrorMessage
        {
            get { return _errorMessage; }
            set
            {
                _errorMessage = value;
                OnPropertyChanged(nameof(ErrorMessage));
            }
        }

        /// <summary>
        /// Required items come first and optional items after them, each marked with its flag.
        /// </summary>
        private IList<PropertyModelUiItem> GetPropertiesUiFromProperties(IEnumerable<PropertyModel> requiredPropertyModels, IEnumerable<PropertyModel> optionalPropertyModels)
        {
            IList<PropertyModelUiItem> result = new List<PropertyModelUiItem>();
            requiredPropertyModels.ToList().ForEach(p => result.Add(GetPropertyUiItem(p, true)));
            optionalPropertyModels.ToList().ForEach(p => result.Add(GetPropertyUiItem(p, false)));
            return result;
        }

        /// <summary>
        /// Every item gets RefreshRelationProperty as its change callback. Only file-path and
        /// directory-path properties also get a command that opens a picker dialog.
        /// </summary>
        private PropertyModelUiItem GetPropertyUiItem(PropertyModel property, bool isRequired)
        {
            var result = new PropertyModelUiItem
            {
                Name = property.Name,
                Value = property.Value,
                Label = property.Label,
                TypeProperty = property.TypeProperty,
                IsRequired = isRequired,
                IsSystemProperty = property.SystemProperty,
                RefreshRelationProperty = RefreshRelationProperty
            };

            if (property.TypeProperty == TypeProperty.FilePath)
            {
                result.ActionCommand = new RelayCommand<string>(SetFilePathAction);
            }
            else if (property.TypeProperty == TypeProperty.DirectoryPath)
            {
                result.ActionCommand = new RelayCommand<string>(SetDirectoryPathAction);
            }

            return result;
        }

        private void SetFilePathAction(string propertyName)
        {
            var result = Dialogs.ShowFileDialog("All Files|*.*");
            // A null result means the dialog returned nothing, so the property stays unchanged.
            if (result != null)
            {
                RefreshRelationProperty(propertyName, result, null);
            }
        }

        private void SetDirectoryPathAction(string propertyName)
        {
            var result = Dialogs.ShowDirectoryDialog();
            if (result != null)
            {
                RefreshRelationProperty(propertyName, result, null);
            }
        }

        /// <summary>
        /// Properties with a null or empty name are ignored. Otherwise the value and item list go
        /// to every group's RefreshPropertyByName, and changes to a few key properties update
        /// dependent properties as well.
        /// </summary>
        private void RefreshRelationProperty(string propertyName, string value, IEnumerable<string> itemsSource)
        {
            if (string.IsNullOrEmpty(propertyName))
            {
                return;
            }

            foreach (var requiredPropertiesGroup in RequiredPropertiesGroups)
            {
                requiredPropertiesGroup.RefreshPropertyByName(propertyName, value, itemsSource);
            }

            if (propertyName == "Installation.Dir")
            {
                // Reads the value now held by the UI items, after the refresh above.
                var installationDir = GetUIPropertyValue("Installation.Dir");
                // Each innovator component property gets a path resolved from the installation
                // directory. These are written as system properties into every group.
                var innovatorComponents = ConstSystemProperties.InnovatorComponentsPropertyNames
                    .ToDictionary(
                        p => p,
                        p => SystemProperties.ResolvePathForInnovatorComponentProperty(installationDir, p));

                foreach (var requiredPropertiesGroup in RequiredPropertiesGroups)
                {
                    foreach (var innovatorComponent in innovatorComponents)
                    {
                        requiredPropertiesGroup.RefreshSystemPropertyPropertyByName(innovatorComponent.Key, innovatorComponent.Value, null);
                    }
                }
            }

            // A new server URL or Innovator directory reloads the database list. The server is
            // asked first, and the config files are used when it returns nothing. The first entry
            // becomes the Innovator.DB value and the whole list becomes its choices. An empty list
            // gives a null value.
            if (propertyName == "Innovator.URL" || propertyName == "Innovator.Dir")
            {
                var databases = GetDatabaseListByIOM();
                databases = databases.Any() ? databases : GetDatabaseListFromInnovatorConfig();
                foreach (var requiredPropertiesGroup in RequiredPropertiesGroups)
                {
                    requiredPropertiesGroup.RefreshPropertyByName("Innovator.DB", databases.FirstOrDefault(), databases);
                }
            }

            // Lets the view re-query CanNextStep after every change.
            NextStepCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// The checks short-circuit, so after the first failure the later ones do not run and
        /// ErrorMessage holds that failure. The language lookup runs only when a selected module Id
        /// starts with "DB" (case-sensitive). Data is saved before navigating, so the next step
        /// reads the current values.
        /// </summary>
        private void NextStep()
        {
            if (!CheckInnovatorDirProperty()
                || !CheckModulesDbRequiredProperties()
                || !CheckInnovatorComponentsDirs())
            {
                return;
            }

            if (_currentModules.Any(x => x.Id.StartsWith("DB", StringComparison.Ordinal)) && !SetInstalledLanguages())
            {
                return;
            }
            var navigationActionName = HasLanguages ? "LanguageSelection" : "ProgressPage";
            SaveData();
            _navigationAction(navigationActionName);
        }

        /// <summary>
        /// Clears ErrorMessage as a side effect each time it is evaluated. It returns true when no
        /// group has any items. Otherwise every group must be valid, and with DbBackup on the
        /// backup settings must be valid too.
        /// </summary>
        private bool CanNextStep()
        {
            ErrorMessage = string.Empty;
            if (!RequiredPropertiesGroups.Any(x => x.PropertyModelUiItems.Any()))
            {
                return true;
            }

            return RequiredPropertiesGroups.Count(x => !x.IsValidInputParameters) == 0 && (!DbBackup || (DbBackup && BackupSettingsViewModel.IsValidInputParameters));
        }

        private void TryGetSavedValues()
        {
            // Runs only when values were saved before. Each one is replayed through
            // RefreshRelationProperty, so its dependent updates rerun; a saved Innovator.URL, for
            // example, triggers the database lookup again.
            if (_uiInputData.PropertiesUi != null)
            {
                foreach (var propertyByGroup in _uiInputData.PropertiesUi)
                {
                    RefreshRelationProperty(propertyByGroup.Name, propertyByGroup.Value, propertyByGroup.ItemsSource);
                }

                if (_uiInputData.DbBackup)
                {
                    BackupSettingsViewModel.DbUserName = _uiInputData.BackupSettings.DbUserName;
                    BackupSettingsViewModel.DbPassword = _uiInputData.BackupSettings.DbPassword;
                }
            }
        }

        /// <summary>
        /// Flattens all groups and keeps the first item for each name. The list is rebuilt on every
        /// access, so each GetUIPropertyValue call scans all groups again.
        /// </summary>
        private IList<PropertyModelUiItem> PropertiesUi
        {
            get
            {
                IList<PropertyModelUiItem> result = new List<PropertyModelUiItem>();
                RequiredPropertiesGroups.SelectMany(gr => gr.PropertyModelUiItems).ToList().ForEach(item =>
                {
                    if (result.Count(x => x.Name == item.Name) == 0)
                    {
                        result.Add(item);
                    }
                });
                return result;
            }
        }

        private void SaveData()
        {
            _uiInputData.CreatePropertiesUi(PropertiesUi);

            // Backup credentials are stored only when a database backup is requested, matching how
            // TryGetSavedValues restores them.
            if (_uiInputData.DbBackup)
            {
                _uiInputData.BackupSettings.DbUserName = BackupSettingsViewModel.DbUserName;
                _uiInputData.BackupSettings.DbPassword = BackupSettingsViewModel.DbPassword;
            }
        }

        private IList<ModuleInstallation> GetModulesWithLanguages()
        {
            // Each matching module is replaced by what GetUpdatedModule returns for its Id.
            return _packageConfigWrapper.PackageConfig.Installation.Modules
                .Where(m => m.LanguagePackImports.Any() && _currentModules.Any(cm => cm.Id == m.Id))
                .Select(m => _packageConfigWrapper.GetUpdatedModule(m.Id)).ToList();
        }

        /// <summary>
        /// Every selected module whose Id starts with "DB" must list Innovator.URL, Innovator.DB,
        /// Innovator.Username and Innovator.Password among its required properties. Each module
        /// that lacks any of them adds one error line.
        /// </summary>
        private bool CheckModulesDbRequiredProperties()
        {
            foreach (var module in _currentModules.Where(x => x.Id.StartsWith("DB", StringComparison.Ordinal)))
            {
                if (module.RequiredPropertiesHashSet.Any(p => p.Name.Equals("Innovator.URL", StringComparison.Ordinal))
                    && module.RequiredPropertiesHashSet.Any(p => p.Name.Equals("Innovator.DB", StringComparison.Ordinal))
                    && module.RequiredPropertiesHashSet.Any(p => p.Name.Equals("Innovator.Username", StringComparison.Ordinal))
                    && module.RequiredPropertiesHashSet.Any(p => p.Name.Equals("Innovator.Password", StringComparison.Ordinal)))
                {
                    continue;
                }

                ErrorMessage += "Error: " + CommonResources.ModuleDbRequiredPropertiesError.GetStringByFormat(module.Id, "Innovator.URL", "Innovator.DB", "Innovator.Username", "Innovator.Password") + Environment.NewLine;
            }

            // The result comes from ErrorMessage, so any text already in it also makes this check
            // fail.
            return string.IsNullOrEmpty(ErrorMessage);
        }

        /// <summary>
        /// Connects with the four values entered in the UI. If the entered database is not in the
        /// server's list, it sets an error and returns false. Any exception becomes an error
        /// message and a false result.
        /// </summary>
        private bool SetInstalledLanguages()
        {
            var serverUrl = GetUIPropertyValue("Innovator.URL");
            var database = GetUIPropertyValue("Innovator.DB");
            var username = GetUIPropertyValue("Innovator.Username");
            var password = GetUIPropertyValue("Innovator.Password");
            try
            {
                IInnovatorWrapper innovatorWrapper = new InnovatorWrapper(serverUrl, database, username, password);
                if (!innovatorWrapper.GetDatabases().Any(x => x == database))
                {
                    ErrorMessage = $"Error: {CommonResources.DatabaseNameIsWrong}";
                    return false;
                }

                _uiInputData.SetInstalledLanguages(innovatorWrapper.GetInstalledLanguages());
            }
            catch (Exception ex)
            {
                ErrorMessage = $"Error: {ex.Message}";
                return false;
            }

            return true;
        }

        private bool CheckInnovatorDirProperty()
        {
            // PropertiesUi holds one item per name, so SingleOrDefault finds at most one.
            var uiProperty = PropertiesUi.SingleOrDefault(p => p.Name.Equals("Innovator.Dir", StringComparison.Ordinal));
            if (uiProperty == null)
            {
                return true;
            }

            var value = uiProperty.Value;
            // An optional Innovator.Dir left empty is accepted. A required one left empty goes on
            // to the existence check.
            if (!uiProperty.IsRequired && string.IsNullOrEmpty(value))
            {
                return true;
            }

            if (!FileManager.DirectroryExists(value))
            {
                ErrorMessage = $"Error: {CoreResources.InnovatorDirDoesNotExist.GetStringByFormat(uiProperty.Label, value)}";
                return false;
            }

            // The version is compared numerically, not as text. A package needing "1.18.2" gets
            // the Client and Server subfolder check, while "1.9" does not, because 9 < 18.
            var toolMinVersionRequired = new Version(_packageConfigWrapper.PackageConfig.PackageInfo.ToolMinVersionRequired);
            if (toolMinVersionRequired >= new Version("1.18"))
            {
                if (!FileManager.DirectroryExists(Path.Combine(value, "Client")) || !FileManager.DirectroryExists(Path.Combine(value, "Server")))
                {
                    ErrorMessage = $"Error: {CoreResources.InnovatorDirectoryMustContainsSubfolders.GetStringByFormat(uiProperty.Label, value)}";
                    return false;
                }
            }

            return true;
        }

        private bool CheckInnovatorComponentsDirs()
        {
            // Covers each innovator component property and Installation.Dir that has a non-empty
            // value but no existing directory. Each one becomes a message.
            var nonExistentPaths = PropertiesUi
                .Where(p =>
                       ((ConstSystemProperties.InnovatorComponentsPropertyNames.Contains(p.Name)
                        || p.Name == "Installation.Dir")
                    && !string.IsNullOrEmpty(p.Value)
                    && !FileManager.DirectroryExists(p.Value)))
                .Select(p => CoreResources.InnovatorComponentPathDoesNotExist.GetStringByFormat(p.Value, p.Label));

            if (nonExistentPaths.Any())
            {
                // Joins all failures one per line and replaces any earlier error text.
                ErrorMessage = string.Join(Environment.NewLine, nonExistentPaths);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns an empty list when no URL is set or when any exception occurs, so the caller
        /// falls back to the config files.
        /// </summary>
        private IEnumerable<string> GetDatabaseListByIOM()
        {
            var serverUrl = GetUIPropertyValue("Innovator.URL");
            if (string.IsNullOrEmpty(serverUrl))
            {
                return Enumerable.Empty<string>();
            }

            try
            {
                IInnovatorWrapper innovatorWrapper = new InnovatorWrapper(serverUrl);
                return innovatorWrapper.GetDatabases().ToList();
            }
            catch
            {
                return Enumerable.Empty<string>();
            }
        }

        private IEnumerable<string> GetDatabaseListFromInnovatorConfig()
        {
            var innovatorDir = GetUIPropertyValue("Innovator.Dir");
            if (string.IsNullOrEmpty(innovatorDir))
            {
                return Enumerable.Empty<string>();
            }

            // Two files are involved: Server/innovator.xml under the Innovator directory gives the
            // path of a second XML file. The id of each DB-Connection element in that second file
            // is returned, with empty ids skipped.
            var innovatorConfigPath = Path.Combine(innovatorDir, "Server", "innovator.xml");
            if (File.Exists(innovatorConfigPath))
            {
                var doc = new XmlDocument();
                doc.Load(innovatorConfigPath);

                // If the node or its attribute is missing, configPath is null, File.Exists returns
                // false and an empty list is returned.
                var configPath = doc.SelectSingleNode("//ConfigFilePath")?.Attributes["value"]?.Value;
                if (File.Exists(configPath))
                {
                    var config = new XmlDocument();
                    config.Load(configPath);

                    return config.SelectNodes("//DB-Connection").Cast<XmlNode>().Select(x => x.Attributes["id"]?.Value).Where(x => !string.IsNullOrEmpty(x)).ToList();
                }
            }

            return Enumerable.Empty<string>();
        }

        private string GetUIPropertyValue(string name)
        {
            // Matches the exact name (ordinal comparison). Returns null when no item has that
            // name.
            return PropertiesUi.FirstOrDefault(p => p.Name.Equals(name, StringComparison.Ordinal))?.Value;
        }
    }
}
