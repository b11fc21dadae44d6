using Aras.Tools.TallaRia.Extensions;
using Aras.Tools.TallaRia.Implementations;
using Aras.Tools.TallaRia.Interfaces;
using Aras.Tools.TallaRia.Models;
using Aras.Tools.TallaRia.Resources;
using Aras.Tools.TallaRia.Tasks;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace Aras.Tools.TallaRia.Helpers;

/// <summary>
/// Maps each package task model to its task class and runs it. Most steps are wrapped in start and
/// finish log lines from CommonResources.
/// </summary>
internal class TaskExecutor
{
    #region Singular Task Execution

    /// <summary>
    /// Matches on the exact runtime type, so a subclass of a model type matches no branch. A null
    /// task throws at GetType before any branch runs. Callers must handle a null result for types
    /// not listed here.
    /// </summary>
    internal static OperationResult ExecuteTask(object task, string relativePath, string packagePath, IPackageConfigWrapper packageConfigWrapper, InputParameters inputParameters, CancellationToken cancellationToken)
    {
        // Exact type equality means at most one branch can match, so the order of these checks
        // does not change the outcome.
        if (typeof(XmlPeek) == task.GetType()) { return XmlPeek(task as XmlPeek, relativePath, packageConfigWrapper, cancellationToken); }
        if (typeof(XmlPoke) == task.GetType()) { return XmlPoke(task as XmlPoke, relativePath, packageConfigWrapper, cancellationToken); }
        if (typeof(Copy) == task.GetType()) { return CopyingFile(task as Copy, relativePath, packagePath, cancellationToken); }
        if (typeof(Delete) == task.GetType()) { return DeleteFiles(task as Delete, relativePath, cancellationToken); }
        if (typeof(Models.Exec) == task.GetType()) { return ProgramExecution(task as Models.Exec, packageConfigWrapper, packagePath, inputParameters, cancellationToken); }
        if (typeof(Models.Import) == task.GetType()) { return ImportIntoDb(task as Models.Import, packagePath, inputParameters, cancellationToken); }
        if (typeof(Models.ImportDBPatch) == task.GetType()) { return ImportDBPatch(task as Models.ImportDBPatch, inputParameters, cancellationToken); }
        if (typeof(Models.LoadFile) == task.GetType()) { return LoadFile(task as Models.LoadFile, packageConfigWrapper, cancellationToken); }
        if (typeof(Models.Echo) == task.GetType()) { return Echo(task as Models.Echo, packageConfigWrapper, cancellationToken); }
        // The If, Application and language pack branches get no relative path or package config.
        // Only the arguments passed here reach those tasks.
        if (typeof(IfElement) == task.GetType()) { return If(task as IfElement, cancellationToken); }
        if (typeof(CustomElement) == task.GetType()) { return Custom(task as CustomElement, packageConfigWrapper, cancellationToken); }
        if (typeof(ArasApplication) == task.GetType()) { return Application(task as ArasApplication, inputParameters, cancellationToken); }
        if (typeof(ImportLanguagePack) == task.GetType()) { return ImportLanguagePack(task as ImportLanguagePack, inputParameters, cancellationToken); }
        if (typeof(JsonPeek) == task.GetType()) { return JsonPeek(task as JsonPeek, relativePath, packageConfigWrapper, cancellationToken); }
        if (typeof(JsonPoke) == task.GetType()) { return JsonPoke(task as JsonPoke, relativePath, cancellationToken); }
        if (typeof(Encrypt) == task.GetType()) { return Encrypt(task as Encrypt, packageConfigWrapper, cancellationToken); }

        // Reached for any type without a branch, including InnovatorDependence. That check is run
        // by calling InnovatorDependence directly.
        return null;
    }

    /// <summary>
    /// Builds a new wrapper on every call from the URL, database, user name and password in the
    /// system properties. Each of those properties must be non-null because its Value is read.
    /// </summary>
    private static IInnovatorWrapper InnovatorWrapperModel(InputParameters inputParameters)
    {
        return new InnovatorWrapper(inputParameters.SystemProperties.InnovatorUrl.Value, inputParameters.SystemProperties.InnovatorDb.Value, inputParameters.SystemProperties.InnovatorUserName.Value, inputParameters.SystemProperties.InnovatorPassword.Value);
    }

