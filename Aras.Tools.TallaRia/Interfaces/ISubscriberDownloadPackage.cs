using System.Threading;
using Aras.Tools.TallaRia.Models;

namespace Aras.Tools.TallaRia.Interfaces
{
	/// <summary>
	/// Needs the framework key. cancellationToken stops a download in progress, and packageId holds
	/// both name and version.
	/// </summary>
	internal interface ISubscriberDownloadPackage
	{
		/// <summary>
		/// Loads the package from service with unique key
		/// </summary>
		/// <param name="frameworkKey">Unique key of application</param>
		/// <param name="packageId">Package id (name includes version)</param>
		/// <param name="cancellationToken">Cancellation to cancel download</param>
		/// <returns>Result of operation as <see cref="OperationResult"/></returns>
		OperationResult Download(string frameworkKey, string packageId, CancellationToken cancellationToken);
	}
}
