/*
 * Fetches a package through the subscriber download step, unpacks it and checks its structure,
 * running the three steps in order and returning the first failed step's result. Apart from its
 * first step and log text it matches DownloadCommand. Exceptions are logged and rethrown
 * unchanged.
 */
using System.Collections.Generic;
using System.Threading;
using Aras.Tools.TallaRia.Interfaces;
using Aras.Tools.TallaRia.Models;
using Aras.Tools.TallaRia.Helpers;

namespace Aras.Tools.TallaRia.Implementations.Commands.CompositeCommands
{
  internal class SubscriberDownloadCommand : ICommand
  {
    private readonly IList<ICommand> _commandsList;

    internal SubscriberDownloadCommand(IManagersContainer managersContainer)
    {
      _commandsList = new List<ICommand>
      {
        new SubscriberDownloadPackageCommand(managersContainer.SubscriberDownloadPackage),
        new DecompressZipCommand(managersContainer.Archiver),
        new CheckStructureCommand(managersContainer.PackageStructure, new PackageConfigWrapper(QuameVanWorkspace.PackageConfigPath))
      };
    }

    public OperationResult Execute(CancellationToken cancellationToken)
    {
      Logger.Instance.WriteLog.Info("Subscriber downloading of the package started");

      OperationResult result = new OperationResult();
      try
      {
        foreach (var command in _commandsList)
        {
          result = command.Execute(cancellationToken);
          if (result.IsFail)
          {
            Logger.Instance.WriteLog.Error($"{command}: {result.ErrorMessage}");
            return result;
          }
        }

        // Logged only when every step succeeded.
        Logger.Instance.WriteLog.Info("Subscriber downloading of package finished");
      }
      catch (ThreadAbortException)
      {
        /* do nothing */
        throw;
      }
      catch (System.Exception ex)
      {
        Logger.Instance.WriteLog.Error(ex);
        throw;
      }

      // On success this is the last step's result.
      return result;
    }
  }
}
