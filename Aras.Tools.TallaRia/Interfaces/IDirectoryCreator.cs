/*
 * Creates the listed directories and reports the outcome as one OperationResult.
 */
using System.Collections.Generic;
using Aras.Tools.TallaRia.Models;

namespace Aras.Tools.TallaRia.Interfaces
{
	internal interface IDirectoryCreator
	{
		OperationResult CreateDirectories(IList<string> directoriesList);
	}
}
