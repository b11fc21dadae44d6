/*
 * Runs the backup steps chosen from the shared input parameters in parallel, waits for all of
 * them, and returns the first failed result in list order. The step list is fixed at construction,
 * so parameter changes made afterwards are not seen. With no step chosen, Execute returns a newly
 * created result without running anything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Aras.Tools.TallaRia.Implementations.Commands.AsyncCommands;
using Aras.Tools.TallaRia.Interfaces;
using Aras.Tools.TallaRia.Models;

using static Aras.Tools.TallaRia.Helpers.QuameVanParameters;


namespace Aras.Tools.TallaRia.Implementations.Commands.CompositeCommands
{
  internal class BackupCommand : ICommand
  {
    private readonly IList<IAsyncCommand> _acyncCommandsList;
    private readonly IManagersContainer _managersContainer;

    internal BackupCommand(IManagersContainer managersContainer)
    {
      _managersContainer = managersContainer;
      _acyncCommandsList = GetAsyncCommandsList();
    }

    public OperationResult Execute(CancellationToken cancellationToken)
    {
      OperationResult result = new OperationResult();
      try
      {
        var tasks = new Task<OperationResult>[_acyncCommandsList.Count];
        for (var i = 0; i < tasks.Length; i++)
        {
          tasks[i] = _acyncCommandsList[i].Execute();
        }

        // WaitAll rethrows task exceptions wrapped in an AggregateException, which the general
        // catch below logs and rethrows.
        Task.WaitAll(tasks.ToArray());

        if (tasks.Any(task => task.Result.IsFail))
        {
          // First in list order, not in completion order. Other failures are neither logged nor
          // returned.
          result = tasks.First(task => task.Result.IsFail).Result;
          Logger.Instance.WriteLog.Error(result.ErrorMessage);
          return result;
        }
      }
      catch (ThreadAbortException)
      {
        /* do nothing */
        throw;
      }
      catch (Exception ex)
      {
        Logger.Instance.WriteLog.Error(ex);
        throw;
      }

      return result;
    }

    private IList<IAsyncCommand> GetAsyncCommandsList()
    {
      IList<IAsyncCommand> tasksList = new List<IAsyncCommand>();

      // Only a code-tree backup can be added, so a database-only backup leaves this list empty.
      if (Instance.InputParameters.BackupCodeTree)
      {
        tasksList.Add(new BackUpCodeTreeToArhiveCommandAsync(_managersContainer.BackupManager));
      }

      return tasksList;
    }
  }
}
