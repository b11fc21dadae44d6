/*
 * Resolves a short name to the full name of a resource embedded in the executing assembly, failing
 * with an IOException that carries a formatted message when none matches.
 */
using Aras.Tools.TallaRia.Extensions;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Resources = Aras.Tools.TallaRia.Resources;

namespace Aras.Tools.TallaRia.Helpers
{
    /// <summary>
    /// Static class with common use methods of the work with resource files and xsd scheme.
    /// </summary>
    internal static class ResourcesHelper
    {
        #region Constants

        internal const string NameFilePublicKeyForCrypto = @"Aras.Tools.TallaRia.Resources.public_key";
        internal const string NameXsdFileForCheckConfig = @"Aras.Tools.TallaRia.XMLSchema.PackageConfig.xsd";

        #endregion

        #region Functions

        internal static string GetFullNameResourceFile(string name)
        {
            // Matching is by substring, so when several manifest names contain the argument, the
            // first one returned wins.
            var resourceFile = Assembly.GetExecutingAssembly()
                .GetManifestResourceNames().FirstOrDefault(x => x.Contains(name));

            if (resourceFile == null)
            {
                throw new IOException(Resources.CommonResources.ResourceFileNotFound.GetStringByFormat(name));
            }

            return resourceFile;
        }

        #endregion
    }
}
