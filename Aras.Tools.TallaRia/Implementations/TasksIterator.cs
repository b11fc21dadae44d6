/*
 * Walks a task tree built from the package configuration, either to execute its tasks or to
 * collect the files those tasks would change. During execution, each node's Key is used to look
 * the real task up again in the tree that the config wrapper returns for this module and action.
 * The task then runs through TaskExecutor, and every outcome is merged into one OperationResult.
 * An IfElement gates its children on its own result, and a CustomElement runs its children before
 * itself. An ArasApplication runs only itself.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Aras.Tools.TallaRia.Extensions;
using Aras.Tools.TallaRia.Helpers;
using Aras.Tools.TallaRia.Interfaces;
using Aras.Tools.TallaRia.Models;

namespace Aras.Tools.TallaRia.Implementations
{
	internal class TasksIterator
	{
		private readonly IPackageConfigWrapper _packageConfigWrapper;
		private readonly string _relativePath;
		private readonly string _packagePath;
		private readonly InputParameters _inputParameters;
		private readonly string _moduleId;
		private readonly string _actionName;

		internal TasksIterator(string relativePath, string packagePath, IPackageConfigWrapper packageConfigWrapper, InputParameters inputParameters, string moduleId, string actionName)
		{
			_packageConfigWrapper = packageConfigWrapper;
			_relativePath = relativePath;
			_packagePath = packagePath;
			_inputParameters = inputParameters;
			_moduleId = moduleId;
			_actionName = actionName;
		}

		/// <summary>
		/// Only the root's direct children are visited, because the root itself carries no task. A
		/// null or childless root yields a successful result with Result true.
		/// </summary>
		internal OperationResult<bool> ExecuteTasksTree(TreeNode<object> rootNode, CancellationToken cancellationToken)
		{
			var operationResult = new OperationResult<bool> { Result = true };
			if (rootNode != null && rootNode.HasChild)
			{
				foreach (var node in rootNode.DirectChildren)
				{
					ExecuteTasksNode(node, ref operationResult, cancellationToken);
				}
			}

			return operationResult;
		}

		internal IList<string> GetPathsChangedByTasksTree(TreeNode<object> rootNode, string moduleDirectoryPath, string packagePath)
		{
			var changedPaths = new List<string>();
			if (rootNode != null && rootNode.HasChild)
			{
				foreach (var node in rootNode.DirectChildren)
				{
					GetPathsChangedByNode(node, moduleDirectoryPath, packagePath, ref changedPaths);
				}
			}

			// Non-existent paths are dropped and the rest are normalised to full paths, so the
			// same file written two ways is listed once.
			changedPaths = changedPaths.Where(changedPath => File.Exists(changedPath)).Select(changedPath => new FileInfo(changedPath).FullName).Distinct().ToList();
			return changedPaths;
		}

		private void GetPathsChangedByNode(TreeNode<object> node, string moduleDirectoryPath, string packagePath, ref List<string> changedPaths)
		{
			if (node.HasChild)
			{
				GetPathsChangedByCompositeNode(node, moduleDirectoryPath, packagePath, ref changedPaths);
			}
			else
			{
				GetPathsChangedBySimpleNode(node, moduleDirectoryPath, packagePath, ref changedPaths);
			}
		}

		private void GetPathsChangedByCompositeNode(TreeNode<object> node, string moduleDirectoryPath, string packagePath, ref List<string> changedPaths)
		{
			var task = node.Value;
			// While collecting paths, an IfElement condition is really executed, without
			// cancellation, and its children are visited only when it returns true. Composite
			// nodes of other kinds contribute no paths.
			if (task is IfElement && ((OperationResult<bool>)ExecuteTask(task, CancellationToken.None)).Result)
			{
				foreach (var childNode in node.DirectChildren)
				{
					GetPathsChangedByNode(childNode, moduleDirectoryPath, packagePath, ref changedPaths);
				}
			}
		}

		/// <summary>
		/// Only XmlPoke, JsonPoke, Delete and Copy leaves report changed files. Copy also needs the
		/// package path, presumably to resolve its source files.
		/// </summary>
		private static void GetPathsChangedBySimpleNode(TreeNode<object> node, string moduleDirectoryPath, string packagePath, ref List<string> changedPaths)
		{
			var task = node.Value;
			var xmlPoke = task as XmlPoke;
			if (xmlPoke != null)
			{
				changedPaths.AddRange(ConfigRelationshipFile.GetXmlPokeChangedFiles(xmlPoke, moduleDirectoryPath));
			}
			var jsonPoke = task as JsonPoke;
			if (jsonPoke != null)
			{
				changedPaths.AddRange(ConfigRelationshipFile.GetJsonPokeChangedFiles(jsonPoke, moduleDirectoryPath));
			}
			var delete = task as Delete;
			if (delete != null)
			{
				changedPaths.AddRange(ConfigRelationshipFile.GetDeleteChangedFiles(delete, moduleDirectoryPath));
			}
			var copy = task as Copy;
			if (copy != null)
			{
				changedPaths.AddRange(ConfigRelationshipFile.GetCopyChangedFiles(copy, moduleDirectoryPath, packagePath));
			}
		}

		private void ExecuteTasksNode(TreeNode<object> node, ref OperationResult<bool> operationResult, CancellationToken cancellationToken)
		{
			if (node.HasChild)
			{
				CompositeTasksExecutor(node, ref operationResult, cancellationToken);
			}
			else
			{
				// Unlike path collection, execution does not use node.Value. It looks the task up
				// by key, which can give null if no node with that key is found.
				var task = GetTaskFromNode(node, _actionName);
				operationResult.CombineGenericResult(ExecuteTask(task, cancellationToken));
			}
		}

		private void CompositeTasksExecutor(TreeNode<object> rootNode, ref OperationResult<bool> operationResult, CancellationToken cancellationToken)
		{
			var task = GetTaskFromNode(rootNode, _actionName);
			if (task is IfElement)
			{
				// The cast requires TaskExecutor to return an OperationResult<bool> for an
				// IfElement. A false condition skips all of its children.
				var result = (OperationResult<bool>)ExecuteTask(task, cancellationToken);
				operationResult.CombineResult(result);
				if (result.Result)
				{
					foreach (var node in rootNode.DirectChildren)
					{
						ExecuteTasksNode(node, ref operationResult, cancellationToken);
					}
				}
			}
			else if (task is CustomElement)
			{
				// Children are executed before the custom element itself, so the custom task runs
				// after the work nested inside it.
				foreach (var node in rootNode.DirectChildren)
				{
					ExecuteTasksNode(node, ref operationResult, cancellationToken);
				}

				var result = ExecuteTask(task, cancellationToken);
				operationResult.CombineGenericResult(result);
			}
			else if (task is ArasApplication)
			{
				var result = ExecuteTask(task, cancellationToken);
				operationResult.CombineGenericResult(result);
			}
		}

		private OperationResult ExecuteTask(object task, CancellationToken cancellationToken)
		{
			return TaskExecutor.ExecuteTask(task, _relativePath, _packagePath, _packageConfigWrapper, _inputParameters, cancellationToken);
		}

		private object GetTaskFromNode(TreeNode<object> rootNode, string actionName)
		{
			// The package tree is requested from the wrapper on every lookup, and keys only match
			// when both trees were numbered from the same configuration.
			var packageTasksTree = _packageConfigWrapper.GetTasksTree(_moduleId, actionName);
			var task = packageTasksTree.SearchNode(rootNode.Key);
			return task != null ? task.Value : null;
		}
	}
}
