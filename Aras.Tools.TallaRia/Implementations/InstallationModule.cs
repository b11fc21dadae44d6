/*
 * Installs the package modules the user selected, driving each one through task trees that are
 * read from the package config by action name. RunInstallation filters the configured modules by
 * the selected ids and can first record a git backup and restore point for all of them, then
 * installs the modules in config order. For each module, InstallModules can check compatibility,
 * runs the install tree with unselected language pack imports removed, and then runs the
 * post-install validation tree; a failed check or validation stops the remaining modules. The
 * package path stored by RunInstallation is shared by every TasksIterator the private methods
 * create.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using Aras.Tools.TallaRia.Exceptions;
using Aras.Tools.TallaRia.Extensions;
using Aras.Tools.TallaRia.Helpers;
using Aras.Tools.TallaRia.Interfaces;
using Aras.Tools.TallaRia.Models;
using TreeNode = Aras.Tools.TallaRia.Models.TreeNode<object>;
using Aras.Tools.TallaRia.Resources;

namespace Aras.Tools.TallaRia.Implementations
{
    internal class InstallationModule : IInstallationModule
    {
        private readonly IPackageConfigWrapper _packageConfigWrapper;
        private InputParameters _inputParameters;
        private string _packagePath;
        private readonly IBackupManager _backupManager;
        /// <summary>
        /// Created from the same config wrapper and input parameters as the install tasks, so
        /// compatibility checks read the same package config.
        /// </summary>
        private readonly ICheckCompatibilityPackage _checkCompatibilityPackage;

        internal InstallationModule(IPackageConfigWrapper packageConfigWrapper, IBackupManager backupManager, InputParameters inputParameters)
        {
            _packageConfigWrapper = packageConfigWrapper;
            _backupManager = backupManager;
            _checkCompatibilityPackage = new CheckCompatibilityPackage(packageConfigWrapper, inputParameters);
            _inputParameters = inputParameters;
        }

        public OperationResult RunInstallation(string packagePath, string configPath, CancellationToken cancellationToken)
        {
            // Stored first because every private step builds its TasksIterator from this field.
            _packagePath = packagePath;
            var retVal = new OperationResult();
            var moduleInstallations = _packageConfigWrapper.PackageConfig.Installation.Modules
                .Where(x => _inputParameters.InstallationModuleIdsSelectedByUser.Contains(x.Id)).ToList();

            // When no selected id matches a configured module, nothing is installed and the result
            // carries only a warning.
            if (!moduleInstallations.Any())
            {
                return retVal.GetWarningFromString(CommonResources.MsgInstallationModuleNotExistInConfigFile);
            }

            try
            {
                // The git backup runs for every module before any install task, so the restore
                // point describes the tree as it stood before changes.
                if (_inputParameters.DoBackupCodeTreeToGit)
                {
                    var restorePoint = new RestorePoint() { InputParameters = _inputParameters };
                    CommitFilesToGit(moduleInstallations, packagePath, ref restorePoint);
                    RestorePointWrapper.Create(restorePoint);
                }

                retVal.CombineResult(InstallModules(moduleInstallations, cancellationToken));
            }
            catch (TaskException ex)
            {
                // Only a TaskException is turned into an error result; other exceptions leave this
                // method.
                retVal.GetErrorFromException(ex);
            }

            return retVal;
        }

        private OperationResult InstallModules(IEnumerable<ModuleInstallation> moduleInstallations, CancellationToken cancellationToken)
        {
            var operationResult = new OperationResult();
            // Compatibility is checked only when package-level dependency checking is off and
            // Innovator version validation is not skipped; the same condition gates the per-module
            // check below.
            if (!QuameVanParameters.Instance.InputParameters.CheckPackageLevelDependency &&
                !_inputParameters.SkipInnovatorVersionValidation)
            {
                var retrievalOperationModulesResult = _checkCompatibilityPackage.CheckModulesExist();
                if (retrievalOperationModulesResult.IsFail)
                {
                    // A missing module fails the whole run before any module is installed.
                    return retrievalOperationModulesResult;
                }
            }
            foreach (var moduleId in moduleInstallations.Select(m=>m.Id))
            {
                if (!QuameVanParameters.Instance.InputParameters.CheckPackageLevelDependency &&
                    !_inputParameters.SkipInnovatorVersionValidation)
                {
                    var verifyCompatibilityModuleResult = _checkCompatibilityPackage.CompatibilityForModule(moduleId);
                    if (verifyCompatibilityModuleResult.IsFail)
                    {
                        operationResult.CombineResult(verifyCompatibilityModuleResult);
                        // Modules after an incompatible one are not installed, though earlier ones
                        // already are.
                        return operationResult;
                    }
                }
                Logger.Instance.WriteLog.Info("Installation module ({0}) started".GetStringByFormat(moduleId));
                var relativePath = PackageConfigHelper.GetRelativePathByModuleId(moduleId, _inputParameters);
                var installTasks = _packageConfigWrapper.GetTasksTree(moduleId, "install");
                // Import language pack tasks are pruned before the iterator walks the tree, or
                // packs the user did not select would be imported.
                RemoveUnselectedLanguagePackNodes(installTasks, moduleId);
                var tasksIterator = new TasksIterator(relativePath, _packagePath, _packageConfigWrapper, _inputParameters, moduleId, "install");
                var executeInstallTasksResult = tasksIterator.ExecuteTasksTree(installTasks, cancellationToken);
                // Validation runs even when the install tasks themselves failed, and its failure
                // returns the results so far merged with the install and validation results.
                var validationsResult = PostInstallValidations(moduleId, relativePath);
                if (validationsResult.Status == StatusResult.Fail)
                {
                    executeInstallTasksResult.CombineResult(validationsResult);
                    operationResult.CombineResult(executeInstallTasksResult);
                    return operationResult;
                }

                // A failed install result alone does not stop the loop; it is merged and the next
                // module still runs.
                operationResult.CombineResult(executeInstallTasksResult);
                Logger.Instance.WriteLog.Info("Installation module ({0}) finished".GetStringByFormat(moduleId));
            }

            return operationResult;
        }

        private void CommitFilesToGit(IEnumerable<ModuleInstallation> moduleInstallations, string packagePath, ref RestorePoint restorePoint)
        {
            foreach (var moduleInstallation in moduleInstallations)
            {
                var relativePath = PackageConfigHelper.GetRelativePathByModuleId(moduleInstallation.Id, _inputParameters);

                // Each module's updatePropertiesBeforeGitCommit tree runs first, without
                // cancellation and without its result being looked at.
                var updatePropertiesBeforeGitCommitTasks = _packageConfigWrapper.GetTasksTree(moduleInstallation.Id, "updatePropertiesBeforeGitCommit");
                var tasksIterator = new TasksIterator(relativePath, _packagePath, _packageConfigWrapper, _inputParameters, moduleInstallation.Id, "updatePropertiesBeforeGitCommit");
                tasksIterator.ExecuteTasksTree(updatePropertiesBeforeGitCommitTasks, CancellationToken.None);

                string moduleDirectoryPath = PackageConfigHelper.GetRelativePathByModuleId(moduleInstallation.Id, _inputParameters);
                var pathsChanged = GetPathsChangedByModule(moduleInstallation.Id, moduleDirectoryPath, packagePath);

                // A module whose tasks change no paths gets no git commit and no entry in the
                // restore point.
                if (!pathsChanged.Any()) continue;

                // The common root of all changed paths is where a git repository is checked for
                // and where the commit is made.
                string commonRootPath = FileManager.GetCommonRootPathFromListOfPath(pathsChanged);

                bool usingOfGitRepository = GitHelper.UsingOfGitRepository(commonRootPath);
                if (usingOfGitRepository)
                {
                    _backupManager.BackUpChangedCodeTreeToGit(commonRootPath, pathsChanged);
                }

                // Roots outside git are still recorded, with the flag stored next to the changed
                // paths.
                restorePoint.DataForRestoreModules.Add(new DataForRestoreModule(moduleInstallation.Id, commonRootPath, pathsChanged, usingOfGitRepository));
            }
        }

        private OperationResult PostInstallValidations(string moduleId, string relativePath)
        {
            Logger.Instance.WriteLog.Info(CommonResources.ValidationsStarted);
            var validationsTasks = _packageConfigWrapper.GetTasksTree(moduleId, "postInstallValidate");
            var tasksIterator = new TasksIterator(relativePath, _packagePath, _packageConfigWrapper, _inputParameters, moduleId, "postInstallValidate");
            var executeTasksResult = tasksIterator.ExecuteTasksTree(validationsTasks, CancellationToken.None);
            // An empty validation tree still runs through the iterator; only a log line marks that
            // nothing was validated.
            if (validationsTasks.DirectChildren.Count == 0)
            {
                Logger.Instance.WriteLog.Info(CommonResources.ThereIsNothingToValidate);
            }

            // A false Result becomes a Fail status, which is what InstallModules tests to stop the
            // run.
            if (!executeTasksResult.Result)
            {
                Logger.Instance.WriteLog.Error(executeTasksResult.ErrorMessage);
                executeTasksResult.Status = StatusResult.Fail;
            }

            Logger.Instance.WriteLog.Info(CommonResources.ValidationsFinished);
            return executeTasksResult;
        }

        private IList<string> GetPathsChangedByModule(string moduleId, string moduleDirectoryPath, string packagePath)
        {
            string actionType = "getChangedFilesDuringInstallation";
            string relativePath = PackageConfigHelper.GetRelativePathByModuleId(moduleId, _inputParameters);
            var installTasks = _packageConfigWrapper.GetTasksTree(moduleId, actionType);
            var tasksIterator = new TasksIterator(relativePath, _packagePath, _packageConfigWrapper, _inputParameters, moduleId, actionType);
            // Paths come from the getChangedFilesDuringInstallation tree through the iterator's
            // path method, not from ExecuteTasksTree.
            return tasksIterator.GetPathsChangedByTasksTree(installTasks, moduleDirectoryPath, packagePath);
        }

        private static void RemoveUnselectedLanguagePackNodes(TreeNode taskTree, string moduleId)
        {
            IList<SelectedLanguagePackage> selectedPackages = QuameVanParameters.Instance.SelectedLanguagePacks;

            // With no language pack selection at all, every import task stays in the tree.
            if (selectedPackages == null) return;

            // Only direct children are checked, and the matches are copied to a list so that
            // removing nodes does not disturb the enumeration.
            var importLanguagePackNodes = taskTree.DirectChildren.Where(n => n.Value is ImportLanguagePack).ToList();

            foreach (var languagePackNode in importLanguagePackNodes)
            {
                var import = languagePackNode.Value as ImportLanguagePack;

                // A pack stays only if its full path matches a selection for this same module;
                // Path.GetFullPath resolves a relative import path against the current working
                // directory.
                var shouldIncludeLangPack = selectedPackages.Any(l => l.ModuleId == moduleId &&
                                                                      l.LanguagePackPath == Path.GetFullPath(import.Path));
                if (!shouldIncludeLangPack)
                {
                    taskTree.DirectChildren.Remove(languagePackNode);
                }
            }
        }
    }
}