    /// <summary>
    /// Execute task <see cref="CustomElement"/>
    /// </summary>
    /// <param name="task">Task <see cref="CustomElement"/></param>
    /// <param name="packageConfigWrapper">Wrapper for package.config</param>
    /// <param name="cancellationToken">Stop signal</param>
    /// <returns><see cref="OperationResult"/></returns>
    private static OperationResult<bool>? Custom(CustomElement task, IPackageConfigWrapper packageConfigWrapper, CancellationToken cancellationToken)
    {
        Logger.Instance.WriteLog.Info(CommonResources.CustomStarted);

        CustomTask customTask = new(task, packageConfigWrapper);
        // The "as" cast gives null when Execute returns a result that is not an
        // OperationResult<bool>. This is why the method returns a nullable result.
        OperationResult<bool> result = customTask.Execute(cancellationToken) as OperationResult<bool>;

        Logger.Instance.WriteLog.Info(CommonResources.CustomFinished);

        return result;
    }

    /// <summary>
    /// Execute task <see cref="XmlPeek"/>
    /// </summary>
    /// <param name="task">Task <see cref="XmlPeek"/></param>
    /// <param name="relativePath">Addition path to xml file</param>
    /// <param name="packageConfigWrapper">Wrapper for package.config</param>
    /// <param name="cancellationToken">Stop signal</param>
    /// <returns><see cref="OperationResult"/></returns>
    private static OperationResult XmlPeek(XmlPeek task, string relativePath, IPackageConfigWrapper packageConfigWrapper, CancellationToken cancellationToken)
    {
        Logger.Instance.WriteLog.Info(CommonResources.XmlPeekStarted);

        XmlPeekTask xmlPeekTask = new(task, relativePath, packageConfigWrapper);
        OperationResult result = xmlPeekTask.Execute(cancellationToken);

        Logger.Instance.WriteLog.Info(CommonResources.XmlPeekFinished);

        return result;
    }

    /// <summary>
    /// Execute task <see cref="XmlPoke"/>
    /// </summary>
    /// <param name="task">Task <see cref="XmlPoke"/></param>
    /// <param name="relativePath">Addition path to xml file</param>
    /// <param name="packageConfigWrapper">Wrapper for package.config</param>
    /// <param name="cancellationToken">Stop signal</param>
    /// <returns><see cref="OperationResult"/></returns>
    private static OperationResult XmlPoke(XmlPoke task, string relativePath, IPackageConfigWrapper packageConfigWrapper, CancellationToken cancellationToken)
    {
        Logger.Instance.WriteLog.Info(CommonResources.XmlPokeStarted);

        XmlPokeTask xmlPokeTask = new(task, relativePath, packageConfigWrapper);
        OperationResult result = xmlPokeTask.Execute(cancellationToken);

        Logger.Instance.WriteLog.Info(CommonResources.XmlPokeFinished);

        return result;
    }

    /// <summary>
    /// Execute task <see cref="Copy"/>
    /// </summary>
    /// <param name="task">Task <see cref="Copy"/></param>
    /// <param name="relativePath">Addition path</param>
    /// <param name="packagePath">Package path</param>
    /// <param name="cancellationToken">Stop signal</param>
    /// <returns><see cref="OperationResult"/></returns>
    private static OperationResult CopyingFile(Copy task, string relativePath, string packagePath, CancellationToken cancellationToken)
    {
        Logger.Instance.WriteLog.Info(CommonResources.CopyingFileStarted);

        CopyTask copyTask = new(task, relativePath, packagePath);
        OperationResult result = copyTask.Execute(cancellationToken);

        Logger.Instance.WriteLog.Info(CommonResources.CopyingFileFinished);

        return result;
    }

    /// <summary>
    /// Execute task <see cref="Delete"/>
    /// </summary>
    /// <param name="task">Task <see cref="Delete"/></param>
    /// <param name="relativePath">Addition path</param>
    /// <param name="cancellationToken">Stop signal</param>
    /// <returns><see cref="OperationResult"/></returns>
    private static OperationResult DeleteFiles(Delete task, string relativePath, CancellationToken cancellationToken)
    {
        Logger.Instance.WriteLog.Info(CommonResources.DeleteFileStarted);

        DeleteTask deleteTask = new(task, relativePath);
        OperationResult result = deleteTask.Execute(cancellationToken);

        Logger.Instance.WriteLog.Info(CommonResources.DeleteFileFinished);

        return result;
    }

