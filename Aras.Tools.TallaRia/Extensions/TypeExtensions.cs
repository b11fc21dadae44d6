/*
 * Maps element names from a package configuration to the model types that represent them, through
 * one static, case-sensitive dictionary. The keys are literal strings equal to the
 * ConstPackageConfig element names, so a new element needs an entry here as well, or
 * GetTypeByString rejects it.
 */
using System;
using System.Collections.Generic;
using Aras.Tools.TallaRia.Exceptions;
using Aras.Tools.TallaRia.Models;
using Aras.Tools.TallaRia.Resources;

namespace Aras.Tools.TallaRia.Extensions
{
	internal static class TypeExtensions
	{
		/// <summary>
		/// The lookup is case-sensitive. Unknown names throw QuameVanException. "module" and
		/// "installation" have no entry.
		/// </summary>
		internal static Type GetTypeByString(this string typeName)
		{
			// A missing key leaves type null, which the check below turns into the error; a null
			// typeName makes the dictionary throw ArgumentNullException instead.
			Types.TryGetValue(typeName, out var type);
			if (type == null)
			{
				throw new QuameVanException(CommonResources.ErrorUnknownElementInTheFile.GetStringByFormat(typeName));
			}

			return type;
		}

		/// <summary>
		/// 20 entries, built once before the class is first used.
		/// </summary>
		private static readonly IDictionary<string, Type> Types = new Dictionary<string, Type>
		{
			{"property", typeof (PropertyPackage)},
			{"dependencies", typeof(DependenciesModule)},
			{"loadfile", typeof(LoadFile)},
			{"copy", typeof(Copy)},
			{"delete", typeof(Delete)},
			{"xmlpeek", typeof(XmlPeek)},
			{"xmlpoke", typeof(XmlPoke)},
			{"import", typeof(Import)},
			{"import_language_pack", typeof(ImportLanguagePack)},
			{"import_db_patch", typeof(ImportDBPatch)},
			{"exec", typeof(Exec)},
			{"if", typeof(IfElement)},
			{"innovator", typeof(InnovatorDependence)},
			{"application", typeof(ArasApplication)},
			{"custom", typeof(CustomElement)},
			{"validations", typeof(Validations)},
			{"echo", typeof(Echo)},
			{"jsonpeek", typeof(JsonPeek)},
			{"jsonpoke", typeof(JsonPoke)},
			{"encrypt", typeof(Encrypt)}
		};
	}
}
