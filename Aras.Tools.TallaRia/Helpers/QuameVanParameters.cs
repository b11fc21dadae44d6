/*
 * Holds the state shared by one run of the tool: a single lazily created instance carrying the
 * input parameters, the language packs chosen for installation and a timestamped log folder name.
 * LoadingInitialData takes the caller's parameters and gathers the property values that must be
 * non-empty. For download actions it derives the package paths; for installs it loads the local
 * package, adds module-required and DB-backup properties, checks file and directory properties,
 * checks language packs against the Innovator server and narrows the selected packs to installed
 * languages. Problems are gathered into one OperationResult, while bad directories abort through
 * QuameVanException. The database version is read last, only when nothing has failed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Aras.Tools.TallaRia.Extensions;
using Aras.Tools.TallaRia.Implementations;
using Aras.Tools.TallaRia.Models;
using Aras.Tools.TallaRia.Resources;
using Aras.Tools.TallaRia.Exceptions;
using Version = System.Version;

namespace Aras.Tools.TallaRia.Helpers
{
    internal class QuameVanParameters
    {
        /// <summary>
        /// Starts as an empty object from the constructor and is replaced by the object passed to
        /// LoadingInitialData, so later helpers read the caller's values through this property.
        /// </summary>
        internal InputParameters InputParameters { get; private set; }
        /// <summary>
        /// Year-first timestamp that uses dots and dashes instead of colons, so folder names sort
        /// in time order and hold no characters that are invalid in paths.
        /// </summary>
        internal const string SessionLogFolderPattern = "yyyy-MM-dd.HH-mm-ss";
        /// <summary>
        /// Created on the first read of Instance and kept for the rest of the process.
        /// </summary>
        private static QuameVanParameters _instance;
        /// <summary>
        /// Empty until NewLogDir runs; CurrentLogDir fills it on first read.
        /// </summary>
        private string _currentLogDir;
        /// <summary>
        /// Private so that Instance is the only way to obtain an object.
        /// </summary>
        private QuameVanParameters()
        {
            InputParameters = new InputParameters();
        }
        internal static QuameVanParameters Instance => _instance??=new QuameVanParameters();

        /// <summary>
        /// Null until set. CheckingLanguagePacks treats null as "no filter", but treats an empty
        /// list as a filter that matches nothing.
        /// </summary>
        internal IList<SelectedLanguagePackage> SelectedLanguagePacks { get; private set; }
        
        /// <summary>
        /// Stores the list reference as given. At the end of an install, LoadingInitialData calls
        /// this with the packs that survived the installed-language filter.
        /// </summary>
        public void SetSelectedLanguagePacks(IList<SelectedLanguagePackage> selectedLanguages)
        {
            SelectedLanguagePacks = selectedLanguages;
        }
        /// <summary>
        /// The invariant culture keeps the digits and calendar independent of the user's locale.
        /// Resolution is one second, so two calls within the same second produce the same folder
        /// name.
        /// </summary>
        internal void NewLogDir()
        {
            _currentLogDir = DateTime.Now.ToString(SessionLogFolderPattern, CultureInfo.InvariantCulture);
        }
        internal string CurrentLogDir
        {
            get
            {
                if (string.IsNullOrEmpty(_currentLogDir))
                {
                    NewLogDir();
                }

                return _currentLogDir;
            }
        }

        /// <summary>
        /// A null argument returns Fail without touching any state. Otherwise the parameters are
        /// stored before any check, so a later failure leaves them assigned. For actions other than
        /// Install, nothing is validated, and the result can only stay successful while the DB
        /// version is read.
        /// </summary>
        internal OperationResult LoadingInitialData(InputParameters inputParameters)
        {
            if (inputParameters == null)
            {
                return new OperationResult() { Status = StatusResult.Fail, ErrorMessage = CommonResources.MsgInputPropertyCanNotBeNull };
            }

            InputParameters = inputParameters;

            var result = new OperationResult();
            try
            {
                // Keyed by property name. When a name is added twice, the first value is kept.
                var dictForCheckingProperty = new Dictionary<string, object>();
                AddToDictionaryIfNotExists(ref dictForCheckingProperty, InputParameters.SystemProperties.PackageName);
                AddToDictionaryIfNotExists(ref dictForCheckingProperty, InputParameters.SystemProperties.PackageVersion);

                // Download always derives both paths from name and version under the
                // workspace folder, ignoring any caller-supplied path.
                if (InputParameters.ActionType == ActionType.Download || InputParameters.ActionType == ActionType.SubscriberDownload)
                {
                    // With name "Core" and version "1.2", this gives QuameVanFolder/Core/1.2, and
                    // the config path becomes QuameVanFolder/Core/1.2/package.config.
                    InputParameters.PackageRealPath = Path.Combine(QuameVanWorkspace.QuameVanFolder, InputParameters.SystemProperties.PackageName.Value, InputParameters.SystemProperties.PackageVersion.Value);
                    InputParameters.PackageConfigPath = Path.Combine(InputParameters.PackageRealPath, "package.config");
                }

                if (InputParameters.ActionType == ActionType.Install)
                {
                    // Install uses a caller-supplied path when present and falls back to the same
                    // derived location as Download.
                    if (string.IsNullOrEmpty(InputParameters.PackageRealPath))
                    {
                        InputParameters.PackageRealPath = Path.Combine(QuameVanWorkspace.QuameVanFolder, InputParameters.SystemProperties.PackageName.Value, InputParameters.SystemProperties.PackageVersion.Value);
                    }

                    // Both paths are then overwritten with the values resolved by the package
                    // storage, so later steps read the package's own config path.
                    var package = (new LocalPackagesStorage(Logger.Instance.WriteLog)).GetPackageByPackagePath(InputParameters.PackageRealPath);
                    if (package.IsBroken)
                    {
                        // A broken package returns at once with its message, before any property
                        // validation.
                        return result.GetErrorFromString(package.ErrorMessage);
                    }

                    InputParameters.PackageConfigPath = package.ConfigPath;
                    InputParameters.PackageRealPath = package.PackageRealPath;

                    // Without backup support, both backup flags are forced off, which also removes
                    // the DB credential requirement below.
                    if (!package.DoBackupAvailable)
                    {
                        InputParameters.BackupCodeTree = InputParameters.BackupDb = false;
                    }

                    InputParameters.DoBackupCodeTreeToGit = package.DoBackupCodeTreeToGit;
                    InputParameters.CheckPackageLevelDependency = package.CheckPackageLevelDependency;

                    // Only modules the user selected contribute required properties. Names already
                    // collected are skipped.
                    var requiredProperties = CheckingRequiredPropertyForModules(package.ConfigPath);
                    foreach (var requiredProperty in requiredProperties)
                    {
                        AddToDictionaryIfNotExists(ref dictForCheckingProperty, requiredProperty);
                    }

                    // DB credentials are required only while DB backup is still on after the
                    // override above.
                    if (InputParameters.BackupDb)
                    {
                        AddToDictionaryIfNotExists(ref dictForCheckingProperty, InputParameters.SystemProperties.DbUserName);
                        AddToDictionaryIfNotExists(ref dictForCheckingProperty, InputParameters.SystemProperties.DbPassword);
                    }

                    // The result is replaced by the empty-value check. Every later step only
                    // appends to it or downgrades it, so a failure found here survives.
                    result = ValidationValue.GetOperationResultAndCheckValueOnNullOrEmpty(dictForCheckingProperty);

                    // An QuameVanException thrown for a bad directory skips the language checks
                    // and the DB version read. It becomes the returned error through the catch
                    // below.
                    var valueErrorMessage = CheckingExistenceFilesAndDirectoreis(InputParameters.SystemProperties.PropertyConfigFromDictionary, package.ToolMinVersion);
                    // Missing-file messages come back as lines; each ends with a newline from
                    // AppendLine.
                    if (!string.IsNullOrEmpty(valueErrorMessage))
                    {
                        result.Status = StatusResult.Fail;
                        result.ErrorMessage += valueErrorMessage;
                    }

                    // Reads the selection stored in SelectedLanguagePacks before this call, not
                    // the narrowed list set below.
                    var languageCheckingResult = CheckingLanguagePacks(InputParameters);
                    if (languageCheckingResult.IsFail)
                    {
                        result.Status = StatusResult.Fail;
                        // A newline separator is added only when an earlier message exists.
                        if (!string.IsNullOrEmpty(result.ErrorMessage))
                        {
                            result.ErrorMessage += Environment.NewLine;
                        }

                        result.ErrorMessage += languageCheckingResult.ErrorMessage;
                    }
                    else if (languageCheckingResult.Status == StatusResult.Warning)
                    {
                        // A warning does not lift a failure found above.
                        result.Status = result.IsFail ? StatusResult.Fail : StatusResult.Warning;
                        result.AddWarningMessage(languageCheckingResult.WarningMessages);
                    }

                    // Runs even when the result already failed, so the stored selection is
                    // narrowed in every install that gets this far.
                    SetSelectedLanguagePacks(EnsureThatLanguagePacksAreInstalled(SelectedLanguagePacks));
                }

                // A Warning still lets the version be read. GetDBVersion never throws, so this
                // step cannot fail the load.
                if (!result.IsFail)
                {
                    InputParameters.SystemProperties.DBVersion.Value = GetDBVersion(inputParameters);
                }
            }
            catch (QuameVanException exc)
            {
                result.GetErrorFromException(exc);
            }

            return result;
        }

        /// <summary>
        /// Selected modules are taken from the package config. Each required property name is
        /// mapped to its entry through the SystemProperties indexer, and the list may hold
        /// duplicates across modules.
        /// </summary>
        private IList<PropertyModel> CheckingRequiredPropertyForModules(string configPath)
        {
            IList<PropertyModel> propertyModels = new List<PropertyModel>();

            var modules = new PackageConfigWrapper(configPath)
                            .GetModulesFromPackageConfigByConfigPath
                            .Where(x => InputParameters.InstallationModuleIdsSelectedByUser.Contains(x.Id)).ToList();

            foreach (var module in modules)
            {
                foreach (var property in module.RequiredPropertiesHashSet.Select(property => InputParameters.SystemProperties[property.Name]))
                {
                    propertyModels.Add(property);
                }
            }

            return propertyModels;
        }

        /// <summary>
        /// Keeps the first value seen for a name, so a property required by several sources is
        /// checked once.
        /// </summary>
        private static void AddToDictionaryIfNotExists(ref Dictionary<string, object> dictionary, PropertyModel propertyModel)
        {
            if (!dictionary.ContainsKey(propertyModel.Name))
            {
                dictionary.Add(propertyModel.Name, propertyModel.Value);
            }
        }

        /// <summary>
        /// Empty values are skipped. Missing files are collected as message lines, but the first
        /// bad directory throws, which discards any file messages gathered so far.
        /// </summary>
        private static string CheckingExistenceFilesAndDirectoreis(IDictionary<string, PropertyModel> inputProperties, string toolMinVersion)
        {
            StringBuilder result = new StringBuilder();
            foreach (var propertyModel in inputProperties.Where(x => !string.IsNullOrEmpty(x.Value.Value) && x.Value.TypeProperty == TypeProperty.File).Select(x => x.Value))
            {
                if (!FileManager.FileExists(propertyModel.Value))
                {
                    result.AppendLine(CommonResources.FileNotExist.GetStringByFormat(propertyModel.Value));
                }
            }

            // Only the presence of these names in the dictionary counts, whatever their values
            // are. Their presence exempts Innovator.Dir from the Client/Server subfolder rule.
            var hasClientOrServerDirProperty = inputProperties.Any(x => x.Value.Name.Equals("InnovatorClient.Dir", System.StringComparison.OrdinalIgnoreCase)
                                                    || x.Value.Name.Equals("InnovatorServer.Dir", System.StringComparison.OrdinalIgnoreCase));

            foreach (var propertyModel in inputProperties.Where(x => !string.IsNullOrEmpty(x.Value.Value) && x.Value.TypeProperty == TypeProperty.Directory).Select(x => x.Value))
            {
                if (propertyModel.Name.Equals("Innovator.Dir", System.StringComparison.OrdinalIgnoreCase))
                {
                    if (!FileManager.DirectroryExists(propertyModel.Value))
                    {
                        throw new QuameVanException(CommonResources.InnovatorDirDoesNotExist.GetStringByFormat(propertyModel.Name, propertyModel.Value));
                    }
                    // System.Version throws here on a null or malformed version string. That
                    // exception is not an QuameVanException, so the catch in LoadingInitialData
                    // does not handle it.
                    var version = new Version(toolMinVersion);
                    // For example, a minimum version of "1.17" is below 1.18 and skips the
                    // subfolder rule. "1.18" or "2.0" requires both Client and Server subfolders
                    // unless an explicit client or server directory property exists.
                    var version118 = new Version("1.18");
                    var toolMinVersionAtLeast118 = version >= version118;
                    var clientPathIsExists = FileManager.DirectroryExists(Path.Combine(propertyModel.Value, "Client"));
                    var serverPathIsExists = FileManager.DirectroryExists(Path.Combine(propertyModel.Value, "Server"));
                    if (toolMinVersionAtLeast118 && (!clientPathIsExists || !serverPathIsExists) && !hasClientOrServerDirProperty)
                    {
                        throw new QuameVanException(CommonResources.InnovatorDirectoryMustContainsSubfolders.GetStringByFormat(propertyModel.Name, propertyModel.Value));
                    }
                }
                else if (!FileManager.DirectroryExists(propertyModel.Value))
                {
                    // Any other directory property with a value that does not exist on disk stops
                    // validation with this exception.
                    throw new QuameVanException(CommonResources.PleaseCheckTheValueOfTheProperty.GetStringByFormat(propertyModel.Name, propertyModel.Value));
                }
            }

            return result.ToString();
        }

        /// <summary>
        /// Returns the packs whose language code contains an installed language code. It returns an
        /// empty list when no selected module imports language packs or any connection value is
        /// empty, so the install then keeps no packs.
        /// </summary>
        private IList<SelectedLanguagePackage> EnsureThatLanguagePacksAreInstalled(IList<SelectedLanguagePackage> selectedLanguagePacks)
        {
            var modules = new PackageConfigWrapper(InputParameters.PackageConfigPath).PackageConfig.Installation.Modules
                 .Where(m => m.LanguagePackImports.Any() && InputParameters.InstallationModuleIdsSelectedByUser.Any(cm => cm == m.Id)).ToList();

            if (!modules.Any())
            {
                return new List<SelectedLanguagePackage>();
            }

            var url = InputParameters.SystemProperties.InnovatorUrl.Value;
            var db = InputParameters.SystemProperties.InnovatorDb.Value;
            var userName = InputParameters.SystemProperties.InnovatorUserName.Value;
            var password = InputParameters.SystemProperties.InnovatorPassword.Value;

            if (string.IsNullOrEmpty(url) || string.IsNullOrEmpty(db) || string.IsNullOrEmpty(userName) || string.IsNullOrEmpty(password))
            {
                return new List<SelectedLanguagePackage>();
            }

            var innovator = new InnovatorWrapper(url, db, userName, password);
            var installedLanguages = innovator.GetInstalledLanguages();

            // A non-empty caller selection is filtered as it is. Only a null or empty selection is
            // rebuilt from the package config.
            if (selectedLanguagePacks != null && selectedLanguagePacks.Any())
            {
                // The match is a case-sensitive substring test: installed "de" matches a pack code
                // "de" and any other code containing "de".
                return selectedLanguagePacks.Where(lp => installedLanguages.Any(il => lp.Code.Contains(il))).ToList();
            }

            // The package folder is the parent of package.config and replaces the ${Package.Dir}
            // placeholder in import paths.
            var packageDir = FileManager.GetParetnPathByPath(InputParameters.PackageConfigPath);

            const string packageDirKey = "${Package.Dir}";
            List<SelectedLanguagePackage> result = new List<SelectedLanguagePackage>();
            foreach (var module in modules)
            {
                foreach (var languagePackImport in module.LanguagePackImports)
                {
                    // The code is the third path segment from the end. For
                    // "${Package.Dir}/Lang/fr/Imports/a.xml", the reversed segments are a.xml,
                    // Imports, fr, so the code is "fr". A path with fewer than three segments
                    // throws IndexOutOfRangeException.
                    var code = languagePackImport.Path.ReplaceBackSlashToForwardSlash().Split('/')
                        .Reverse().ToArray()[2];
                    if (installedLanguages.Any(il => code.Contains(il)))
                    {
                        // The placeholder is replaced before the path is made absolute, so the
                        // stored path points into the package folder.
                        var path = Path.GetFullPath(languagePackImport.Path.Replace(packageDirKey, packageDir));
                        result.Add(new SelectedLanguagePackage(module.Id, path, code));
                    }
                }

            }

            return result;
        }

        /// <summary>
        /// Produces Fail when selected modules import language packs but connection values are
        /// missing. It produces Warning when some pack languages are not installed on the server,
        /// and success otherwise, including when no selected module has language packs.
        /// </summary>
        private static OperationResult CheckingLanguagePacks(InputParameters inputParameters)
        {
            var result = new OperationResult();
            var languagesFromPackage = new PackageConfigWrapper(inputParameters.PackageConfigPath).PackageConfig.Installation.Modules
                .Where(m => m.LanguagePackImports.Any() && inputParameters.InstallationModuleIdsSelectedByUser.Any(cm => cm == m.Id))
                .SelectMany(module => module.LanguagePackImports.Select(languagePackImport => Path.GetFullPath(languagePackImport.Path).ReplaceBackSlashToForwardSlash()).Select(fullpathForLanguage => fullpathForLanguage.Split('/').Reverse().ToArray()[2])).Distinct().ToList();

            if (!languagesFromPackage.Any())
            {
                return result;
            }

            // Reads the singleton's selection rather than the argument. The comparison is an exact
            // match that ignores case, unlike the substring test used against installed languages.
            var selectedLanguages = Instance.SelectedLanguagePacks;
            if (selectedLanguages != null)
            {
                languagesFromPackage = languagesFromPackage.Where(pl => selectedLanguages.Any(sl => sl.Code.Equals(pl, StringComparison.OrdinalIgnoreCase))).ToList();
            }

            var innovatorUrl = inputParameters.SystemProperties.InnovatorUrl.Value;
            var innovatorDb = inputParameters.SystemProperties.InnovatorDb.Value;
            var innovatorUserName = inputParameters.SystemProperties.InnovatorUserName.Value;
            var innovatorPassword = inputParameters.SystemProperties.InnovatorPassword.Value;

            // Once any selected module has language packs, missing credentials fail the load even
            // if the selection filter above left no languages.
            if (string.IsNullOrEmpty(innovatorUrl) || string.IsNullOrEmpty(innovatorDb)
                || string.IsNullOrEmpty(innovatorUserName) || string.IsNullOrEmpty(innovatorPassword))
            {
                result.Status = StatusResult.Fail;
                result.ErrorMessage = CommonResources.ThePackageContainsLanguagePacksThatRequireProperties
                    .GetStringByFormat($"{"Innovator.URL"}, {"Innovator.DB"}, {"Innovator.Username"}, {"Innovator.Password"}");
                return result;
            }

            var innovator = new InnovatorWrapper(innovatorUrl, innovatorDb, innovatorUserName, innovatorPassword);

            var installedLanguages = innovator.GetInstalledLanguages();
            var languagesThatNotExistInAras = new List<string>();
            foreach (var languageToInstall in languagesFromPackage)
            {
                // A pack code counts as present when it contains any installed code as a
                // substring.
                if (!installedLanguages.Any(installedLanguage => languageToInstall.Contains(installedLanguage)))
                {
                    languagesThatNotExistInAras.Add(languageToInstall);
                }
            }

            languagesThatNotExistInAras = languagesThatNotExistInAras.Distinct().ToList();
            if (languagesThatNotExistInAras.Any())
            {
                // Missing languages give only a warning. LoadingInitialData keeps an earlier
                // failure and appends these messages.
                result.Status = StatusResult.Warning;
                result.AddWarningMessage(CommonResources.ThePackageContainsLanguagePacksThatRequireNonExistentLanguages.GetStringByFormat(string.Join(", ", languagesThatNotExistInAras)));
                return result;
            }

            return result;
        }

        /// <summary>
        /// Returns an empty string when a connection value is empty or when any exception occurs,
        /// so the version read never fails the load.
        /// </summary>
        private static string GetDBVersion(InputParameters parameters)
        {
            try
            {
                var innovatorUrl = parameters.SystemProperties.InnovatorUrl.Value;
                var innovatorDb = parameters.SystemProperties.InnovatorDb.Value;
                var innovatorUserName = parameters.SystemProperties.InnovatorUserName.Value;
                var innovatorPassword = parameters.SystemProperties.InnovatorPassword.Value;

                if (string.IsNullOrEmpty(innovatorUrl) || string.IsNullOrEmpty(innovatorDb) || string.IsNullOrEmpty(innovatorUserName) || string.IsNullOrEmpty(innovatorPassword))
                {
                    return string.Empty;
                }

                var innovator = new InnovatorWrapper(innovatorUrl, innovatorDb, innovatorUserName, innovatorPassword);

                // Reads the full version string reported by the connected Innovator instance.
                return innovator.GetDataInnovator().InnovatorFullVersion;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
    }
}
