/*
 * Installs a package by running steps fixed at construction from the shared input parameters.
 * These are optional directory creation, compatibility check and data load, then backup, module
 * install and git repository removal, and a success report when all four Innovator credentials are
 * set. Execute runs the steps in order. On the first failed step, or on any exception other than
 * thread abort, it runs UndoInstallCommand and a failure report before returning or rethrowing.
 * After full success the restore point is removed.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using Aras.Tools.TallaRia.Extensions;
using Aras.Tools.TallaRia.Interfaces;
using Aras.Tools.TallaRia.Models;
using Aras.Tools.TallaRia.Resources;

using static Aras.Tools.TallaRia.Helpers.QuameVanParameters;


namespace Aras.Tools.TallaRia.Implementations.Commands.CompositeCommands
{
  internal class InstallCommand : ICommand
  {
    private readonly IList<ICommand> _commandsList;
    private readonly IManagersContainer _managersContainer;

    internal InstallCommand(IManagersContainer managersContainer)
    {
      _managersContainer = managersContainer;
      _commandsList = new List<ICommand>();

      // Added whenever either backup flag is set, ahead of the steps that write backups.
      if (Instance.InputParameters.BackupDb || Instance.InputParameters.BackupCodeTree)
      {
        _commandsList.Add(new CreateDirectoriesCommand(managersContainer.DirectoryCreator));
      }

      if (Instance.InputParameters.CheckPackageLevelDependency && !Instance.InputParameters.SkipInnovatorVersionValidation)
      {
        _commandsList.Add(new CheckCompatibilityPackageCommand(managersContainer.PackageConfigWrapper, Instance.InputParameters));
      }

      if (Instance.InputParameters.BackupDb)
      {
        _commandsList.Add(new LoadDataFromInnovatorCommand(managersContainer.LoadDataFromInnovator));
      }

      // BackupCommand is always added. It picks its own steps and may run none.
      _commandsList.Add(new BackupCommand(managersContainer));
      _commandsList.Add(new InstallModuleCommand(managersContainer.InstallationModule));
      _commandsList.Add(new RemoveGitRepositoryCommand());

      if (AreInnovatorCredentialsProvided())
      {
        _commandsList.Add(
          new ReportUpdateInstallDataCommand(managersContainer.LoadDataFromInnovator, CommonResources.MsgSuccess));
      }
    }

    public OperationResult Execute(CancellationToken cancellationToken)
    {
      // This lookup sits outside the try block, so a failure here skips both the undo and the
      // failure report.
      Logger.Instance.WriteLog.Info(CommonResources.InstallationPackageStarted.GetStringByFormat(
        _managersContainer.PackageConfigWrapper.PackageConfig.PackageInfo.Name,
        _managersContainer.PackageConfigWrapper.PropertyConfigDictionary["Package.Dir"].Value));

      OperationResult result = new OperationResult();
      try
      {
        foreach (var command in _commandsList)
        {
          result = command.Execute(cancellationToken);
          if (result.IsFail)
          {
            Logger.Instance.WriteLog.Error($"{command}: {result.ErrorMessage}");
            /*Undo*/
            new UndoInstallCommand(_managersContainer).Execute(cancellationToken);
            // The undo's own result is discarded. The failure report runs only when credentials
            // are complete.
            ReportFailure(cancellationToken);
            return result;
          }
        }

        // Reached only when every step succeeded. Removing the restore point means a later
        // UndoInstallCommand builds no restore steps.
        RestorePointWrapper.Remove();
        Logger.Instance.WriteLog.Info(CommonResources.InstallationPackageFinished);
      }
      catch (ThreadAbortException)
      {
        /* do nothing */
        throw;
      }
      catch (Exception ex)
      {
        Logger.Instance.WriteLog.Error(ex);
        /*Undo*/
        new UndoInstallCommand(_managersContainer).Execute(cancellationToken);
        ReportFailure(cancellationToken);
        throw;
      }

      return result;
    }

    /// <summary>
    /// All four values must be non-empty. If any one is missing, both the success report and the
    /// failure report are turned off.
    /// </summary>
    private static bool AreInnovatorCredentialsProvided()
    {
      SystemProperties systemProperties = Instance.InputParameters.SystemProperties;
      return !string.IsNullOrEmpty(systemProperties.InnovatorUrl.Value)
        && !string.IsNullOrEmpty(systemProperties.InnovatorDb.Value)
        && !string.IsNullOrEmpty(systemProperties.InnovatorUserName.Value)
        && !string.IsNullOrEmpty(systemProperties.InnovatorPassword.Value);
    }

    private void ReportFailure(CancellationToken cancellationToken)
    {
      if (!AreInnovatorCredentialsProvided())
        return;

      try
      {
        new ReportUpdateInstallDataCommand(_managersContainer.LoadDataFromInnovator, CommonResources.MsgFail)
          .Execute(cancellationToken);
      }
      catch (Exception reportEx)
      {
        // A failing report is only logged as a warning, so it cannot replace the install failure
        // or exception that led to it.
        Logger.Instance.WriteLog.Warn(reportEx);
      }
    }
  }
}
