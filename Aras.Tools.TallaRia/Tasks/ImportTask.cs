/*
 * Imports a product update described by a manifest file into Innovator. The manifest path is built
 * from the package folder and checked for existence, five settings including the package name are
 * validated, and then an ImportExportManager is built from a logged-in connection helper and a
 * context with a fresh log file. Every package named in the manifest is imported with merge and
 * vault flags set and the package name as release, and errors collected during the import fail the
 * task with their own text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Aras.Tools.TallaRia.Exceptions;
using Aras.Tools.TallaRia.Extensions;
using Aras.Tools.TallaRia.Helpers;
using Aras.Tools.TallaRia.Implementations;
using Aras.Tools.TallaRia.Implementations.Factories;
using Aras.Tools.TallaRia.Models;
using Aras.Tools.TallaRia.Resources;
using Aras.Tools.TallaRia.Tasks.Common;
using Aras.Tools.SolutionUpgrade;

namespace Aras.Tools.TallaRia.Tasks;

/// <summary>Class for executing Import of product update to Innovator.</summary>
/// <seealso cref="Aras.Tools.TallaRia.Tasks.ImportTask" />
internal class ImportTask(Import import, InputParameters inputParameters, string packagePath) : BaseTask(import.FailOnError)
{
    #region Private fields

    /// <summary>
    /// Set at the start of ExecuteTask and read by CreateContext, so CreateContext must run only
    /// after it has been assigned.
    /// </summary>
    private string _mfFilePath;

    private readonly Import _import = import;

    private readonly string _packagePath = packagePath;

    private readonly InputParameters _inputParameters = inputParameters;

    #endregion

    /// <summary>Execute import of product update to Innovator.</summary>
    protected override void ExecuteTask(CancellationToken cancellationToken)
    {
        // For example, package folder "pkg", folder "update" and manifest "imports.mf" give
        // "pkg/update/imports.mf".
        _mfFilePath = Path.Combine(_packagePath, _import.Direct, _import.ManifestFileName);
        //We check that the manifest file exists.
        if (!File.Exists(_mfFilePath))
        {
            // A missing manifest fails the task before any setting is validated or any connection
            // is opened.
            throw new FileNotFoundException(CommonResources.MsgNotFindFileForImport.GetStringByFormat(_mfFilePath));
        }

        //Validate the mandatory parameters for the imported.
        string errorMessage = ValidationValue.CheckValueOnNullOrEmpty(new Dictionary<string, object>
        {
            { _inputParameters.SystemProperties.InnovatorUrl.Name, _inputParameters.SystemProperties.InnovatorUrl.Value },
            { _inputParameters.SystemProperties.InnovatorDb.Name, _inputParameters.SystemProperties.InnovatorDb.Value },
            { _inputParameters.SystemProperties.InnovatorUserName.Name, _inputParameters.SystemProperties.InnovatorUserName.Value },
            { _inputParameters.SystemProperties.InnovatorPassword.Name, _inputParameters.SystemProperties.InnovatorPassword.Value },
            { _inputParameters.SystemProperties.PackageName.Name, _inputParameters.SystemProperties.PackageName.Value }
        });
        // The message names each empty setting; no connection is made when any is empty.
        if (!string.IsNullOrEmpty(errorMessage))
        {
            throw new ArgumentNullException(errorMessage, CommonResources.MsgArgumentsForImportEmpty.GetStringByFormat(errorMessage));
        }

        IMessagesFactory messagesFactory = new MessagesFactory();
        // Arguments are evaluated left to right, so the context and its log file are created
        // before the helper logs in.
        var importExportManager = new ImportExportManager(CreateContext(), messagesFactory, CreateCItemHelper());

        //Function returns all the names of the manifest file's packages.
        ICollection packages = importExportManager.ManifestFile.GetAllPackageNames();

        //In this function packages are imported.
        importExportManager.ImportSolutions(packages, CreateImportContext());

        // Import errors are collected by the factory rather than thrown, so they are checked only
        // after all packages are processed.
        errorMessage = messagesFactory.GetErrorMessage().Text;
        if (!string.IsNullOrEmpty(errorMessage))
        {
            // The collected error text itself becomes the exception message.
            throw new QuameVanException(errorMessage);
        }
    }

    /// <summary>Create the context for the import.</summary>
    private SolutionUpgradeContext CreateContext()
    {
        // A new import log file is created for every run before the context refers to it.
        string logFilePath = QuameVanWorkspace.NewImportLogFilePath;
        FileManager.CreateFileIfNotExists(logFilePath);
        // The manifest path gives both the working directory (its folder) and the full manifest
        // path passed to the import.
        var manifestFile = new FileInfo(_mfFilePath);
        return new SolutionUpgradeContext
        {
            Action = ImportExport.Import,
            Verbose = _inputParameters.LogLevel == LogLevel.Info,
            DataBase = _inputParameters.SystemProperties.InnovatorDb.Value,
            UserName = _inputParameters.SystemProperties.InnovatorUserName.Value,
            Password = _inputParameters.SystemProperties.InnovatorPassword.Value,
            Url = _inputParameters.SystemProperties.InnovatorUrl.Value,
            WorkingDirectory = manifestFile.DirectoryName,
            ManifestFile = manifestFile.FullName,
            LogFilePath = logFilePath
        };
    }

    /// <summary>Create CItemHelper object for import.</summary>
    /// <returns>Created CItemHelper object.</returns>
    private CItemHelper CreateCItemHelper()
    {
        var connection = new HttpConnectorExtension(_inputParameters.SystemProperties.InnovatorUrl.Value,
                _inputParameters.SystemProperties.InnovatorDb.Value, _inputParameters.SystemProperties.InnovatorUserName.Value,
                _inputParameters.SystemProperties.InnovatorPassword.Value);
        var cItemHelper = new CItemHelper(connection);

        // A missing or non-integer ExecutionTimeout app setting keeps the connection's own
        // timeout.
        if (int.TryParse(System.Configuration.ConfigurationManager.AppSettings["ExecutionTimeout"], out int executionTimeout))
        {
            connection.Timeout = executionTimeout;
        }

        // We configure the CItemHelper.
        cItemHelper.Login();

        return cItemHelper;
    }

    /// <summary>Create the context (import-specific settings) for the import.</summary>
    /// <returns>Created the import context.</returns>
    private SUImportContext CreateImportContext()
    {
        // Merge and vault flags are fixed to true; the release is the package name checked in
        // ExecuteTask.
        return new SUImportContext
        {
            bMerge = true,
            bVault = true,
            Release = _inputParameters.SystemProperties.PackageName.Value
        };
    }
}
