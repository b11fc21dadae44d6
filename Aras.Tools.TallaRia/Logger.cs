/*
 * A lazily created singleton wraps a log4net ILog passed to Initialize, which must run before
 * WriteLog, SetOutputPathLog or DeleteAppender, since they use the stored logger. SetOutputPathLog
 * attaches a file appender to that logger and switches the repository root level. DeleteAppender
 * detaches and closes that appender and restores the root level. The appender and saved level are
 * static, so only the latest file output is tracked.
 */
namespace Aras.Tools.TallaRia
{
    using log4net;
    using log4net.Appender;
    using log4net.Core;
    using log4net.Repository.Hierarchy;
    using System;
    using System.IO;
    using Aras.Tools.TallaRia.Implementations;
    using Aras.Tools.TallaRia.Models;

    internal class Logger
    {
        private ILog _log;

        /// <summary>
        /// Root level captured by SetOutputPathLog before it changes it, restored by
        /// DeleteAppender.
        /// </summary>
        private static Level _oldLogLevel;
        private static IAppender _appender;

        private static Logger instance;
        private Logger() { }

        internal static Logger Instance
        {
            get
            {
                if (null == instance)
                {
                    instance = new Logger();
                }
                    
                return instance;
            }
        }

        internal void Initialize(ILog logger)
        {
            if (logger == null)
            {
                throw new ArgumentNullException(nameof(logger));
            }

            _log = logger;
        }

        public ILog WriteLog
        {
            get
            {
                return _log;
            }
        }

        internal static void DeleteAppender()
        {
            if (_appender != null)
            {
                // Cast to the hierarchy logger so the appender added by SetOutputPathLog can be
                // removed by name.
                var hier = ((log4net.Repository.Hierarchy.Logger)Instance.WriteLog.Logger);
                hier.RemoveAppender(_appender.Name);
                _appender.Close();

                // Revert the logging level.
                SaveLogLevel(_oldLogLevel);
            }
        }

        internal static void SetOutputPathLog(string pathFile, LogLevel logLevel)
        {
            var fileInfo = new FileInfo(pathFile);
            FileManager.CreateDirectoryIfNotExists(fileInfo.DirectoryName);

            _appender = CreateFileAppender(pathFile, "TallaRiaAppender");
            ((log4net.Repository.Hierarchy.Logger)Instance.WriteLog.Logger).AddAppender(_appender);

            // Read before SaveLogLevel runs, so this holds the level in force before this call.
            _oldLogLevel = ((Hierarchy)LogManager.GetRepository()).Root.Level;

            // Save new logging level.
            var newLogLevel = GetLevelByLogLevel(logLevel);
            SaveLogLevel(newLogLevel);
        }

        /// <summary>
        /// No turns logging off, Info and Debug map directly, and any other value falls back to
        /// Warn.
        /// </summary>
        public static Level GetLevelByLogLevel(LogLevel logLevel)
        {
            switch (logLevel)
            {
                case LogLevel.No:
                    return Level.Off;
                case LogLevel.Info:
                    return Level.Info;
                case LogLevel.Debug:
                    return Level.Debug;
                default:
                    return Level.Warn;
            }
        }

        private static void SaveLogLevel(Level level)
        {
            // A null level leaves the root unchanged; raising the event notifies repository
            // listeners of the new level.
            if (level != null)
            {
                var hier = ((Hierarchy)LogManager.GetRepository());
                hier.Root.Level = level;
                hier.RaiseConfigurationChanged(EventArgs.Empty);
            }
        }

        private static IAppender CreateFileAppender(string fileName, string appenderName)
        {
            // Appends to an existing file instead of truncating it.
            var fileAppender = new FileAppender
            {
                Name = appenderName,
                File = fileName,
                AppendToFile = true
            };

            var patternLayout = new log4net.Layout.PatternLayout
            {
                Header = "[START LOG]\n",
                Footer = "\n[END LOG]",
                ConversionPattern = "%date [%-5level] (%thread) - %message%newline"
            };
            patternLayout.ActivateOptions();

            fileAppender.Layout = patternLayout;
            // Activated after its layout is set.
            fileAppender.ActivateOptions();
            return fileAppender;
        }
    }
}
