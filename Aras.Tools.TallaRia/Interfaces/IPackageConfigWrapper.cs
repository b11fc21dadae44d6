using System.Collections.Generic;
using Aras.Tools.TallaRia.Models;

namespace Aras.Tools.TallaRia.Interfaces
{
	/// <summary>
	/// Wraps one package config for callers outside the library: property reads and writes, the
	/// parsed config, and per-module task trees. GetPropertyConfig returns false when the key is
	/// not found.
	/// </summary>
	public interface IPackageConfigWrapper
	{
		#region Operations

		/// <summary>
		///  Adds or updates property in config. Usless properties aren't sotred in config <see cref="PropertyPackage"/>
		/// </summary>
		/// <param name="key">Property unique key.</param>
		/// <param name="newValue">New value.</param>
		void AddOrUpdatePropertyConfig(string key, string newValue);

		/// <summary>
		/// Gets the property config by the specified key.
		/// </summary>
		/// <param name="key">Unique property name.</param>
		/// <param name="value">Value by key in <see cref="Aras.Tools.TallaRia.Constants.ConstPackageConfig"/>.</param>
		/// <returns>True if found matches by key otherwise False.</returns>
		bool GetPropertyConfig(string key, out string value);
		#endregion Operations

		#region Properties
		PackageConfig PackageConfig { get; }
		PackageConfig WithoutReloadedPackageConfig { get; }

		IList<ModuleForInstall> GetModulesFromPackageConfigByConfigPath { get; }
		bool PackageConfigContainsSystemProperties { get; }
		IDictionary<string, PropertyModel> PropertyConfigDictionary { get; }
		#endregion Properties

		#region Get module data from package
		/// <summary>
		/// Takes a module id and an action name. The tasks come back as a tree, so nested elements
		/// stay under their parent.
		/// </summary>
		TreeNode<object> GetTasksTree(string moduleId, string actionName);
		ModuleInstallation GetUpdatedModule(string moduleId);
		#endregion
	}
}
