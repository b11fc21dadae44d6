/*
 * Resolves the directory for a module by finding a Directory-type backup property whose
 * CorrespondingModuleId equals the given id. When none matches, it falls back to the Innovator
 * directory or an empty string.
 */
using System;
using System.Linq;
using Aras.Tools.TallaRia.Exceptions;
using Aras.Tools.TallaRia.Extensions;
using Aras.Tools.TallaRia.Models;
using Aras.Tools.TallaRia.Resources;

namespace Aras.Tools.TallaRia.Helpers
{
    public static class PackageConfigHelper
    {
        public static string GetRelativePathByModuleId(string moduleId, InputParameters inputParameters)
        {
            if (inputParameters == null)
            {
                throw new ArgumentNullException(nameof(inputParameters));
            }

            var relativePath = inputParameters.SystemProperties.PropertyConfigFromDictionary
                .Where(property => property.Value.TypeProperty == TypeProperty.Directory &&
                                   property.Value is PropertyForBackupModel &&
                                   ((PropertyForBackupModel) property.Value).CorrespondingModuleId == moduleId)
                .Select(property => property.Value.Value)
                .FirstOrDefault();

            // A matching property with a null value also falls back here, so the result is never
            // null.
            if (relativePath == null)
            {
                relativePath = inputParameters.SystemProperties.InnovatorDirectory.Value ?? string.Empty;
            }

            return relativePath;
        }
    }
}
