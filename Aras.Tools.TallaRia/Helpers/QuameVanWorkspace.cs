using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Aras.Tools.TallaRia.Constants;
using Aras.Tools.TallaRia.Models;

namespace Aras.Tools.TallaRia.Helpers
{
    /// <summary>
    /// Paths of the tool's workspace. The workspace folder lies in the user's local application data
    /// (on Linux $XDG_DATA_HOME, else ~/.local/share); each package has the folder
    /// &lt;workspace&gt;/&lt;name&gt;/&lt;version&gt; with its Backup and Logs folders. Paths of the
    /// current action come from the loaded input parameters.
    /// </summary>
    internal static class QuameVanWorkspace
    {
        private const string WorkspaceFolderName = "QuameVan";

        private static InputParameters InputParameters => QuameVanParameters.Instance.InputParameters;

        internal static string QuameVanFolder =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify), WorkspaceFolderName);

        /// <summary>
        /// The package's folder in the workspace, where its package.config or package.ref lies.
        /// </summary>
        internal static string PackagePath =>
            Path.Combine(QuameVanFolder, InputParameters.SystemProperties.PackageName.Value ?? string.Empty, InputParameters.SystemProperties.PackageVersion.Value ?? string.Empty);

        internal static string BackupFolderPath => Path.Combine(PackagePath, ConstFolderName.FolderBackup);

        internal static string LogsPath => Path.Combine(PackagePath, ConstFolderName.FolderLogs);

        /// <summary>
        /// Backup folder of the current session, named like its log folder.
        /// </summary>
        internal static string NextBackupFolder => Path.Combine(BackupFolderPath, QuameVanParameters.Instance.CurrentLogDir);

        internal static string CurrentBackupArchivePath => Path.Combine(NextBackupFolder, "CodeTree.zip");

        internal static string NewLogFilePath => Path.Combine(LogsPath, QuameVanParameters.Instance.CurrentLogDir, "QuameVan.log");

        internal static string NewImportLogFilePath => Path.Combine(LogsPath, QuameVanParameters.Instance.CurrentLogDir, "Import.log");

        internal static string PackageConfigPath => InputParameters.PackageConfigPath;

        /// <summary>
        /// The folder the package's files are in (for a download, the folder it is unpacked to).
        /// </summary>
        internal static string PackageRefPath => InputParameters.PackageRealPath;

        /// <summary>
        /// The downloaded archive, beside the package's version folders.
        /// </summary>
        internal static string PackageZipPath => PackagePath + ".zip";

        internal static string RestorePointFilePath => Path.Combine(QuameVanFolder, "RestorePoint.json");

        /// <summary>
        /// The component folders that are set: what a code tree backup archives and a restore puts
        /// back.
        /// </summary>
        internal static IList<string> ListDirectoriesForBakcupOrRestore =>
            InputParameters.SystemProperties.PropertyConfigFromDictionary.Values
                .Where(property => property is PropertyForBackupModel && !string.IsNullOrEmpty(property.Value))
                .Select(property => property.Value)
                .ToList();
    }
}
