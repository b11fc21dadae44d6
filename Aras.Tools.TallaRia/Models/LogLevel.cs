using log4net;
using log4net.Config;

namespace Aras.Tools.TallaRia.Models
{
    /// <summary>
	/// Level of logging
	/// </summary>
	public enum LogLevel
    {
        /// <summary>
        /// No logging
        /// </summary>
        No,

        /// <summary>
        /// Log is being written only for errors
        /// </summary>
        Some,

        /// <summary>
        /// Moderate level of logging
        /// </summary>
        Info,

        /// <summary>
        /// Maximum level of logging
        /// </summary>
        Debug,
        Information = Info,
        ConsoleDetail = Debug
    }
}
