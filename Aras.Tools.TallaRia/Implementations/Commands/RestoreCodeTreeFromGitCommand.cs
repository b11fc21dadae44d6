/*
 * Restores changed files from git for each module recorded in the restore point, stopping at the
 * first failed restore.
 */
using System.Threading;
using System.Linq;

using Aras.Tools.TallaRia.Interfaces;
using Aras.Tools.TallaRia.Models;

namespace Aras.Tools.TallaRia.Implementations.Commands
{
  internal class RestoreCodeTreeFromGitCommand : ICommand
  {
    private readonly IBackupManager _backupManager;
    private readonly RestorePoint _restorePoint;

    internal RestoreCodeTreeFromGitCommand(IBackupManager backupManager, RestorePoint restorePoint)
    {
      _backupManager = backupManager;
      _restorePoint = restorePoint;
    }

    public OperationResult Execute(CancellationToken cancellationToken)
    {
      Logger.Instance.WriteLog.Info("System restore using git started");

      OperationResult result = new OperationResult();

      // Modules with no changed files are skipped. The query is lazy and is evaluated by the loop.
      var modulesWrittenToFile = _restorePoint.DataForRestoreModules.Where(restoreModule => restoreModule.ChangedModulesFiles.Any());

      foreach (var dataForRestoreModule in modulesWrittenToFile)
      {
        // Modules that do not use git are passed over without changing the result.
        if (dataForRestoreModule.UsingOfGit)
        {
          result = _backupManager.RestoreCodeTreeFromGit(dataForRestoreModule.GitRepositoryPath, dataForRestoreModule.ChangedModulesFiles);

          if (result.IsFail)
            break;
        }
      }

      Logger.Instance.WriteLog.Info("System restore using git finished");
      // Returns a new result when no module was restored, otherwise the last restore's result. The
      // finished message is logged even after a failure.
      return result;
    }
  }
}
