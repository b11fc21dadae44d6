/*
 * Deletes the downloaded package zip from the workspace and returns a new result. Any exception
 * from the delete is logged and rethrown.
 */
using Aras.Tools.TallaRia.Models;
using System.Threading;
using Aras.Tools.TallaRia.Helpers;
using Aras.Tools.TallaRia.Interfaces;
using System;

namespace Aras.Tools.TallaRia.Implementations.Commands.CompositeCommands
{
  internal class UndoDownloadPackageCommand : ICommand
  {
    public OperationResult Execute(CancellationToken cancellationToken)
    {
      Logger.Instance.WriteLog.Info("Undo downloading of the package started");

      OperationResult result = new OperationResult();

      try
      {
        FileManager.DeleteFile(QuameVanWorkspace.PackageZipPath);
        Logger.Instance.WriteLog.Info("Undo downloading of the package finished");
      }
      catch (Exception ex)
      {
        Logger.Instance.WriteLog.Error(ex);
        throw;
      }

      // This result is never set to fail here, so errors reach the caller only as exceptions.
      return result;
    }
  }
}
