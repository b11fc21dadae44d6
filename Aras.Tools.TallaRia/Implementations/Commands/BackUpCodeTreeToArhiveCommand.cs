/*
 * Backs up the workspace's code tree: it passes the static workspace's list of directories for
 * backup or restore, and its current archive path, to the backup manager and returns the manager's
 * result unchanged.
 */
using System.Threading;
using Aras.Tools.TallaRia.Helpers;
using Aras.Tools.TallaRia.Interfaces;
using Aras.Tools.TallaRia.Models;

namespace Aras.Tools.TallaRia.Implementations.Commands
{
    internal class BackUpCodeTreeToArhiveCommand : ICommand
    {
        private readonly IBackupManager _backupManager;

        internal BackUpCodeTreeToArhiveCommand(IBackupManager backupManager)
        {
            _backupManager = backupManager;
        }

        public OperationResult Execute(CancellationToken cancellationToken)
        {
            // Both values are read from the static workspace when Execute runs, so they must be
            // set before then; the cancellation token is not passed on.
            return _backupManager.BackupCodeTreeToArchive(QuameVanWorkspace.ListDirectoriesForBakcupOrRestore, QuameVanWorkspace.CurrentBackupArchivePath);
        }
    }
}
