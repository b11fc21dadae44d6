using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Aras.Tools.TallaRia.Models;

namespace Aras.Tools.TallaRia.Interfaces
{
	/// <summary>
	/// Public packages need no key and no server. Listing and downloading subscriber packages need
	/// the framework key. Only DownloadSubscriberPackage takes a cancellation token, and only it is
	/// synchronous apart from ReportUpdateInstallData. It returns a stream, unlike the async
	/// listing calls.
	/// </summary>
	internal interface IQuameVanServiceWrapper
	{
		/// <summary>
		/// Contains collection of <see cref="ServiceUpdatePackage"/> which can be downloaded without any keys and without server instance
		/// </summary>
		IList<ServiceUpdatePackage> PublicPackages { get; }

		/// <summary>
		/// Async method. Loads collection of public packages available for download
		/// </summary>
		/// <returns>Task array of task to load public packages</returns>
		Task<ServiceUpdatePackage[]> GetPublicPackagesAsync();

		/// <summary>
		/// Reports that the update has been installed.
		/// </summary>
		/// <param name="report">The UpdateInstallReport object that contains detailed information about this installation.</param>
		void ReportUpdateInstallData(UpdateInstallReport report);

		/// <summary>
		/// Async method. Loads collection of subscriber packages
		/// </summary>
		/// <param name="frameworkKey">Unique key of application</param>
		/// <param name="innovatorVersion">Current version of Innovator</param>
		/// <param name="innovatorBuildNumber">Current build number of Innovator</param>
		/// <param name="language">Language of the packages</param>
		/// <returns>Task array of task to load subscriber packages</returns>
		Task<ServiceUpdatePackage[]> GetSubscriberPackagesAsync(string frameworkKey, string innovatorVersion, string innovatorBuildNumber, string language);

		/// <summary>
		/// Download the specified package as a stream
		/// </summary>
		/// <param name="frameworkKey">Unique key of application</param>
		/// <param name="packageId">Package id (name includes version)</param>
		/// <param name="cancellationToken">Cancellation to cancel download</param>
		/// <returns>Loaded package</returns>
		Stream DownloadSubscriberPackage(string frameworkKey, string packageId, CancellationToken cancellationToken);
	}
}
