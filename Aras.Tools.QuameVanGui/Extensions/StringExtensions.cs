using System.Globalization;

namespace Aras.Tools.QuameVanGui.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// Formats with the invariant culture.
        /// </summary>
        public static string GetStringByFormat(this string str, params object[] param)
        {
            return string.Format(CultureInfo.InvariantCulture, str, param);
        }
    }
}
