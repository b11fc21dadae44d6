/*
 * Turns a package configuration XML into a tree of task objects for one module and one action.
 * Each call reloads the configuration file and removes every other module. It then applies the
 * property-driven modifications and selects nodes with an XPath chosen by the action name.
 * Elements whose names are not in that action's allowed list are dropped together with their
 * descendants. The remaining nodes are numbered in post-order, and the root's key holds the total
 * count.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using Aras.Tools.TallaRia.Constants;
using Aras.Tools.TallaRia.Extensions;
using Aras.Tools.TallaRia.Interfaces;
using Aras.Tools.TallaRia.Models;

namespace Aras.Tools.TallaRia.Implementations
{
	internal class ReadOrderPackageConfig : BasePackageConfig, IReadOrderPackageConfig
	{
		/// <summary>
		/// Property values handed to PackageConfigModificator each time a module's configuration is
		/// read.
		/// </summary>
		private readonly IDictionary<string, PropertyModel> _properties;
		/// <summary>
		/// Both fields are set once, by SetInitialDataByActionName; for an unrecognised action name
		/// they stay null.
		/// </summary>
		private string[] _allowableItems;
		private string _xPathForGetTasks;
		
		#region Constructors
		
		internal ReadOrderPackageConfig(string configPath, IDictionary<string, PropertyModel> properties, string actionName) 
			: base(configPath)
		{
			_properties = properties; 
			SetInitialDataByActionName(actionName);
		}
		
		#endregion

		public TreeNode<object> GetTasksTreeByIdModule(string moduleId)
		{
			if (string.IsNullOrEmpty(moduleId))
				throw new ArgumentNullException("moduleId");
			
			// Substitutes the module id into the {0} placeholder of the action's XPath, for
			// example producing module[@id='m1']/dependencies for a dependency check.
			var getNodesQuery = _xPathForGetTasks.GetStringByFormat(moduleId);
			return GetTasksTree(XmlService.GetNodesFromDocByXpath(GetModificationConfigByIdModule(moduleId), getNodesQuery), _allowableItems);
		}

		public XmlDocument GetModificationConfigByIdModule(string moduleId)
		{
			var packageXmlDocument = XmlService.LoadDocument(ConfigPath, false, true);
			// Other modules are removed before the property modification, so only the requested
			// module's elements are modified and queried.
			ExcludeUnnecessaryModulesInXmlDocument(packageXmlDocument, moduleId);
			return PackageConfigModificator.ModifyConfigByProperty(packageXmlDocument, _properties, ContentResourceFile.Resources);
		}

		private void SetInitialDataByActionName(string actionName)
		{
			switch (actionName)
			{
				case "dependencyCustomCheck":
					_allowableItems = ConstPackageConfig.ElementsForCustomCheck;
					_xPathForGetTasks = "/descendant-or-self::node()/module[@id='{0}']/dependencies";
					return;
				case "updatePropertiesBeforeGitCommit":
					_allowableItems = ConstPackageConfig.ElementsForUpdatePropertiesBeforeGitCommit;
					_xPathForGetTasks = "/descendant-or-self::node()/module[@id='{0}']";
					return;
				case "getChangedFilesDuringInstallation":
					_allowableItems = ConstPackageConfig.ElementsForGetChangedFilesDuringInstallation;
					_xPathForGetTasks = "/descendant-or-self::node()/module[@id='{0}']";
					return;
				case "install":
					_allowableItems = ConstPackageConfig.ElementsForInstallModule;
					_xPathForGetTasks = "/descendant-or-self::node()/module[@id='{0}']";
					return;
				case "postInstallValidate":
					_allowableItems = ConstPackageConfig.ElementsForValidations;
					_xPathForGetTasks = "/descendant-or-self::node()/module[@id='{0}']/validations";
					return;
				default:
					return;
			}
		}

		/// <summary>
		/// The root node carries no task, and its children are the selected top-level elements. A
		/// single counter is shared by reference across all subtrees, so keys are unique across the
		/// whole tree. For example, one selected element with two allowed children gives the
		/// children keys 0 and 1 and the element key 2. The root's Key is then set to 3, the number
		/// of task nodes.
		/// </summary>
		private static TreeNode<object> GetTasksTree(IList<XmlNode> parentNodes, string[] includeOnlyElements)
		{
			var counter = 0;
			var rootNode = new TreeNode<object>();
			var parentNodesWithExpectedName = parentNodes.Where(x => includeOnlyElements.Contains(x.Name));
			foreach (var parentNode in parentNodesWithExpectedName)
			{
				var taskNode = new TreeNode<object>(XmlService.GetTaskFromXmlNode(parentNode));
				var subtree = GetTasksSubtree(parentNode, taskNode, includeOnlyElements, ref counter);
				rootNode.AddChild(subtree);
			}
			
			rootNode.Key = counter;
			return rootNode;
		}

		/// <summary>
		/// Children are numbered before their parent, so a node's key is assigned only after its
		/// entire subtree has been numbered.
		/// </summary>
		private static TreeNode<object> GetTasksSubtree(XmlNode rootXmlNode, TreeNode<object> rootTaskNode, string[] includeOnlyElements, ref int nodeCounter)
		{
			if (rootXmlNode.HasChildNodes)
			{
				var children = rootXmlNode.ChildNodes.Cast<XmlNode>().Where(node => includeOnlyElements.Contains(node.Name));
				foreach (var child in children)
				{
					var taskNode = new TreeNode<object>(XmlService.GetTaskFromXmlNode(child));
					var subtree = GetTasksSubtree(child, taskNode, includeOnlyElements, ref nodeCounter);
					rootTaskNode.AddChild(subtree);
				}
			}

			rootTaskNode.Key = nodeCounter;
			nodeCounter++;
			return rootTaskNode;
		}

		/// <summary>
		/// Every module element whose id differs from includeModuleId is removed from the
		/// installation element. If the document has no installation element, it is left unchanged.
		/// </summary>
		private static void ExcludeUnnecessaryModulesInXmlDocument(XmlDocument doc, string includeModuleId)
		{
			var installationNode = doc.DocumentElement["installation"];
			if (installationNode != null)
			{
				var modulesForExclude = installationNode
					.SelectNodes(string.Format(CultureInfo.InvariantCulture, "/descendant-or-self::node()/module[@id!='{0}']", includeModuleId));				
				// The node list holds only while the document is unchanged, so it is copied first.
				foreach (XmlElement module in modulesForExclude.Cast<XmlElement>().ToList())
				{
					installationNode.RemoveChild(module); 
				}
			}
		}
	}
}
