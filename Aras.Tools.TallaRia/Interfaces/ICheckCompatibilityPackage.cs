/*
 * Compatibility checks for a whole package or for one module id, plus a check that modules exist.
 */
using Aras.Tools.TallaRia.Models;

namespace Aras.Tools.TallaRia.Interfaces
{
	internal interface ICheckCompatibilityPackage
	{
		OperationResult CompatibilityPackage();
		OperationResult CompatibilityForModule(string moduleId);
		OperationResult CheckModulesExist();
	}
}
