using Aras.Tools.TallaRia.Extensions;

namespace Aras.Tools.TallaRia.Models
{
    /// <summary>
    /// Holds the Innovator version as separate string parts; none of them is parsed or checked
    /// here, so any of them may be null or non-numeric.
    /// </summary>
    internal class DataInnovator
    {
        /// <summary>
        /// Старший номер версии Innovator
        /// </summary>
        internal string VersionMajor { get; set; }

        /// <summary>
        /// Младший номер версии Innovator
        /// </summary>
        internal string VersionMinor { get; set; }

        /// <summary>
        /// Сервис Пак версии Innovator
        /// <remarks>Используется для версии 12 и ниже</remarks>
        /// </summary>
        internal string VersionServicePack { get; set; }

        /// <summary>
        /// Сборка Innovator
        /// </summary>
        internal string VersionBuild { get; set; }

        /// <summary>
        /// Обновление только для сервиса Innovator
        /// <remarks>Используется для версии 14 и выше</remarks>
        /// </summary>
        internal string VersionServiceUpdate { get; set; }

        /// <summary>
        /// Полная версия Innovator
        /// </summary>
        internal string InnovatorFullVersion
        {
            get
            {
                // A major part that is not an integer falls through to the older "major.minor
                // servicepack" format. For example, "14", "0", "3" gives "14.0.3", while "12",
                // "0", "SP9" gives "12.0 SP9".
                if ((int.TryParse(VersionMajor, out int versionMajor)) && (versionMajor >= 14))
                {
                    return StringExtensions.GetStringByFormat("{0}.{1}.{2}", VersionMajor, VersionMinor,
                        VersionServiceUpdate);
                }

                // The space before the service pack is part of the format, so comparisons against
                // this string must include it.
                return StringExtensions.GetStringByFormat("{0}.{1} {2}", VersionMajor, VersionMinor, VersionServicePack);
            }
        }
    }
}
