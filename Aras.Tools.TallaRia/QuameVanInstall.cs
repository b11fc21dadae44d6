/*
 * Runs one tool action. It loads the input parameters into the shared QuameVanParameters
 * singleton, fills a ManagersContainer, opens a fresh log directory and file, and executes the
 * command that CommandFactory picks for the action type. A loading failure is logged and returned
 * without running anything. The per-run log appender is removed in a finally block whatever
 * happens.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using Aras.Tools.TallaRia.Helpers;
using Aras.Tools.TallaRia.Implementations;
using Aras.Tools.TallaRia.Implementations.Factories;
using Aras.Tools.TallaRia.Interfaces;
using Aras.Tools.TallaRia.Interfaces.Factories;
using Aras.Tools.TallaRia.Models;
using log4net;

namespace Aras.Tools.TallaRia
{
    public class QuameVanInstall
    {
        private readonly ILog _log;

        /// <summary>
        /// Uses a logger named after this class.
        /// </summary>
        public QuameVanInstall() : this(LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType)) { }
        public QuameVanInstall(ILog log)
        {
            _log = log;
        }

        /// <summary>
        /// Selected language packs are stored on the singleton before the shared overload loads the
        /// rest.
        /// </summary>
        public OperationResult PerformAction(InputParameters inputPropertyPackage, IList<SelectedLanguagePackage> selectedLanguages, CancellationToken cancellationToken)
        {
            QuameVanParameters.Instance.SetSelectedLanguagePacks(selectedLanguages);
            return PerformAction(inputPropertyPackage, cancellationToken);
        }
        public OperationResult PerformAction(InputParameters inputPropertyPackage, CancellationToken cancellationToken)
        {
            ICommand command;
            IManagersContainer container = new ManagersContainer(_log);
            OperationResult operationResult = QuameVanParameters.Instance.LoadingInitialData(inputPropertyPackage);
            // A failed load or null input returns the loading result unchanged.
            if (operationResult.IsFail || inputPropertyPackage == null)
            {
				Logger.Instance.WriteLog.Error(operationResult.ErrorMessage);
                return operationResult;
            }
            try
            {
                if (operationResult.Status == StatusResult.Warning)
                {
                    // This warning goes to whatever log output was active before the per-run log
                    // file below is set.
                    Logger.Instance.WriteLog.Warn(operationResult.Warnings);
                }
                // UndoDownload runs without loading data into the managers.
                if (inputPropertyPackage.ActionType != ActionType.UndoDownload)
                    container.LoadDataIntoManager(QuameVanParameters.Instance.InputParameters);

                QuameVanParameters.Instance.NewLogDir();
                Logger.SetOutputPathLog(QuameVanWorkspace.NewLogFilePath, inputPropertyPackage.LogLevel);
                ICommandFactory commandFactory = new CommandFactory(container);
                command = commandFactory.GetCommand(inputPropertyPackage.ActionType);
                // With no command for the action type, the loading result, possibly a warning, is
                // returned.
                if (command != null)
                    operationResult = command.Execute(cancellationToken);
            }
            finally
            {
                Logger.DeleteAppender();
            }
            return operationResult;
        }     
    }
}
