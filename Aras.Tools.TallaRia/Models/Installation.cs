/*
 * Holds the installation element: its module list and three switches for backup, git backup of the
 * code tree and package-level dependency checks.
 */
using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace Aras.Tools.TallaRia.Models
{
    [XmlRoot("installation")]
    public class Installation
    {
        /// <summary>
        /// When their attributes are absent, do_backup is false while do_backup_code_tree_to_git
        /// and check_package_level_dependency are true.
        /// </summary>
        public Installation()
        {
            DoBackup = false;
            DoBackupCodeTreeToGit = true;
            Modules = new Collection<ModuleInstallation>();
            CheckPackageLevelDependency = true;
        }

        [XmlElement("module")]
        public Collection<ModuleInstallation> Modules { get; private set; }

        [XmlAttribute("do_backup")]
        public bool DoBackup { get; set; }

        [XmlAttribute("do_backup_code_tree_to_git")]
        public bool DoBackupCodeTreeToGit { get; set; }

        [XmlAttribute("check_package_level_dependency")]
        public bool CheckPackageLevelDependency { get; set; }
    }
}