    /// <summary>
    /// Execute task <see cref="Models.Exec"/>
    /// </summary>
    /// <param name="task">Task <see cref="Models.Exec"/></param>
    /// <param name="packageConfigWrapper">Wrapper for package.config</param>
    /// <param name="packagePath">Package path</param>
    /// <param name="inputParameters">Parameters from command line</param>
    /// <param name="cancellationToken">Stop signal</param>
    /// <returns><see cref="OperationResult"/></returns>
    private static OperationResult ProgramExecution(Models.Exec task, IPackageConfigWrapper packageConfigWrapper, string packagePath, InputParameters inputParameters, CancellationToken cancellationToken)
    {
        Logger.Instance.WriteLog.Info(CommonResources.ProgramExecutionStarted);

        ExecTask execTask = new(task, packageConfigWrapper, inputParameters, packagePath);
        OperationResult result = execTask.Execute(cancellationToken);

        Logger.Instance.WriteLog.Info(CommonResources.ProgramExecutionFinished);

        return result;
    }

    /// <summary>
    /// Execute task <see cref="Models.Import"/>
    /// </summary>
    /// <param name="task">Task <see cref="Models.Import"/></param>
    /// <param name="packagePath">Package path</param>
    /// <param name="inputParameters">Parameters from command line</param>
    /// <param name="cancellationToken">Stop signal</param>
    /// <returns><see cref="OperationResult"/></returns>
    private static OperationResult ImportIntoDb(Models.Import task, string packagePath, InputParameters inputParameters, CancellationToken cancellationToken)
    {
        // The logged path is the full path of package path, Direct and manifest name, resolved
        // against the current directory when relative. For example, "pkg", "data", "imports.mf"
        // gives "<current dir>\pkg\data\imports.mf". If Direct is rooted, Path.Combine drops the
        // package path. A null Direct or manifest name throws here, before the import runs.
        Logger.Instance.WriteLog.Info(CommonResources.ImportIntoDbStarted.GetStringByFormat(Path.GetFullPath(Path.Combine(packagePath, task.Direct, task.ManifestFileName))));

        ImportTask importTask = new(task, inputParameters, packagePath);
        OperationResult result = importTask.Execute(cancellationToken);

        Logger.Instance.WriteLog.Info(CommonResources.ImportIntoDbFinished);

        return result;
    }

    /// <summary>
    /// Execute task <see cref="Models.ImportDBPatch"/>
    /// </summary>
    /// <param name="task">Task <see cref="Models.ImportDBPatch"/></param>
    /// <param name="inputParameters">Parameters from command line</param>
    /// <param name="cancellationToken">Stop signal</param>
    /// <returns><see cref="OperationResult"/></returns>
    private static OperationResult ImportDBPatch(Models.ImportDBPatch task, InputParameters inputParameters, CancellationToken cancellationToken)
    {
        // Logs the manifest path as given in the task, without combining it with the package path
        // as ImportIntoDb does.
        Logger.Instance.WriteLog.Info(CommonResources.ImportDBPatchStarted.GetStringByFormat(task.ManifestFilePath));

        ImportDBPatchTask importDBPatchTask = new(task, inputParameters);

        OperationResult result = importDBPatchTask.Execute(cancellationToken);

        Logger.Instance.WriteLog.Info(CommonResources.ImportDBPatchFinished);

        return result;
    }

    /// <summary>
    /// Execute task <see cref="LoadFile"/>
    /// </summary>
    /// <param name="task">Task <see cref="LoadFile"/></param>
    /// <param name="packageConfigWrapper">Wrapper for package.config</param>
    /// <param name="cancellationToken">Stop signal</param>
    /// <returns><see cref="OperationResult"/></returns>
    private static OperationResult LoadFile(LoadFile task, IPackageConfigWrapper packageConfigWrapper, CancellationToken cancellationToken)
    {
        Logger.Instance.WriteLog.Info(CommonResources.LoadFileStarted);

        LoadFileTask loadFileTask = new(task, packageConfigWrapper);
        OperationResult result = loadFileTask.Execute(cancellationToken);

        Logger.Instance.WriteLog.Info(CommonResources.LoadFileFinished);

        return result;
    }

    /// <summary>
    /// Execute task <see cref="Echo"/>
    /// </summary>
    /// <param name="task">Task <see cref="Echo"/></param>
    /// <param name="packageConfigWrapper">Wrapper for package.config</param>
    /// <param name="cancellationToken">Stop signal</param>
    /// <returns><see cref="OperationResult"/></returns>
    private static OperationResult Echo(Models.Echo task, IPackageConfigWrapper packageConfigWrapper, CancellationToken cancellationToken)
    {
        // Unlike the other steps, Echo writes no start or finish log lines around its own output.
        EchoTask echoTask = new(task, packageConfigWrapper);
        return echoTask.Execute(cancellationToken);
    }

