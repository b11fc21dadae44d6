/*
 * Holds one package's details for the application: identity, labels, compatibility, paths, and
 * backup and dependency switches.
 */
using Aras.Tools.TallaRia.Extensions;

namespace Aras.Tools.TallaRia.Models
{
    public class Package
    {
        private string _versionLabel;
        private string _label;

        /// <summary>
        /// A new package starts not broken, not a reference and compatible, with backup off and
        /// both git backup and dependency checks on.
        /// </summary>
        public Package()
        {
            IsBroken = false;
            IsPackageReference = false;
            DoBackupAvailable = false;
            DoBackupCodeTreeToGit = true;
            CheckPackageLevelDependency = true;
            IsCompatible = true;
        }

        /// <summary>
        /// Fills the "{0} {1}" template with Name then Version through the GetStringByFormat
        /// extension.
        /// </summary>
        public string FullName => "{0} {1}".GetStringByFormat(Name, Version);

        public string PackageId { get; set; }

        public string Name { get; set; }

        public string Label
        {
            // Falls back to Version while the stored label is null or empty, so a package with no
            // label shows its version; assigning an empty string brings the fallback back.
            get => string.IsNullOrEmpty(_label) ? Version : _label;

            set => _label = value;
        }

        public string Version { get; set; }

        public string VersionLabel
        {
            // Same fallback as Label: a null or empty stored value returns Version.
            get => string.IsNullOrEmpty(_versionLabel) ? Version : _versionLabel;

            set => _versionLabel = value;
        }

        public string Compatibility { get; set; }

        public string Description { get; set; }

        public string Owner { get; set; }

        public string Copyright { get; set; }

        public string PackageType { get; set; }

        public string PackageIcon { get; set; }

        public bool IsBroken { get; set; }

        public bool IsCompatible { get; set; }

        public string ErrorMessage { get; set; }

        public string ConfigPath { get; set; }

        public string DownloadUniformResourceLocator { get; set; }

        public bool IsPackageReference { get; set; }

        public string PackagePath { get; set; }

        public string PackageRealPath { get; set; }

        public bool DoBackupAvailable { get; set; }

        public bool DoBackupCodeTreeToGit { get; set; }

        public bool CheckPackageLevelDependency { get; set; }

        public string BackupPath { get; set; }

        public string LogPath { get; set; }

        public string MoreInformationLink { get; set; }

        public string ToolMinVersion { get; set; }
    }
}
