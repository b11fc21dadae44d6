/*
 * Dotted names of the properties the tool defines itself, grouped as server and database
 * credentials, component directories and package details, plus two lists for iterating over them.
 * Of the 23 name constants, 21 appear in ConstSystemPropertyNames, so membership in that list is
 * how the shown code marks a property as built in.
 */
using System.Collections.Generic;

namespace Aras.Tools.TallaRia.Constants
{
	public static class ConstSystemProperties
	{
		#region Fields
		#region Innovator DB properties
		public const string InnovatorUrl = @"Innovator.URL";
		public const string InnovatorDb = @"Innovator.DB";
		public const string DbUserName = @"DB.Username";
		public const string DbPassword = @"DB.Password";
		public const string InnovatorUserName = @"Innovator.Username";
		public const string InnovatorPassword = @"Innovator.Password";
		#endregion

		#region Paths
		public const string InstallationDirectory = @"Installation.Dir";
		public const string InnovatorDirectory = @"Innovator.Dir";
		public const string InnovatorClientDirectory = @"InnovatorClient.Dir";
		public const string InnovatorServerDirectory = @"InnovatorServer.Dir";
		public const string VaultDirectory = @"Vault.Dir";
		public const string ConversionDirectory = @"Conversion.Dir";
		public const string AgentServiceDirectory = @"AgentService.Dir";
		public const string OAuthDirectory = @"OAuth.Dir";
		public const string SelfServiceReportingDirectory = @"SelfServiceReporting.Dir";
		#endregion

		#region Package information
		public const string PackageName = @"Package.Name";
		public const string PackageVersion = @"Package.Version";
		public const string PackageDirectory = @"Package.Dir";
		public const string PackageDescription = @"Package.Description";
		public const string PackageCopyright = @"Package.Copyright";
		public const string PackageType = @"Package.Type";
		public const string PackageOwner = @"Package.Owner";
		#endregion

		#region Miscellaneous
		/// <summary>
		/// The constant is named DBVersion, but the property name it holds is Innovator.Release.
		/// </summary>
		public const string DBVersion = @"Innovator.Release";
		#endregion

		#region Names lists
		/// <summary>
		/// 21 names in all; InnovatorClient.Dir and InnovatorServer.Dir are not among them, so a
		/// check against this list does not treat those two as system properties.
		/// </summary>
		public static IList<string> ConstSystemPropertyNames { get; } = new List<string>
		{
			InnovatorUrl,
			InnovatorDb,
			DbUserName,
			DbPassword,
			InnovatorUserName,
			InnovatorPassword,
			InstallationDirectory,
			InnovatorDirectory,
			VaultDirectory,
			ConversionDirectory,
			AgentServiceDirectory,
			SelfServiceReportingDirectory,
			OAuthDirectory,
			PackageName,
			PackageVersion,
			PackageDirectory,
			PackageDescription,
			PackageCopyright,
			PackageType,
			PackageOwner,
			DBVersion
		};

		/// <summary>
		/// The six component directory names, a subset of the list above; Installation.Dir is not
		/// one of them.
		/// </summary>
		public static IEnumerable<string> InnovatorComponentsPropertyNames { get; } = new List<string>
		{
			InnovatorDirectory,
			VaultDirectory,
			ConversionDirectory,
			AgentServiceDirectory,
			SelfServiceReportingDirectory,
			OAuthDirectory
		};

		#endregion
		#endregion
	}
}
