using log4net;
using System;
using Aras.Tools.TallaRia.Interfaces;
using Aras.Tools.TallaRia.Models;
using Aras.Tools.TallaRia.Resources;

namespace Aras.Tools.TallaRia.Implementations
{
    /// <summary>
    /// The class implements instantiation of the managers responsible for the launch of the update
    /// </summary>
    internal class ManagersContainer : IManagersContainer
    {
        private InputParameters _inputParameters;
        #region
        private IDownloadPackage downloadPackage;
        private IBackupManager backupManager;
        private IDirectoryCreator directoryCreator;
        private IPackageStructure packageStructure;
        private IArchiver archiver;
        private IInstallationModule installationModule;
        private IPackageConfigWrapper packageConfigWrapper;
        private ILoadDataFromInnovator loadDataFromInnovator;
        private IQuameVanServiceWrapper quameVanServiceWrapper;
        private ISubscriberDownloadPackage subscriberDownloadPackage;
        #endregion

        /// <summary>
        /// The constructor which provides instantiate of ManagersContainer.
        /// It is recommended to use after call LoadDataIntoManager()
        /// </summary>
        internal ManagersContainer(ILog log)
        {
            if (log == null)
            {
                throw new ArgumentNullException(nameof(log));
            }
            Logger.Instance.Initialize(log);
        }

        /// <summary>
        /// The method which provides loading data into ManagersContainer
        /// </summary>
        /// <param name="inputParameters"></param>
        public void LoadDataIntoManager(InputParameters inputParameters)
        {
            if (inputParameters == null)
            {
                throw new ArgumentNullException(nameof(inputParameters));
            }
            // Only null is rejected; an empty path passes and fails later where the config is
            // opened.
            if (inputParameters.PackageConfigPath == null)
            {
                throw new ArgumentException(CommonResources.ErrorMsgInvalidArgumentExceptionPackageConfigPath);
            }
            _inputParameters = inputParameters;
            // Stores this container in the log repository properties so log components can reach
            // it.
            Logger.Instance.WriteLog.Logger.Repository.Properties["ManagersContainer"] = this;

        }

        /// <summary>
        /// Provides a downloaded package for automatic installation (UpdaterTask)
        /// </summary>
        public IDownloadPackage DownloadPackage
        {
            // Every manager is created lazily on first access and then reused; the getters are not
            // synchronised, so concurrent first access can create two instances.
            get { return downloadPackage ?? (downloadPackage = new DownloadPackage()); }
        }

        /// <summary>
        /// The manager which provides backup of files
        /// </summary>
        public IBackupManager BackupManager
        {
            get { return backupManager ?? (backupManager = new BackupManager()); }
        }

        /// <summary>
        /// The manager which provides creation os directories
        /// </summary>
        public IDirectoryCreator DirectoryCreator
        {
            get { return directoryCreator ?? (directoryCreator = new DirectoryCreator()); }
        }

        /// <summary>
        /// The manager which provides validation of a package according to configPath
        /// </summary>
        public IPackageStructure PackageStructure
        {
            // Depends on LoadDataIntoManager having run; before that _inputParameters is null and
            // this getter throws a NullReferenceException.
            get { return packageStructure ?? (packageStructure = new PackageStructure(_inputParameters.PackageConfigPath)); }
        }

        /// <summary>
        /// The manager which provides packaring of the files in zip-archive
        /// </summary>
        public IArchiver Archiver
        {
            get { return archiver ?? (archiver = new Archiver()); }
        }

        /// <summary>
        /// The manager which provides installation of the package
        /// </summary>
        public IInstallationModule InstallationModule
        {
            // Shares the cached PackageConfigWrapper and BackupManager, so all of them see the
            // same config and backup state.
            get { return installationModule ?? (installationModule = new InstallationModule(PackageConfigWrapper, BackupManager, _inputParameters)); }
        }

        /// <summary>
        /// The class is a wrapper for PackageConfig
        /// </summary>
        public IPackageConfigWrapper PackageConfigWrapper
        {
            get { return packageConfigWrapper ?? (packageConfigWrapper = new PackageConfigWrapper(_inputParameters.PackageConfigPath, _inputParameters.SystemProperties)); }
        }

        /// <summary>
        /// The manager which provides get data from Innovator
        /// </summary>
        public ILoadDataFromInnovator LoadDataFromInnovator
        {
            get
            {
                // Checked on every access, even after the instance is cached, so clearing a
                // property later makes this getter throw; the message names the missing setting.
                if (string.IsNullOrEmpty(_inputParameters.SystemProperties.InnovatorUrl.Value))
                {
                    throw new ArgumentException("Innovator.URL");
                }
                if (string.IsNullOrEmpty(_inputParameters.SystemProperties.InnovatorDb.Value))
                {
                    throw new ArgumentException("Innovator.DB");
                }
                if (string.IsNullOrEmpty(_inputParameters.SystemProperties.InnovatorUserName.Value))
                {
                    throw new ArgumentException("Innovator.Username");
                }
                if (string.IsNullOrEmpty(_inputParameters.SystemProperties.InnovatorPassword.Value))
                {
                    throw new ArgumentException("Innovator.Password");
                }
                return loadDataFromInnovator ?? (loadDataFromInnovator = new LoadDataFromInnovator(
                    _inputParameters.SystemProperties.InnovatorUrl.Value,
                    _inputParameters.SystemProperties.InnovatorDb.Value,
                    _inputParameters.SystemProperties.InnovatorUserName.Value,
                    _inputParameters.SystemProperties.InnovatorPassword.Value)
                );
            }
        }

        /// <summary>
        /// Provides QuameVanServiceWrapper
        /// </summary>
        public IQuameVanServiceWrapper QuameVanServiceWrapper
        {
            get { return quameVanServiceWrapper ?? (quameVanServiceWrapper = new QuameVanServiceWrapper()); }
        }

        /// <summary>
        /// Provides a manager for sending download migration package request
        /// </summary>
        public ISubscriberDownloadPackage SubscriberDownloadPackage
        {
            get { return subscriberDownloadPackage ?? (subscriberDownloadPackage = new SubscriberDownloadPackage(QuameVanServiceWrapper)); }
        }
    }
}
