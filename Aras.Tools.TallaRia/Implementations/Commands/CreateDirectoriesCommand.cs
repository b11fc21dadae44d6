/*
 * Creates the working folders for a run by passing five paths from the static workspace to the
 * directory creator as one batch. The creator's single combined result is returned.
 */
using System.Collections.Generic;
using System.Threading;
using Aras.Tools.TallaRia.Helpers;
using Aras.Tools.TallaRia.Interfaces;
using Aras.Tools.TallaRia.Models;

namespace Aras.Tools.TallaRia.Implementations.Commands
{
    internal class CreateDirectoriesCommand : ICommand
    {
        private readonly IDirectoryCreator _directoryCreator;

        internal CreateDirectoriesCommand(IDirectoryCreator directoryCreator)
        {
            _directoryCreator = directoryCreator;
        }

        public OperationResult Execute(CancellationToken cancellationToken)
        {
            // The paths are read from the workspace each time Execute runs, so a later change to
            // the workspace is picked up. The list keeps this order when handed over.
            IList<string> directoriesToCreate = new List<string>
            {
                QuameVanWorkspace.QuameVanFolder,
                QuameVanWorkspace.PackagePath,
                QuameVanWorkspace.BackupFolderPath,
                QuameVanWorkspace.LogsPath,
                QuameVanWorkspace.NextBackupFolder
            };

            return _directoryCreator.CreateDirectories(directoriesToCreate);
        }
    }
}