    #endregion

    #region Dependence Task Execution

    /// <summary>
    /// Runs one application check. Applications calls it once per item.
    /// </summary>
    internal static OperationResult<bool>? Application(ArasApplication task, InputParameters inputParameters, CancellationToken cancellationToken)
    {
        Logger.Instance.WriteLog.Info(CommonResources.ApplicationStarted);

        ApplicationTask applicationTask = new(task, inputParameters);
        // Null when the task returns anything other than OperationResult<bool>.
        OperationResult<bool> result = applicationTask.Execute(cancellationToken) as OperationResult<bool>;

        Logger.Instance.WriteLog.Info(CommonResources.ApplicationFinished);

        return result;
    }

    /// <summary>
    /// Execute task <see cref="ImportLanguagePack"/>
    /// </summary>
    /// <param name="task">Task <see cref="ImportLanguagePack"/></param>
    /// <param name="inputParameters">Parameters from command line</param>
    /// <param name="cancellationToken">Stop signal</param>
    /// <returns><see cref="OperationResult"/></returns>
    private static OperationResult ImportLanguagePack(ImportLanguagePack task, InputParameters inputParameters, CancellationToken cancellationToken)
    {
        Logger.Instance.WriteLog.Info(CommonResources.ImportLanguagePackStarted.GetStringByFormat(task.Path));

        ImportLanguagePackTask importLanguagePackTask = new(task, inputParameters);

        OperationResult result = importLanguagePackTask.Execute(cancellationToken);

        Logger.Instance.WriteLog.Info(CommonResources.ImportLanguagePackFinished);

        return result;
    }

    /// <summary>
    /// Execute task <see cref="JsonPeek"/>
    /// </summary>
    /// <param name="task">Task <see cref="JsonPeek"/></param>
    /// <param name="relativePath">Addition path to json file</param>
    /// <param name="packageConfigWrapper">Wrapper for package.config</param>
    /// <param name="cancellationToken">Stop signal</param>
    /// <returns><see cref="OperationResult"/></returns>
    private static OperationResult JsonPeek(JsonPeek task, string relativePath, IPackageConfigWrapper packageConfigWrapper, CancellationToken cancellationToken)
    {
        Logger.Instance.WriteLog.Info(CommonResources.JsonPeekStarted);

        JsonPeekTask jsonPeekTask = new(task, relativePath, packageConfigWrapper);
        OperationResult result = jsonPeekTask.Execute(cancellationToken);

        Logger.Instance.WriteLog.Info(CommonResources.JsonPeekFinished);

        return result;
    }

    /// <summary>
    /// Execute task <see cref="JsonPoke"/>
    /// </summary>
    /// <param name="task">Task <see cref="JsonPoke"/></param>
    /// <param name="relativePath">Addition path to json file</param>
    /// <param name="cancellationToken">Stop signal</param>
    /// <returns><see cref="OperationResult"/></returns>
    private static OperationResult JsonPoke(JsonPoke task, string relativePath, CancellationToken cancellationToken)
    {
        Logger.Instance.WriteLog.Info(CommonResources.JsonPokeStarted);

        JsonPokeTask jsonPokeTask = new(task, relativePath);
        OperationResult result = jsonPokeTask.Execute(cancellationToken);

        Logger.Instance.WriteLog.Info(CommonResources.JsonPokeFinished);

        return result;
    }

    /// <summary>
    /// Execute task <see cref="Encrypt"/>
    /// </summary>
    /// <param name="task">Task <see cref="Encrypt"/></param>
    /// <param name="packageConfigWrapper">Wrapper for package.config</param>
    /// <param name="cancellationToken">Stop signal</param>
    /// <returns><see cref="OperationResult"/></returns>
    private static OperationResult Encrypt(Encrypt task, IPackageConfigWrapper packageConfigWrapper, CancellationToken cancellationToken)
    {
        Logger.Instance.WriteLog.Info(CommonResources.EncryptStarted);

        EncryptTask encryptTask = new(task, packageConfigWrapper);
        OperationResult result = encryptTask.Execute(cancellationToken);

        Logger.Instance.WriteLog.Info(CommonResources.EncryptFinished);

        return result;
    }

