/*
 * Rolls an install back from the saved restore point. If one exists at construction, it queues a
 * git-based code-tree restore and a git repository removal. Execute runs these in order and stops
 * on the first failure. The restore point is removed only after all steps succeed, so a failed
 * undo leaves it in place.
 */
using System.Collections.Generic;
using System.Threading;
using Aras.Tools.TallaRia.Interfaces;
using Aras.Tools.TallaRia.Models;

namespace Aras.Tools.TallaRia.Implementations.Commands.CompositeCommands
{
  internal class UndoInstallCommand : ICommand
  {
    /// <summary>
    /// Static, so undo steps from different instances never run at the same time. The lock is taken
    /// per step, so two undos may still interleave between steps.
    /// </summary>
    private static readonly object UndoLock = new object();

    private readonly IList<ICommand> _commandsList;
    private readonly IManagersContainer _managersContainer;

    internal UndoInstallCommand(IManagersContainer managersContainer)
    {
      _commandsList = new List<ICommand>();
      _managersContainer = managersContainer;

      // With no restore point the list stays empty, and Execute only removes the restore point.
      if (RestorePointWrapper.IsExists())
      {
        CreateCommandList();
      }
    }

    public OperationResult Execute(CancellationToken cancellationToken)
    {
      OperationResult result = new OperationResult();

      foreach (var command in _commandsList)
      {
        lock (UndoLock)
        {
          result = command.Execute(cancellationToken);

          if (result.IsFail)
          {
            Logger.Instance.WriteLog.Error($"{command}: {result.ErrorMessage}");
            return result;
          }
        }
      }

      RestorePointWrapper.Remove();
      return result;
    }

    private void CreateCommandList()
    {
      _commandsList.Add(new RestoreCodeTreeFromGitCommand(_managersContainer.BackupManager, RestorePointWrapper.Get()));
      _commandsList.Add(new RemoveGitRepositoryCommand());
    }
  }
}
