/*
 * Imports a language pack into Innovator. After the four connection settings are checked, a
 * logged-in helper is used by LanguagePackPreprocessor to prepare a temporary manifest from the
 * pack path and package, and that manifest drives an ImportExportManager. Every package named in
 * the manifest is imported with merge and vault flags set and the package name as release. The
 * preprocessor is held until the method returns, and errors collected by the message factory
 * during the import fail the task with their own text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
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

/// <summary>Class for executing Import of Language Pack to Innovator.</summary>
/// <seealso cref="Aras.Tools.TallaRia.Tasks.ImportTask" />
internal class ImportLanguagePackTask(ImportLanguagePack import, InputParameters inputParameters) : BaseTask(import.FailOnError)
{
    #region Private fields

    private readonly ImportLanguagePack _import = import;

    private readonly InputParameters _inputParameters = inputParameters;

    #endregion

    /// <summary>Execute import of language pack to Innovator.</summary>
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
        // The message lists the empty settings; the import stops before any login is made.
        if (!string.IsNullOrEmpty(errorMessage))
        {
            throw new ArgumentNullException(errorMessage, CommonResources.MsgArgumentsForImportEmpty.GetStringByFormat(errorMessage));
        }

        // Login happens before the preprocessor is built, because the preprocessor is given this
        // helper.
        CItemHelper cItemHelper = CreateCItemHelper();
        // Disposed when ExecuteTask returns, after the import below has finished with the
        // temporary manifest.
        using var languagePreprocessor = new LanguagePackPreprocessor(new IOWrapper(), cItemHelper, new ManifestFile(), _import.Path,
            _import.Package, _import.Debug);
        IMessagesFactory messagesFactory = new MessagesFactory();
        // The context points at the temporary manifest made by the preprocessor, not at the pack
        // path itself, so its folder becomes the working directory.
        var importExportManager = new ImportExportManager(CreateContext(languagePreprocessor.TempManifestFilePath), messagesFactory, cItemHelper);

        // Every package in the manifest is imported; none is filtered out here.
        ICollection packages = importExportManager.ManifestFile.GetAllPackageNames();
        importExportManager.ImportSolutions(packages, CreateImportContext());

        // Errors gathered by the factory during ImportSolutions are checked only after all
        // packages have been processed.
        errorMessage = messagesFactory.GetErrorMessage().Text;
        if (!string.IsNullOrEmpty(errorMessage))
        {
            // The collected error text itself becomes the exception message.
            throw new QuameVanException(errorMessage);
        }
    }

    /// <summary>Create CItemHelper object for import language pack.</summary>
    /// <returns>Created CItemHelper object.</returns>
    private CItemHelper CreateCItemHelper()
    {
        var connection = new HttpConnectorExtension(_inputParameters.SystemProperties.InnovatorUrl.Value,
                _inputParameters.SystemProperties.InnovatorDb.Value, _inputParameters.SystemProperties.InnovatorUserName.Value,
                _inputParameters.SystemProperties.InnovatorPassword.Value);
        var cItemHelper = new CItemHelper(connection);

        // Without a valid integer in the ExecutionTimeout app setting the connection keeps its own
        // timeout.
        if (int.TryParse(ConfigurationManager.AppSettings["ExecutionTimeout"], out int executionTimeout))
        {
            connection.Timeout = executionTimeout;
        }

        cItemHelper.Login();

        return cItemHelper;
    }

    /// <summary>Create context for import language pack.</summary>
    /// <returns>Created context.</returns>
    private SolutionUpgradeContext CreateContext(string mfFilePath)
    {
        // A new import log file is created for each run before the context is returned.
        string logFilePath = QuameVanWorkspace.NewImportLogFilePath;
        FileManager.CreateFileIfNotExists(logFilePath);
        // The manifest path sets both the working directory (its folder) and the full manifest
        // path given to the import.
        var manifestFile = new FileInfo(mfFilePath);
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

    /// <summary>Create SU import context for import language pack.</summary>
    /// <returns>Created SU import context.</returns>
    private SUImportContext CreateImportContext()
    {
        // Only the four connection settings are checked in ExecuteTask; the package name used as
        // release here comes straight from the system properties.
        return new SUImportContext
        {
            bMerge = true,
            bVault = true,
            Release = _inputParameters.SystemProperties.PackageName.Value
        };
    }
}
