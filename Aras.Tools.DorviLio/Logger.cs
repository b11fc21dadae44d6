/*
 * Holds one shared log4net logger that is created lazily; the first read of Log also loads
 * log4net's XML configuration, and SetLogLevel maps the application's LogLevel to a log4net Level.
 */
using Aras.Tools.TallaRia.Models;
using log4net;
using log4net.Core;
using System.Reflection;

namespace Aras.Tools.DorviLio
{
  internal class Logger
  {
    private static Logger instance;
    private ILog log;

    /// <summary>
    /// Provide a singleton for logging purposes.
    /// </summary>
    internal static Logger Instance
    {
      get
      {
        if (instance == null)
        {
          instance = new Logger();
        }

        return instance;
      }
    }

    internal ILog Log
    {
      get
      {
        if (log == null)
        {
          // Named after the declaring type of this getter, which is this Logger class.
          log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
          // Falls back to the executing assembly when there is no entry assembly.
          log4net.Config.XmlConfigurator.Configure(LogManager.GetRepository(Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()));
        }

        return log;
      }
    }

    private Logger()
    {
    }

    public void SetLogLevel(LogLevel logLevel)
    {
      Level level = TallaRia.Logger.GetLevelByLogLevel(logLevel);
      // A null mapping leaves the current level unchanged.
      if (level != null)
      {
        ((log4net.Repository.Hierarchy.Logger)Log.Logger).Level = level;
      }
    }
  }
}
