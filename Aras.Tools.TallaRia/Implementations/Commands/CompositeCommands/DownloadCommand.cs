/*
 * Downloads a package, unpacks it and checks its structure as three steps run in order, stopping
 * at the first failing step and returning its result. The config wrapper for the structure check
 * is created when this command is built, before any download runs.
 */
using System.Collections.Generic;
using System.Threading;
using Aras.Tools.TallaRia.Interfaces;
using Aras.Tools.TallaRia.Models;

namespace Aras.Tools.TallaRia.Implementations.Commands.CompositeCommands
{
  internal class DownloadCommand : ICommand
  {
    private readonly IList<ICommand> _commandsList;

    internal DownloadCommand(IManagersContainer managersContainer)
    {
      _commandsList = new List<ICommand>
      {
        new DownloadPackageCommand(managersContainer.DownloadPackage),
        new DecompressZipCommand(managersContainer.Archiver),
        new CheckStructureCommand(managersContainer.PackageStructure, new PackageConfigWrapper(Helpers.QuameVanWorkspace.PackageConfigPath))
      };
    }

    public OperationResult Execute(CancellationToken cancellationToken)
    {
      Logger.Instance.WriteLog.Info("Downloading of the package started");

      OperationResult result = new OperationResult();
      try
      {
        foreach (var command in _commandsList)
        {
          result = command.Execute(cancellationToken);
          if (result.IsFail)
          {
            // The step's ToString value identifies it in the log.
            Logger.Instance.WriteLog.Error($"{command}: {result.ErrorMessage}");
            return result;
          }
        }

        Logger.Instance.WriteLog.Info("Downloading of package finished");
      }
      catch (ThreadAbortException)
      {
        /* do nothing */
        throw;
      }
      catch (System.Exception ex)
      {
        // Exceptions from any step are logged and then rethrown unchanged to the caller.
        Logger.Instance.WriteLog.Error(ex);
        throw;
      }

      // On success this is the last step's result.
      return result;
    }
  }
}
