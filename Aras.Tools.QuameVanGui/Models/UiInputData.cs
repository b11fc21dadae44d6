/*
 * Collects everything the UI gathers for one package run: the package, backup choices, log level,
 * selected tab, subscriber details, and the module, property and language lists. The constructor
 * calls Clean, which also resets an existing instance for reuse by restoring defaults and clearing
 * the lists. The lists are supplied through the Create and Set methods rather than built here, so
 * they stay null until a caller provides them.
 */
using System.Collections.Generic;
using System.Linq;
using Aras.Tools.TallaRia.Models;

namespace Aras.Tools.QuameVanGui.Models
{
    public class UiInputData
    {
        public UiInputData()
        {
            Clean();
        }

        public Package Package { get; set; }

        public bool CodeTreeBackup { get; set; }

        public bool DbBackup { get; set; }

        public LogLevel LogLevel { get; set; }

        public PackageGroupType SelectedTab { get; set; }

        public string SubscriberFrameworkKey { get; set; }

        public string SubscriberInnovatorVersion { get; set; }

        public string SubscriberInnovatorBuildNumber { get; set; }

        public string SubscriberLanguage { get; set; }

        public IList<ModuleForInstallUiItem> ModulesUi { get; private set; }
        public void CreateModulesUi(IList<ModuleForInstallUiItem> modulesUi)
        {
            ModulesUi = modulesUi;
        }

        /// <summary>
        /// Rebuilt as a new list on every read, holding the modules of the checked rows. It must
        /// follow CreateModulesUi, because ModulesUi is null before that call and after Clean, and
        /// Where would then throw.
        /// </summary>
        public IList<ModuleForInstall> Modules =>
            ModulesUi.Where(m => m.IsChecked).Select(m => m.ModuleForInstall).ToList();

        public IList<PropertyModelUiItem> PropertiesUi { get; private set; }
        public void CreatePropertiesUi(IList<PropertyModelUiItem> propertiesUi)
        {
            PropertiesUi = propertiesUi;
        }

        public BackupSettings BackupSettings { get; set; }

        public IList<string> InstalledLanguages { get; private set; }
        public void SetInstalledLanguages(IList<string> languages)
        {
            InstalledLanguages = languages;
        }

        public IList<ModuleInstallation> ModulesWithLanguages { get; private set; }
        public void SetModulesWithLanguages(IList<ModuleInstallation> modules)
        {
            ModulesWithLanguages = modules;
        }

        public IList<LanguageModuleUiModel> SelectedLanguagesUiModels { get; private set; }
        public void SetSelectedLanguagesUiModels(IList<LanguageModuleUiModel> selectedLanguages)
        {
            SelectedLanguagesUiModels = selectedLanguages;
        }

        /// <summary>
        /// Restores the defaults: a new empty Package and BackupSettings, both backups on,
        /// Information logging and the Local tab. InstalledLanguages and the Subscriber strings
        /// keep their current values.
        /// </summary>
        public void Clean()
        {
            Package = new Package();
            BackupSettings = new BackupSettings();
            CodeTreeBackup = true;
            DbBackup = true;
            LogLevel = LogLevel.Information;
            SelectedTab = PackageGroupType.Local;
            SelectedLanguagesUiModels = null;
            ModulesWithLanguages = null;
            ModulesUi = null;
            PropertiesUi = null;
        }
    }
}
