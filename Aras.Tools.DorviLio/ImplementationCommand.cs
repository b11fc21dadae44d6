/*
 * Downloads and installs packages from the command line, with every result reported to the console
 * and returned as a bool. Both public actions check the package name and find a package by name
 * and optional version, either in local storage or in the online catalog. They write the chosen
 * version, download location and paths back into the shared InputParameters, which
 * PerformUserAction then passes to the package manager. Installing first looks for a local copy,
 * downloads one when none is found, and restores the backup flags that downloading clears. Before
 * running the install, it fills in required modules, package property states and component
 * directories, then checks that those directories exist.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Aras.Tools.DorviLio.Helpers;
using Aras.Tools.DorviLio.Interfaces;
using Aras.Tools.DorviLio.Resources;
using Aras.Tools.TallaRia;
using Aras.Tools.TallaRia.Constants;
using Aras.Tools.TallaRia.Extensions;
using Aras.Tools.TallaRia.Implementations;
using Aras.Tools.TallaRia.Interfaces;
using Aras.Tools.TallaRia.Models;
using CoreResources = Aras.Tools.TallaRia.Resources.CommonResources;

namespace Aras.Tools.DorviLio
{
    internal class ImplementationCommand : IImplementationCommand
    {
        /// <summary>
        /// One package manager instance serves both download and install, and logs through the
        /// shared Logger.
        /// </summary>
        private readonly QuameVanInstall _packageManager = new(Logger.Instance.Log);

        /// <summary>
        /// Finds the package online and copies its concrete version and download location into
        /// inputParameters. When overwritePackage is false, it stops with a warning if local
        /// storage already holds that name and version.
        /// </summary>
        public bool DownloadPackage(InputParameters inputParameters, bool overwritePackage)
        {
            if (!PackageNameIsValid(inputParameters.SystemProperties.PackageName.Value))
            {
                return false;
            }

            var onlinePackage = GetOnlinePackageByNameAndVersion(
                inputParameters.SystemProperties.PackageName.Value,
                inputParameters.SystemProperties.PackageVersion.Value);

            if (onlinePackage == null)
            {
                ConsoleCmd.ShowError(CommonResources.PackageNotFound);
                return false;
            }

            // When no version was given, the newest online version was picked; writing it back
            // means the existence check and the package manager both use that exact version.
            inputParameters.SystemProperties.PackageVersion.Value = onlinePackage.Version;
            inputParameters.PackageDownloadUniformResourceLocator = onlinePackage.DownloadUniformResourceLocator;
            // A download changes no installation, so both backups are turned off here;
            // InstallationPackage saves and restores them around its call.
            inputParameters.BackupCodeTree = false;
            inputParameters.BackupDb = false;
            ConsoleCmd.ShowInfo(string.Format(CultureInfo.InvariantCulture, CommonResources.DownloadingPackage, onlinePackage.Name, onlinePackage.Version));

            ILocalPackagesStorage localStorage = new LocalPackagesStorage(Logger.Instance.Log);
            if (!overwritePackage &&
                localStorage.PackageExists(inputParameters.SystemProperties.PackageName.Value,
                    inputParameters.SystemProperties.PackageVersion.Value))
            {
                ConsoleCmd.ShowWarning(CommonResources.PackageExistsAtDownload);
                return false;
            }

            // ActionType is not set here, so the value already in inputParameters decides what the
            // package manager does and what the result message names.
            return PerformUserAction(inputParameters);
        }

        /// <summary>
        /// Prefers a local package and falls back to downloading one from the online catalog. It
        /// then prepares modules, properties and directories before running the install.
        /// </summary>
        public bool InstallationPackage(InputParameters inputParameters, bool overwritePackage)
        {
            if (!PackageNameIsValid(inputParameters.SystemProperties.PackageName.Value))
            {
                return false;
            }

            ConsoleCmd.ShowInfo(CommonResources.SearchingLocalPackage);

            // A package given by real path is first registered as a reference in local storage, so
            // the local lookup below can find it.
            if (!string.IsNullOrEmpty(inputParameters.PackageRealPath))
            {
                if (!CreateReferencePackage(inputParameters.PackageRealPath))
                {
                    return false;
                }
            }

            var localPackage = GetLocalPackageByNameAndVersion(
                inputParameters.SystemProperties.PackageName.Value,
                inputParameters.SystemProperties.PackageVersion.Value);

            if (localPackage == null)
            {
                ConsoleCmd.ShowInfo(CommonResources.SearchingOnllinePackage);
                var onlinePackage = GetOnlinePackageByNameAndVersion(
                    inputParameters.SystemProperties.PackageName.Value,
                    inputParameters.SystemProperties.PackageVersion.Value);

                if (onlinePackage == null)
                {
                    ConsoleCmd.ShowError(CommonResources.PackageNotFoundLocalAndOnline);
                    return false;
                }

                inputParameters.SystemProperties.PackageVersion.Value = onlinePackage.Version;
                inputParameters.PackageDownloadUniformResourceLocator =
                    onlinePackage.DownloadUniformResourceLocator;
                // DownloadPackage sets both backup flags to false, so the user's choices are saved
                // here and put back after it returns.
                var backupCodeTree = inputParameters.BackupCodeTree;
                var backupDb = inputParameters.BackupDb;
                var isDownloaded = DownloadPackage(inputParameters, overwritePackage);
                inputParameters.BackupCodeTree = backupCodeTree;
                inputParameters.BackupDb = backupDb;
                if (!isDownloaded)
                {
                    ConsoleCmd.ShowError(CommonResources.PackageNotDownloadOrNotWorking);
                    return false;
                }

                // After a successful download, the lookup is repeated so that the package's local
                // paths and config come from storage.
                localPackage = GetLocalPackageByNameAndVersion(
                    inputParameters.SystemProperties.PackageName.Value,
                    inputParameters.SystemProperties.PackageVersion.Value);
            }

            // Setting Install here is what PerformUserAction passes on, and it also names the
            // action in the success or failure message.
            inputParameters.ActionType = ActionType.Install;
            inputParameters.SystemProperties.PackageVersion.Value = localPackage.Version;
            inputParameters.PackageRealPath = localPackage.PackageRealPath;
            inputParameters.PackagePath = localPackage.PackagePath;

            // With no user selection, every non-optional module in the config is selected. For
            // example, required A and optional B give a selection of [A].
            if (!inputParameters.InstallationModuleIdsSelectedByUser.Any())
            {
                var allModules = GetModuleForInstalls(localPackage.ConfigPath);
                var requiredModules = allModules
                    .Where(x => !x.Optional).ToList();
                requiredModules.ForEach(x => { inputParameters.InstallationModuleIdsSelectedByUser.Add(x.Id); });
            }

            ConsoleCmd.ShowInfo(string.Format(CultureInfo.InvariantCulture, CommonResources.InstallationPackage, localPackage.Name,
                localPackage.Version));
            IPackageConfigWrapper configWrapper = new PackageConfigWrapper(localPackage.ConfigPath);
            // Property states are updated from the package config before the auto-fill step,
            // because that step only fills properties flagged as system properties.
            inputParameters.SystemProperties.UpdateSystemPropertiesStates(
                configWrapper.PropertyConfigDictionary);
            // Filling component paths before the check means auto-filled paths are validated
            // together with the ones the user supplied.
            AutoFillInnovatorComponentsProperties(inputParameters);

            if (!CheckInnovatorComponentsDirs(inputParameters))
            {
                return false;
            }

            return PerformUserAction(inputParameters);
        }

        /// <summary>
        /// Builds a fresh config wrapper on each call, so the module list is always read from
        /// configPath.
        /// </summary>
        public IList<ModuleForInstall> GetModuleForInstalls(string configPath)
        {
            IPackageConfigWrapper packageConfigWrapper = new PackageConfigWrapper(configPath);
            return packageConfigWrapper.GetModulesFromPackageConfigByConfigPath;
        }

        /// <summary>
        /// Every access builds new storage and reads the local packages again, so each lookup sees
        /// the current state of storage.
        /// </summary>
        public IList<GroupPackages> LocalPackages =>
            new LocalPackagesStorage(Logger.Instance.Log).LocalAvailableGroupPackages;

        /// <summary>
        /// Every access creates a new storage object and loads the public catalog again before
        /// returning the groups.
        /// </summary>
        public IList<GroupPackages> OnlinePackages
        {
            get
            {
                IOnlinePackagesStorage onlinePackagesStorage = new OnlinePackagesStorage();
                onlinePackagesStorage.LoadPublicPackages();
                return onlinePackagesStorage.OnlineAvailablePackages;
            }
        }

        /// <summary>
        /// An empty or null version selects the newest version with that name; any other value must
        /// match exactly, ignoring case.
        /// </summary>
        public Package GetLocalPackageByNameAndVersion(string name, string version)
        {
            return string.IsNullOrEmpty(version)
                ? GetPackageByName(LocalPackages, name)
                : GetPackageByNameAndVersion(LocalPackages, name, version);
        }

        public Package GetOnlinePackageByNameAndVersion(string name, string version)
        {
            return string.IsNullOrEmpty(version)
                ? GetPackageByName(OnlinePackages, name)
                : GetPackageByNameAndVersion(OnlinePackages, name, version);
        }

        /// <summary>
        /// Shows the storage's error message and returns false when creating the reference fails.
        /// </summary>
        private static bool CreateReferencePackage(string packageRealPath)
        {
            ILocalPackagesStorage localStorage = new LocalPackagesStorage(Logger.Instance.Log);
            var createPackageReferenceResult = localStorage.CreatePackageReference(
                packageRealPath, true);

            if (createPackageReferenceResult.IsFail)
            {
                ConsoleCmd.ShowError(createPackageReferenceResult.ErrorMessage);
                return false;
            }

            return true;
        }

        private static bool PackageNameIsValid(string packageName)
        {
            if (string.IsNullOrEmpty(packageName))
            {
                ConsoleCmd.ShowError(CommonResources.MissingPackageName);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Runs the action with no cancellation. A failure shows an error naming the ActionType; a
        /// Warning status prints each warning and still counts as success.
        /// </summary>
        private bool PerformUserAction(InputParameters inputParameters)
        {
            var packageManagerResult = _packageManager.PerformAction(inputParameters, System.Threading.CancellationToken.None);

            if (packageManagerResult.IsFail)
            {
                ConsoleCmd.ShowError(
                        CoreResources.OperationFailed.GetStringByFormat(inputParameters.ActionType));
                return false;
            }

            if (packageManagerResult.Status == StatusResult.Warning)
            {
                foreach (string warning in packageManagerResult.WarningMessages)
                {
                    ConsoleCmd.ShowWarning(warning);
                }
            }

            System.Console.WriteLine(CoreResources.OperationSucceeded.GetStringByFormat(inputParameters.ActionType));
            return true;
        }

        /// <summary>
        /// Compares names and versions after upper-casing them with the invariant culture, so
        /// "MyPkg" matches a group named "MYPKG". Groups with a null Name are skipped. Returns null
        /// when no group matches or the group has no such version.
        /// </summary>
        private static Package GetPackageByNameAndVersion(IList<GroupPackages> packageGroups, string name, string version)
        {
            name = name.ToUpperInvariant();
            var groupPackageItem = packageGroups.FirstOrDefault(x => x.Name != null && x.Name.ToUpperInvariant() == name.ToUpperInvariant());
            if (groupPackageItem != null)
            {
                version = version.ToUpperInvariant();
                return groupPackageItem.Packages.FirstOrDefault(y => y.Version.ToUpperInvariant() == version);
            }
            return null;
        }

        /// <summary>
        /// Finds the group in the same case-insensitive way as GetPackageByNameAndVersion and
        /// returns null when no group has that name.
        /// </summary>
        private static Package GetPackageByName(IList<GroupPackages> packageGroups, string name)
        {
            name = name.ToUpperInvariant();
            var groupPackageItem = packageGroups.FirstOrDefault(x => x.Name != null && x.Name.ToUpperInvariant() == name);
            if (groupPackageItem != null)
            {
                // The newest version is taken by ordering Version by its numeric parts and
                // keeping the last entry; null when the group has no packages.
                return groupPackageItem.Packages.OrderBy(x => System.Version.TryParse(x.Version, out var version) ? version : null).LastOrDefault();
            }
            return null;
        }

        /// <summary>
        /// Checks component paths and Installation.Dir, and reports only values that are set but
        /// point to a missing directory; empty values pass. Every message is joined with newlines
        /// into a single error. The query is lazy, so it runs once for Any and again for Join.
        /// </summary>
        private static bool CheckInnovatorComponentsDirs(InputParameters parameters)
        {
            var componentDirErrorMessages = parameters.SystemProperties.PropertyConfigFromDictionary
                .Select(p => p.Value)
                .Where(p =>
                    (ConstSystemProperties.InnovatorComponentsPropertyNames.Contains(p.Name)
                     || p.Name == "Installation.Dir")
                    && !string.IsNullOrEmpty(p.Value)
                    && !System.IO.Directory.Exists(p.Value))
                .Select(p => CoreResources.InnovatorComponentPathDoesNotExist.GetStringByFormat(p.Value, p.Label));

            if (componentDirErrorMessages.Any())
            {
                ConsoleCmd.ShowError(string.Join(System.Environment.NewLine, componentDirErrorMessages));
                return false;
            }

            return true;
        }

        /// <summary>
        /// Does nothing when Installation.Dir is empty. Otherwise it works out each component's
        /// path under that directory and fills the property only when that directory exists, the
        /// property is a system property and it has no value yet, so values the user entered are
        /// never replaced.
        /// </summary>
        private static void AutoFillInnovatorComponentsProperties(InputParameters parameters)
        {
            string installationDir = parameters.SystemProperties["Installation.Dir"].Value;

            if (string.IsNullOrEmpty(installationDir))
                return;

            Dictionary<string, string> innovatorComponentsMap = ConstSystemProperties.InnovatorComponentsPropertyNames
                .ToDictionary(p => p, p => p);

            // Keys are property names and values are the paths worked out from installationDir;
            // the loop below uses each key to find its property model.
            Dictionary<string, string> resolvedPaths =
                innovatorComponentsMap.ToDictionary(kvp => kvp.Key,
                    kvp => SystemProperties.ResolvePathForInnovatorComponentProperty(installationDir, kvp.Value));

            foreach (var path in resolvedPaths)
            {
                if (!FileManager.DirectroryExists(path.Value))
                {
                    continue;
                }

                var propertyModel = parameters.SystemProperties[path.Key];
                if (!propertyModel.SystemProperty || !string.IsNullOrEmpty(propertyModel.Value))
                {
                    continue;
                }

                propertyModel.Value = path.Value;
            }
        }
    }
}
