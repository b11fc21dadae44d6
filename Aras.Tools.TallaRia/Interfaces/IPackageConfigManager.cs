/*
 * Turns a parsed package configuration and a property dictionary into modules to install. It also
 * builds property dictionaries from the configuration's property, xmlpeek, jsonpeek, encrypt, exec
 * and loadfile sources.
 */
using System.Collections.Generic;
using Aras.Tools.TallaRia.Models;

namespace Aras.Tools.TallaRia.Interfaces
{
	internal interface IPackageConfigManager
	{
		#region Transforms config

		IList<ModuleForInstall> GetModulesFromPackageConfig(PackageConfig configObject, IDictionary<string, PropertyModel> propertyDictionary);
		#endregion

		#region Properties

		IDictionary<string, PropertyModel> GetPropertyDictionary();
		IDictionary<string, PropertyModel> GeXmlPeektPropertyDictionary();
		IDictionary<string, PropertyModel> GeJsonPeektPropertyDictionary();
		IDictionary<string, PropertyModel> GetEncryptPropertyDictionary();
		IDictionary<string, PropertyModel> GetExecPropertyDictionary();
		IDictionary<string, PropertyModel> GetLoadFilePropertyDictionary();
		/// <summary>
		/// Returns a PackageConfig, whereas ModifyPropertiesByResource returns nothing and so can
		/// only act on the dictionary it is given.
		/// </summary>
		PackageConfig ModifyConfigByProperty(PackageConfig configObject, IDictionary<string, PropertyModel> properties);
		void ModifyPropertiesByResource(IDictionary<string, PropertyModel> properties);
		#endregion


	}
}
