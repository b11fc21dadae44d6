/*
 * Checks that the running tool meets the package's minimal tool version. It returns a formatted
 * error when the version is too low, otherwise an empty string.
 */
using System.Globalization;
using System.Xml;
using Aras.Tools.TallaRia.Helpers;
using Aras.Tools.TallaRia.Resources;

namespace Aras.Tools.TallaRia.Implementations.CustomValidation
{
    internal class MinToolVersionValidation : XmlValidation
    {
        public override string Validate(XmlDocument document)
        {
            // Takes the first tool_minimal_version_required element anywhere in the document; if
            // it is missing or empty, there is no requirement and the check passes.
            string minToolVersion = document.SelectSingleNode("//tool_minimal_version_required")?.InnerText;

            if (string.IsNullOrEmpty(minToolVersion))
            {
                return string.Empty;
            }

            // The version text is handed over unparsed; what counts as compatible is left to
            // AssemblyHelper.
            if (!AssemblyHelper.PackageCompatibleWithVersionTool(minToolVersion))
            {
                return string.Format(CultureInfo.InvariantCulture, CommonResources.MinToolRequired, minToolVersion);
            }

            return string.Empty;
        }
    }
}
