using System.Collections.Generic;
using System.Threading.Tasks;
using Aras.Tools.TallaRia.Models;

namespace Aras.Tools.TallaRia.Interfaces
{
	/// <summary>
	/// The list depends on the framework key, server version, build number and language. Load it
	/// before filtering.
	/// </summary>
	public interface ISubscriberPackagesStorage
	{
		#region Fields
		IList<GroupPackages> SubscriberAvailablePackages { get; }
		#endregion Fields

		#region Methods
		/// <summary>
		/// Async method. Loads subscriber packages available for download with unique key
		/// </summary>
		Task LoadSubscriberPackagesAsync(string frameworkKey, string innovatorVersion, string innovatorBuildNumber, string language);

		/// <summary>
		/// Gets the subscriber available packages by specified filter.
		/// </summary>
		/// <param name="filter">Line of filter.</param>
		/// <returns>Collection of <see cref="GroupPackages"/></returns>
		IList<GroupPackages> GetSubscriberAvailablePackagesByFilter(string filter);
		#endregion Methods
	}
}
