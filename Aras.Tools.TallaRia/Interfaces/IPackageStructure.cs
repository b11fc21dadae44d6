/*
 * Checks package structure, with an overload that takes an IPackageConfigWrapper.
 */
using Aras.Tools.TallaRia.Models;

namespace Aras.Tools.TallaRia.Interfaces
{
	internal interface IPackageStructure
	{
		OperationResult CheckStructure();
		OperationResult CheckStructure(IPackageConfigWrapper packageConfigWrapper);
	}
}
