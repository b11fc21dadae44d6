using System.Collections.Generic;
using Aras.Tools.TallaRia.Models;

namespace Aras.Tools.TallaRia.Interfaces
{
	/// <summary>
	/// Unpacked packages on disk, grouped. Name and version together pick one package;
	/// GetPackageByPackagePath uses a folder path instead. Filtering looks at Name and Description.
	/// CreatePackageReference creates a ref file for a package path, and its two-argument overload
	/// decides whether an existing ref file is overwritten. RemovePackage takes the path of a
	/// version directory, not a package name.
	/// </summary>
	public interface ILocalPackagesStorage
	{
		#region Fields
		IList<GroupPackages> LocalAvailableGroupPackages { get; }
		#endregion Fields

		#region Method

		/// <summary>
		/// Gets the local available group packages from the list is present filter at name <see cref="Package.Name"/> and description <see cref="Package.Description"/>.
		/// </summary>
		/// <param name="filter">Line of filter.</param>
		/// <returns>The filtered local available group packages.</returns>
		IList<GroupPackages> GetLocalAvailableGroupPackagesByFilter(string filter);

		/// <summary>
		/// Checks if the local available packages contains a package with a specified name and version
		/// </summary>
		/// <param name="name">The name of the checket package</param>
		/// <param name="version">The version of the checket package</param>
		/// <returns>True, if package is present and otherwise false</returns>
		bool PackageExists(string name, string version);

		/// <summary>
		/// Gets package with a specified name and version
		/// </summary>
		/// <param name="name">The name of the checket package</param>
		/// <param name="version">The version of the checket package</param>
		/// <returns><see cref="Package"/></returns>
		Package GetPackage(string name, string version);

		/// <summary>
		/// Gets package on package path.
		/// </summary>
		/// <param name="packagePath">Path to package.</param>
		/// <returns>Package object.</returns>
		Package GetPackageByPackagePath(string packagePath);

		/// <summary>
		/// Creates a ref file.
		/// <remarks>Uses default created<seealso cref="LocalPackagesStorage.PackagesDirectory"/></remarks>
		/// </summary>
		/// <param name="packagePath">The path to the package</param>
		/// <returns>Object <see cref="Package"/></returns>
		OperationResult<Package> CreatePackageReference(string packagePath);

		/// <summary>
		/// Creates a ref file.
		/// <remarks>Uses default created<seealso cref="LocalPackagesStorage.PackagesDirectory"/></remarks>
		/// </summary>
		/// <param name="packagePath">The path to the package</param>
		/// <param name="overwritePackageRef">Flag overwrite or not package.ref file</param>
		/// <returns>Object <see cref="Package"/></returns>
		OperationResult<Package> CreatePackageReference(string packagePath, bool overwritePackageRef);

		/// <summary>
		/// Removes specified package from the repository
		/// </summary>
		/// <param name="pathPackageVersion">Path to the package version directory stored in the repository</param>
		void RemovePackage(string pathPackageVersion);

		IList<Package> BrokenPackages { get; }
		bool HasBrokenPackages { get; }
		#endregion Method
	}
}
