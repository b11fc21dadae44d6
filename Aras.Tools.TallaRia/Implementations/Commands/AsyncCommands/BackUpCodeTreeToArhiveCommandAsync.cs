/*
 * Runs the backup manager's code-tree archiving on a thread-pool task. The workspace's directory
 * list and archive path are read inside the lambda, so they take their values when the task runs.
 */
using System.Threading.Tasks;
using Aras.Tools.TallaRia.Interfaces;
using Aras.Tools.TallaRia.Models;
using Aras.Tools.TallaRia.Helpers;

namespace Aras.Tools.TallaRia.Implementations.Commands.AsyncCommands
{
  internal class BackUpCodeTreeToArhiveCommandAsync : IAsyncCommand
  {
    private readonly IBackupManager _backupManager;

    internal BackUpCodeTreeToArhiveCommandAsync(IBackupManager backupManager)
    {
      _backupManager = backupManager;
    }

    public async Task<OperationResult> Execute()
    {
      return await Task.Run(
        () => _backupManager.BackupCodeTreeToArchive(
          QuameVanWorkspace.ListDirectoriesForBakcupOrRestore,
          QuameVanWorkspace.CurrentBackupArchivePath));
    }
  }
}
