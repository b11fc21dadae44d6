using System.Threading;
using Aras.Tools.TallaRia.Models;

namespace Aras.Tools.TallaRia.Interfaces
{
	/// <summary>
	/// packagePath is the whole package and configPath is the module's config; the cancellation
	/// token is passed through to the installation.
	/// </summary>
	internal interface IInstallationModule
	{
		/// <summary>
		/// Runs the installation.
		/// </summary>
		/// <param name="packagePath">The path to update package.</param>
		/// <param name="configPath">The path to package config module.</param>
		/// <param name="cancellationToken">The cancellation token.</param>
		OperationResult RunInstallation(string packagePath, string configPath, CancellationToken cancellationToken);
	}
}
