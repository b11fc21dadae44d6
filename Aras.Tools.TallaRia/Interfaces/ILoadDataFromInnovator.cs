/*
 * Reads the server name, framework key, full version, build number and installation-report data
 * from the server, each as a typed OperationResult.
 */
using Aras.Tools.TallaRia.Models;

namespace Aras.Tools.TallaRia.Interfaces
{
	internal interface ILoadDataFromInnovator
	{
		OperationResult<string> GetInnovatorServerName();
		OperationResult<string> GetInnovatorFrameworkKey();
		OperationResult<string> GetInnovatorFullVersion();
		OperationResult<string> GetInnovatorBuildNumber();
		OperationResult<InnovatorInfoForService> GetInnovatorInfoForReportUpdateInstallData();
	}
}