    /// <summary>
    /// Execute task to check version Innovator
    /// </summary>
    /// <param name="task">Version Innovator</param>
    /// <param name="inputParameters">Parameters from command line</param>
    /// <param name="cancellationToken">Stop signal</param>
    /// <returns><see cref="OperationResult"/></returns>
    internal static OperationResult<bool>? InnovatorDependence(InnovatorDependence task, InputParameters inputParameters, CancellationToken cancellationToken)
    {
        Logger.Instance.WriteLog.Info(CommonResources.InnovatorDependenceStarted);
        // The required version is logged before the check runs, so it appears in the log even when
        // the check fails.
        Logger.Instance.WriteLog.Info(CommonResources.RequiredVersionInnovator.GetStringByFormat(task.Version));

        // Each dependence check gets its own wrapper built from the current system properties.
        InnovatorTask innovatorTask = new(task, InnovatorWrapperModel(inputParameters));
        OperationResult<bool> result = innovatorTask.Execute(cancellationToken) as OperationResult<bool>;

        Logger.Instance.WriteLog.Info(CommonResources.InnovatorDependenceFinished);

        return result;
    }

    /// <summary>
    /// Execute task <see cref="IfElement"/> and getting a result
    /// </summary>
    /// <param name="task">Task <see cref="IfElement"/></param>
    /// <param name="cancellationToken">Stop signal</param>
    /// <returns><see cref="OperationResult"/></returns>
    internal static OperationResult<bool>? If(IfElement task, CancellationToken cancellationToken)
    {
        // Evaluates the condition without start or finish log lines. The boolean result is the
        // outcome of the condition.
        IfTask ifTask = new(task);
        return ifTask.Execute(cancellationToken) as OperationResult<bool>;
    }

    #endregion

    #region Tasks Execution

    /// <summary>
    /// Execute task <see cref="ArasApplication"/> for the collection
    /// </summary>
    /// <param name="tasks">Collection of tasks type <see cref="ArasApplication"/></param>
    /// <param name="inputParameters">Parameters from command line</param>
    /// <param name="cancellationToken">Stop signal</param>
    /// <returns><see cref="OperationResult"/></returns>
    internal static OperationResult<bool> Applications(IList<ArasApplication> tasks, InputParameters inputParameters, CancellationToken cancellationToken)
    {
        // Starts as success, so an empty list returns true with nothing combined.
        OperationResult<bool> result = new()
        {
            Result = true
        };

        // Every application is checked even after one fails, so a single run reports all failures.
        // There is no early exit and no cancellation check between items.
        foreach (ArasApplication task in tasks)
        {
            OperationResult<bool> applicationResult = Application(task, inputParameters, cancellationToken);

            // Only failing results are merged in. Messages from passing checks are not carried
            // into the combined result.
            if (applicationResult.Result == false)
            {
                result.Result = false;

                result.CombineResult(applicationResult);
            }
        }

        return result;
    }

    /// <summary>
    /// Execute task <see cref="XmlPeek"/> for the collection
    /// </summary>
    /// <param name="tasks">Collection of tasks type <see cref="XmlPeek"/></param>
    /// <param name="relativePath">Addition path to xml file</param>
    /// <param name="packageConfigWrapper">Wrapper for package.config</param>
    /// <param name="cancellationToken">Stop signal</param>
    /// <returns><see cref="OperationResult"/></returns>
    internal static OperationResult XmlPeeks(IList<XmlPeek> tasks, string relativePath, IPackageConfigWrapper packageConfigWrapper, CancellationToken cancellationToken)
    {
        // For an empty list this fresh result is returned unchanged.
        OperationResult result = new();

        foreach (XmlPeek task in tasks)
        {
            // Peeks run in list order, and each result is folded into the running result returned
            // by CombineResult.
            result = result.CombineResult(XmlPeek(task, relativePath, packageConfigWrapper, cancellationToken));
        }

        return result;
    }

    /// <summary>
    /// Execute task <see cref="JsonPeek"/> for the collection
    /// </summary>
    /// <param name="tasks">Collection of tasks type <see cref="JsonPeek"/></param>
    /// <param name="relativePath">Addition path to json file</param>
    /// <param name="packageConfigWrapper">Wrapper for package.config</param>
    /// <param name="cancellationToken">Stop signal</param>
    /// <returns><see cref="OperationResult"/></returns>
    internal static OperationResult JsonPeeks(IList<JsonPeek> tasks, string relativePath, IPackageConfigWrapper packageConfigWrapper, CancellationToken cancellationToken)
    {
        OperationResult result = new();

        foreach (JsonPeek task in tasks)
        {
            // Same folding as XmlPeeks: in list order, with the combined result replacing the
            // running one.
            result = result.CombineResult(JsonPeek(task, relativePath, packageConfigWrapper, cancellationToken));
        }

        return result;
    }

    #endregion
}
