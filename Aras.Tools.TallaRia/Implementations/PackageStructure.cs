/*
 * Validates a package folder in stages, returning at the first failing stage: the config file
 * exists, the XML loads, name and version are present, and at least one content folder exists.
 * Only then do the three XmlValidation checks run, and all of their messages are collected into
 * one error. The overload that takes a config wrapper runs those stages first, then warns about
 * system properties and checks every property name that each module lists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using Aras.Tools.TallaRia.Constants;
using Aras.Tools.TallaRia.Exceptions;
using Aras.Tools.TallaRia.Extensions;
using Aras.Tools.TallaRia.Implementations.CustomValidation;
using Aras.Tools.TallaRia.Interfaces;
using Aras.Tools.TallaRia.Models;
using Aras.Tools.TallaRia.Resources;

namespace Aras.Tools.TallaRia.Implementations
{
	/// <summary>
	/// Checks a package folder by its package.config: the config exists and parses, names the
	/// package, passes the custom validations, and the folder holds at least one content folder.
	/// With a config wrapper it also checks that every property a module lists is defined.
	/// </summary>
	internal class PackageStructure : IPackageStructure
	{
		/// <summary>
		/// Any one of these folders is enough to count as content.
		/// </summary>
		private static readonly string[] ContentFolders = { ConstFolderName.FolderFiles, ConstFolderName.FolderImports, ConstFolderName.FolderScripts, ConstFolderName.FolderResources };

		private readonly string _configPath;

		internal PackageStructure(string configPath)
		{
			_configPath = configPath;
		}

		public OperationResult CheckStructure()
		{
			var result = new OperationResult();
			if (!FileManager.FileExists(_configPath))
			{
				return result.GetErrorFromString(CommonResources.ConfigurationFileMissingByPath.GetStringByFormat(_configPath));
			}

			var document = new XmlDocument();
			try
			{
				document.Load(_configPath);
			}
			catch (XmlException ex)
			{
				return result.GetErrorFromException(ex);
			}

			var packageFolder = FileManager.GetParetnPathByPath(_configPath);
			// Both name and version are required, and an element with empty text counts as
			// missing.
			if (string.IsNullOrEmpty(document.SelectSingleNode("/package/info/name")?.InnerText)
				|| string.IsNullOrEmpty(document.SelectSingleNode("/package/info/version")?.InnerText)
				|| !ContentFolders.Any(folder => FileManager.DirectroryExists(Path.Combine(packageFolder, folder))))
			{
				return result.GetErrorFromString(CommonResources.MsgPackageEmpty.GetStringByFormat(packageFolder));
			}

			var errors = new StringBuilder();
			// All three validations always run in this order; their texts are joined and trimmed,
			// and a null or empty text adds nothing.
			foreach (XmlValidation validation in new XmlValidation[] { new MinToolVersionValidation(), new XmlPeekValidation(), new XmlPokeValidation() })
			{
				errors.Append(validation.Validate(document));
			}

			if (errors.Length > 0)
			{
				result.GetErrorFromString(errors.ToString().Trim());
			}

			return result;
		}

		public OperationResult CheckStructure(IPackageConfigWrapper packageConfigWrapper)
		{
			var result = CheckStructure();
			if (result.IsFail)
			{
				return result;
			}

			try
			{
				// Only a warning; the result still passes.
				if (packageConfigWrapper.PackageConfigContainsSystemProperties)
				{
					result.GetWarningFromString(CommonResources.ConfigurationFileContainsSystemProperties);
				}

				var modules = packageConfigWrapper.PackageConfig.Installation?.Modules ?? Enumerable.Empty<ModuleInstallation>();
				foreach (var module in modules)
				{
					// Stops at the first missing name, so later properties and modules are not
					// reported.
					var missingProperty = GetPropertyNames(module).FirstOrDefault(name => !packageConfigWrapper.PropertyConfigDictionary.ContainsKey(name));
					if (missingProperty != null)
					{
						return result.GetErrorFromString(CommonResources.MsgPropertyNotExistInConfigFile.GetStringByFormat(missingProperty, module.Id));
					}
				}
			}
			catch (QuameVanException ex)
			{
				result.GetErrorFromException(ex);
			}
			catch (InvalidOperationException ex)
			{
				// XmlSerializer reports a config it can't read this way.
				result.GetErrorFromException(ex);
			}

			return result;
		}

		private static IEnumerable<string> GetPropertyNames(ModuleInstallation module)
		{
			// For example, required "A|B" with optional null gives "A|B|", which splits into A and
			// B; both null give "|", which yields no names.
			return (module.RequiredProperties + "|" + module.OptionalProperties)
				.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
		}
	}
}
