/*
 * Applies database patches listed in a manifest file to an Innovator server. The four connection
 * settings are checked first, then a logged-in connection helper and an upgrade context with its
 * own new log file are built and handed to ImportExportManager together with a factory that
 * collects status, warning and error messages. After the manifest has been applied, the collected
 * error text decides whether the task fails, so errors reported through the factory rather than
 * thrown still stop the build.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Threading;
using Aras.IOM;
using Aras.Tools.TallaRia.Exceptions;
using Aras.Tools.TallaRia.Extensions;
using Aras.Tools.TallaRia.Helpers;
using Aras.Tools.TallaRia.Implementations;
using Aras.Tools.TallaRia.Implementations.Factories;
using Aras.Tools.TallaRia.Models;
using Aras.Tools.TallaRia.Resources;
using Aras.Tools.TallaRia.Tasks.Common;
using Aras.Tools.SolutionUpgrade;
using Aras.Tools.SolutionUpgrade.DBPatches;

namespace Aras.Tools.TallaRia.Tasks;

/// <summary>Class for executing Import of custom database patches to Innovator.</summary>
/// <seealso cref="Aras.Tools.TallaRia.Tasks.ImportLanguagePackTask" />
internal class ImportDBPatchTask(ImportDBPatch importDBPatch, InputParameters inputParameters) : BaseTask(importDBPatch.FailOnError)
{
    #region Private fields

    private readonly ImportDBPatch _importDBPatch = importDBPatch;

    private readonly InputParameters _inputParameters = inputParameters;

    #endregion

    /// <summary>Execute import of database patches to Innovator.</summary>
    protected override void ExecuteTask(CancellationToken cancellationToken)
    {
        //Validate the mandatory parameters for the imported.
        string errorMessage = ValidationValue.CheckValueOnNullOrEmpty(new Dictionary<string, object>
        {
            { _inputParameters.SystemProperties.InnovatorUrl.Name, _inputParameters.SystemProperties.InnovatorUrl.Value },
            { _inputParameters.SystemProperties.InnovatorDb.Name, _inputParameters.SystemProperties.InnovatorDb.Value },
            { _inputParameters.SystemProperties.InnovatorUserName.Name, _inputParameters.SystemProperties.InnovatorUserName.Value },
            { _inputParameters.SystemProperties.InnovatorPassword.Name, _inputParameters.SystemProperties.InnovatorPassword.Value }
        });
        // A message for each empty connection setting is returned, and the import stops before
        // any login is made.
        if (!string.IsNullOrEmpty(errorMessage))
        {
            throw new ArgumentNullException(errorMessage, CommonResources.MsgArgumentsForImportEmpty.GetStringByFormat(errorMessage));
        }

        // Login happens here, before the context and its log file are created on the next lines.
        CItemHelper cItemHelper = CreateCItemHelper();
        IMessagesFactory messagesFactory = new MessagesFactory(new StatusMessage(), new WarningMessage(), new ErrorMessage());
        // The same factory instance is kept so its error message can be read back after the
        // import.
        var importExportManager = new ImportExportManager(CreateContext(), messagesFactory, cItemHelper);
        // When no update folder is given, patches are looked up next to the manifest, e.g.
        // "patches/manifest.xml" gives the folder "patches".
        var param = new DBUpdateConfig
        {
            DBUpdatedManifestFilePath = _importDBPatch.ManifestFilePath,
            DBPatchesFolderPath = string.IsNullOrEmpty(_importDBPatch.UpdateFolder)
                ? Path.GetDirectoryName(_importDBPatch.ManifestFilePath)
                : _importDBPatch.UpdateFolder,
            ToolName = "QuameVan"
        };
        importExportManager.ApplyDBUpdateManifest(param);
        // Any non-empty error text collected during the import fails the task; the details stay in
        // the import log and the exception carries only a general message.
        errorMessage = messagesFactory.GetErrorMessage().Text;
        if (!string.IsNullOrEmpty(errorMessage))
        {
            throw new QuameVanException(CommonResources.FailedToImportDBPatches);
        }
    }

    /// <summary>Create CItemHelper object for import database patches.</summary>
    /// <returns>Created CItemHelper object.</returns>
    private CItemHelper CreateCItemHelper()
    {
        // The connection uses the same four settings validated in ExecuteTask.
        var connection = new HttpConnectorExtension(_inputParameters.SystemProperties.InnovatorUrl.Value,
                _inputParameters.SystemProperties.InnovatorDb.Value, _inputParameters.SystemProperties.InnovatorUserName.Value,
                _inputParameters.SystemProperties.InnovatorPassword.Value);
        var cItemHelper = new CItemHelper(connection);

        // A missing or non-integer ExecutionTimeout app setting leaves the connection's own
        // timeout in place.
        if (int.TryParse(ConfigurationManager.AppSettings["ExecutionTimeout"], out int executionTimeout))
        {
            connection.Timeout = executionTimeout;
        }

        cItemHelper.Login();

        return cItemHelper;
    }

    /// <summary>Create context for import patch type.</summary>
    /// <returns>Created context.</returns>
    private SolutionUpgradeContext CreateContext()
    {
        // Each run gets a new import log file, created empty before the context refers to it.
        string logFilePath = QuameVanWorkspace.NewImportLogFilePath;
        FileManager.CreateFileIfNotExists(logFilePath);
        // Verbose output is on only when the log level is exactly Info.
        return new SolutionUpgradeContext
        {
            Action = ImportExport.ImportDPPatch,
            Verbose = _inputParameters.LogLevel == LogLevel.Info,
            DataBase = _inputParameters.SystemProperties.InnovatorDb.Value,
            UserName = _inputParameters.SystemProperties.InnovatorUserName.Value,
            Password = _inputParameters.SystemProperties.InnovatorPassword.Value,
            Url = _inputParameters.SystemProperties.InnovatorUrl.Value,
            LogFilePath = logFilePath
        };
    }
}
