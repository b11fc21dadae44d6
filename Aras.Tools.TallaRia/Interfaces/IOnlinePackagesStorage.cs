using System.Collections.Generic;
using System.Threading.Tasks;
using Aras.Tools.TallaRia.Models;

namespace Aras.Tools.TallaRia.Interfaces
{
	/// <summary>
	/// Public packages need no key. Call a load method before filtering OnlineAvailablePackages,
	/// otherwise there is nothing to filter.
	/// </summary>
	public interface IOnlinePackagesStorage
	{
		#region Fields
		IList<GroupPackages> OnlineAvailablePackages { get; }
		#endregion Fields

		#region Methods
		/// <summary>
		/// Async method. Loads collection of public packages available for download
		/// </summary>
		Task LoadPublicPackagesAsync();

		/// <summary>
		/// Loads collection of public packages available for download
		/// </summary>
		void LoadPublicPackages();

		/// <summary>
		/// Gets the online available packages by specified filter using LINQ.
		/// </summary>
		/// <param name="filter">Line of filter.</param>
		/// <returns></returns>
		IList<GroupPackages> GetOnlineAvailablePackagesByFilter(string filter);
		#endregion Methods
	}
}
