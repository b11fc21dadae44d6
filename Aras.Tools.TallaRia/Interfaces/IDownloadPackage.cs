using Aras.Tools.TallaRia.Models;

namespace Aras.Tools.TallaRia.Interfaces
{
	/// <summary>
	/// Public download. Unlike ISubscriberDownloadPackage, it takes no key and no cancellation
	/// token.
	/// </summary>
	internal interface IDownloadPackage
	{
		/// <summary>
		/// Loads the package from the public service
		/// </summary>
		/// <param name="address">The address of the package on the service</param>
		/// <param name="fileName">The name of the package on the service</param>
		/// <returns>Result of operation as <see cref="OperationResult"/></returns>
		OperationResult Download(string address, string fileName);
	}
}
