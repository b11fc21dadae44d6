/*
 * Provides small predicate and try-style helpers over strings, files, environment variables and
 * assembly versions. Most follow the TryParse shape of a bool result plus an out value, and they
 * return false with null or zero when the input is null or missing rather than throwing.
 * AssemblyGetVersion and PropertyExists are the exceptions, since they can throw.
 */
using Aras.Tools.TallaRia.Exceptions;
using Aras.Tools.TallaRia.Extensions;
using Aras.Tools.TallaRia.Implementations;
using Aras.Tools.TallaRia.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Aras.Tools.TallaRia.Helpers
{
    internal static class ExtraConfigFunction
    {
        /// <summary>
        /// These parsers use the current culture's formats, so the same text can parse differently
        /// per machine; for example "1,5" is 1.5 for DoubleParse only where the comma is the
        /// decimal separator.
        /// </summary>
        internal static bool IntParse(string str, out int value)
        {
            return int.TryParse(str, out value);
        }

        internal static bool LongParse(string str, out long value)
        {
            return long.TryParse(str, out value);
        }

        internal static bool DoubleParse(string str, out double value)
        {
            return double.TryParse(str, out value);
        }

        internal static bool DateTimeParse(string str, out DateTime value)
        {
            return DateTime.TryParse(str, out value);
        }

        /// <summary>
        /// Never returns false. A missing file throws QuameVanException with a hint for the user.
        /// A file that is not an assembly makes GetAssemblyName throw.
        /// </summary>
        internal static bool AssemblyGetVersion(string path, out string value)
        {
            // GetAssemblyName reads the version from the file's metadata without loading the
            // assembly into the process.
            value = FileManager.FileExists(path) ? AssemblyName.GetAssemblyName(path).Version.ToString() : null;
            if (value == null)
            {
                throw new QuameVanException(CommonResources.ErrorParsingPackageConfigFailedToDetermineFileVersion.GetStringByFormat(path))
                {SuggestionForUser = CommonResources.PleaseUpdateTheInnovatorDirectoryParameter};
            }

            return value != null;
        }

        internal static bool EnvironmentGetVariable(string variable, out string value)
        {
            // An unset variable yields null and false; a variable set to an empty string still
            // returns true.
            value = Environment.GetEnvironmentVariable(variable);
            return value != null;
        }

        internal static bool PropertyExists(string propertyName, IList<string> list)
        {
            // Comparison is case-insensitive through invariant upper-casing, so "Path" matches
            // "PATH"; a null list, name or element throws instead of returning false.
            return list.Any(s => s.ToUpperInvariant() == propertyName.ToUpperInvariant());
        }

        internal static bool DirectoryExists(string path)
        {
            return path != null && FileManager.DirectroryExists(path);
        }

        internal static bool FileExists(string path)
        {
            return path != null && FileManager.FileExists(path);
        }

        internal static bool FileGetLength(string path, out long value)
        {
            if (path != null && FileManager.FileExists(path))
            {
                // Length is the file size in bytes; a missing file or a null path gives 0 and
                // false.
                value = new System.IO.FileInfo(path).Length;
                return true;
            }
            value = 0;
            return false;
        }

        internal static bool StringContains(string source, string value)
        {
            if (source == null || value == null)
                return false;
            // string.Contains here is ordinal and case-sensitive.
            return source.Contains(value);
        }

        internal static bool StringGetLength(string str, out int value)
        {
            if (str != null)
            {
                value = str.Length;
                return true;
            }
            value = 0;
            return false;
        }

        internal static bool StringReplace(string source, string oldValue, string newValue, out string value)
        {
            if (source == null || oldValue == null || newValue == null)
            {
                value = null;
                return false;
            }
            value = source.Replace(oldValue, newValue);
            return true;
        }

        internal static bool StringSubstring(string str, int startIndex, int lenght, out string value)
        {
            // The bounds check keeps Substring from throwing: for "abcdef", start 4 and lenght 2
            // returns "ef", while lenght 3 fails because 4 + 3 exceeds 6.
            if (str == null || startIndex < 0 || lenght < 0 || startIndex > str.Length || startIndex + lenght > str.Length)
            {
                value = null;
                return false;
            }

            value = str.Substring(startIndex, lenght);
            return true;
        }
    }
}
