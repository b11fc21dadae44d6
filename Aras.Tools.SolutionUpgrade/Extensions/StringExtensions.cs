/*
 * Formats composite strings under invariant culture, so output never follows the machine's locale.
 */
using System.Globalization;

namespace Aras.Tools.SolutionUpgrade.Extensions
{
    public static class StringExtensions
    {
        public static string FormatWithArgs(this string input, params object[] args)
        {
            return string.Format(CultureInfo.InvariantCulture, input, args);
        }
    }
}
