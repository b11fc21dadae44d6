using Aras.Tools.TallaRia.Models;

namespace Aras.Tools.TallaRia.Interfaces
{
    /// <summary>
    /// The managers one action of the tool works with, created on first use from the loaded input
    /// parameters.
    /// </summary>
    internal interface IManagersContainer
    {
        void LoadDataIntoManager(InputParameters inputParameters);

        IDownloadPackage DownloadPackage { get; }

        IBackupManager BackupManager { get; }

        IDirectoryCreator DirectoryCreator { get; }

        IPackageStructure PackageStructure { get; }

        IArchiver Archiver { get; }

        IInstallationModule InstallationModule { get; }

        IPackageConfigWrapper PackageConfigWrapper { get; }

        ILoadDataFromInnovator LoadDataFromInnovator { get; }

        IQuameVanServiceWrapper QuameVanServiceWrapper { get; }

        ISubscriberDownloadPackage SubscriberDownloadPackage { get; }
    }
}
