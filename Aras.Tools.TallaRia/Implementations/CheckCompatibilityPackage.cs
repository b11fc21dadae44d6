/*
 * Checks that every module id the user selected exists in the package config, then checks the
 * dependencies of each selected module, merging all outcomes into one OperationResult. The
 * existence check runs first, and the module loop stops at the first failure, so later modules go
 * unchecked. Within a module, the version check, the or-groups, the application list and the
 * custom tasks all run in that order. Each answer passes through AddFailedCheck, which turns a
 * false answer into an error and appends its reason after earlier ones, so one module can report
 * several reasons.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Aras.Tools.TallaRia.Exceptions;
using Aras.Tools.TallaRia.Extensions;
using Aras.Tools.TallaRia.Helpers;
using Aras.Tools.TallaRia.Interfaces;
using Aras.Tools.TallaRia.Models;
using Aras.Tools.TallaRia.Resources;

namespace Aras.Tools.TallaRia.Implementations
{
	/// <summary>
	/// Runs the &lt;dependencies&gt; of the selected modules: the &lt;innovator&gt; version, each
	/// &lt;application&gt;, each &lt;or&gt; group (one passing entry is enough) and the
	/// dependencyCustomCheck tasks. A check that answers false fails the module.
	/// </summary>
	internal class CheckCompatibilityPackage : ICheckCompatibilityPackage
	{
		/// <summary>
		/// Shared by every check; the wrapper supplies module definitions and task trees, and the
		/// input parameters carry the user's selection.
		/// </summary>
		private readonly IPackageConfigWrapper _packageConfigWrapper;
		private readonly InputParameters _inputParameters;

		internal CheckCompatibilityPackage(IPackageConfigWrapper packageConfigWrapper, InputParameters inputParameters)
		{
			_packageConfigWrapper = packageConfigWrapper;
			_inputParameters = inputParameters;
		}

		public OperationResult CompatibilityPackage()
		{
			Logger.Instance.WriteLog.Info(CommonResources.CheckingPackageStarted);
			var result = CheckModulesExist();
			// Modules are visited in config order, not in the order the user selected them.
			foreach (var moduleId in SelectedModules.Select(m => m.Id))
			{
				// Tested before each module, so a missing selected id stops every module check,
				// and a failing module stops the ones after it.
				if (result.IsFail)
				{
					break;
				}

				result.CombineResult(CompatibilityForModule(moduleId));
			}

			Logger.Instance.WriteLog.Info(CommonResources.CheckingPackageFinished);
			return result;
		}

		public OperationResult CompatibilityForModule(string moduleId)
		{
			Logger.Instance.WriteLog.Info(CommonResources.CheckingCompatibilityModule.GetStringByFormat(moduleId));
			var result = new OperationResult();
			try
			{
				// Every check of the module runs and adds its reason, rather than stopping at the
				// first false answer.
				CheckDependencies(moduleId, result);
			}
			catch (TaskException ex)
			{
				// A check with failonerror that could not run at all.
				result.GetErrorFromException(ex);
			}

			return result;
		}

		private void CheckDependencies(string moduleId, OperationResult result)
		{
			// A module without dependencies passes here, and its dependencyCustomCheck tasks are
			// not run either.
			var dependencies = _packageConfigWrapper.GetUpdatedModule(moduleId).DependenciesModule;
			if (dependencies == null)
			{
				return;
			}

			if (dependencies.InnovatorDependence != null)
			{
				AddFailedCheck(result, TaskExecutor.InnovatorDependence(dependencies.InnovatorDependence, _inputParameters, CancellationToken.None));
			}

			foreach (var dependenceOr in dependencies.DependenceOr)
			{
				// ToList runs every entry of the group, so a passing entry does not skip the
				// others; entries may answer null.
				var orResults = dependenceOr.InnovatorDependences.Select(d => TaskExecutor.InnovatorDependence(d, _inputParameters, CancellationToken.None))
					.Concat(dependenceOr.ApplicationDependences.Select(a => TaskExecutor.Application(a, _inputParameters, CancellationToken.None)))
					.ToList();
				// The group passes when any entry answers true; otherwise every entry's reason is
				// added, e.g. a failing version and a missing application both appear.
				if (!orResults.Any(r => r != null && r.Result))
				{
					orResults.ForEach(r => AddFailedCheck(result, r));
				}
			}

			if (dependencies.ApplicationDependences.Any())
			{
				// The whole list is checked in one call that gives one answer.
				AddFailedCheck(result, TaskExecutor.Applications(dependencies.ApplicationDependences, _inputParameters, CancellationToken.None));
			}

			const string actionName = "dependencyCustomCheck";
			var customTasks = _packageConfigWrapper.GetTasksTree(moduleId, actionName);
			var tasksIterator = new TasksIterator(PackageConfigHelper.GetRelativePathByModuleId(moduleId, _inputParameters), QuameVanWorkspace.PackageRefPath,
				_packageConfigWrapper, _inputParameters, moduleId, actionName);
			AddFailedCheck(result, tasksIterator.ExecuteTasksTree(customTasks, CancellationToken.None));
		}

		public OperationResult CheckModulesExist()
		{
			var result = new OperationResult();
			var moduleIds = _packageConfigWrapper.PackageConfig.Installation?.Modules.Select(m => m.Id).ToList() ?? new List<string>();
			// An empty selection passes; a config without Installation makes every selected id
			// count as missing.
			if (_inputParameters.InstallationModuleIdsSelectedByUser.Any(id => !moduleIds.Contains(id)))
			{
				result.GetErrorFromString(CommonResources.MsgInstallationModuleNotExistInConfigFile);
			}

			return result;
		}

		/// <summary>
		/// Empty when the config has no Installation.
		/// </summary>
		private IEnumerable<ModuleInstallation> SelectedModules => _packageConfigWrapper.PackageConfig.Installation?.Modules
			.Where(m => _inputParameters.InstallationModuleIdsSelectedByUser.Contains(m.Id)) ?? Enumerable.Empty<ModuleInstallation>();

		/// <summary>
		/// A false answer fails the result; its warnings tell why, so they become the error text. A
		/// passing answer only brings its warnings.
		/// </summary>
		private static void AddFailedCheck(OperationResult result, OperationResult<bool> checkResult)
		{
			// A null answer is treated like a passing one and handed to CombineResult as it is.
			if (checkResult == null || checkResult.Result)
			{
				result.CombineResult(checkResult);
				return;
			}

			// The error message is preferred; the trimmed warnings serve only when it is empty.
			var reason = string.IsNullOrEmpty(checkResult.ErrorMessage) ? checkResult.Warnings.Trim() : checkResult.ErrorMessage;
			// Reasons are joined by newlines, e.g. "needs 12.0" followed by "app X missing" gives
			// two lines.
			result.GetErrorFromString(string.IsNullOrEmpty(result.ErrorMessage) ? reason : result.ErrorMessage + Environment.NewLine + reason);
		}
	}
}
