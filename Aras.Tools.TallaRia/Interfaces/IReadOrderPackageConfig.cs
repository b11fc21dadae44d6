/*
 * For a module id, gives its task tree and its modification XmlDocument.
 */
using System.Xml;
using Aras.Tools.TallaRia.Models;

namespace Aras.Tools.TallaRia.Interfaces
{
	internal interface IReadOrderPackageConfig
	{
		TreeNode<object> GetTasksTreeByIdModule(string moduleId);
		XmlDocument GetModificationConfigByIdModule(string moduleId);
	}
}
