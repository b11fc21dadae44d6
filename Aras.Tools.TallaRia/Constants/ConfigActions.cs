/*
 * String keys for the package configuration actions: dependency custom check, property update
 * before Git commit, changed-file collection, install, and post-install validation.
 */
namespace Aras.Tools.TallaRia.Constants
{
	internal class ConfigActions
	{
		internal const string DependencyCustomCheck = "dependencyCustomCheck";
		internal const string UpdatePropertiesBeforeGitCommit = "updatePropertiesBeforeGitCommit";
		internal const string GetChangedFilesDuringInstallation = "getChangedFilesDuringInstallation";
		internal const string Install = "install";
		internal const string PostInstallValidate = "postInstallValidate";
	}
}
