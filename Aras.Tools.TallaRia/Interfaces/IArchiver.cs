using Aras.Tools.TallaRia.Models;

namespace Aras.Tools.TallaRia.Interfaces
{
	/// <summary>
	/// The result reports success or failure. isDeleteAfterDecompress decides whether the zip file
	/// is kept.
	/// </summary>
	internal interface IArchiver
	{
		/// <summary>
		/// Unpacks the package into a folder with the package name
		/// </summary>
		/// <param name="packagePath">The path to the folder for packages</param>
		/// <param name="zipPath">The path to the zip</param>
		/// <param name="isDeleteAfterDecompress">Remove archive after unpacking</param>
		OperationResult DecompressZip(string packagePath, string zipPath, bool isDeleteAfterDecompress);
	}
}
