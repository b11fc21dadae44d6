using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Text;
using log4net;
using log4net.Appender;
using log4net.Core;
using log4net.Layout;
using log4net.Repository.Hierarchy;

namespace Aras.Tools.QuameVanGui
{
    /// <summary>
    /// The program's log: configured from the log4net section of the app config, like the console
    /// program's, plus the appender that feeds the log panel of the progress screens.
    /// </summary>
    public static class Logger
    {
        static Logger()
        {
            var repository = LogManager.GetRepository(Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly());
            log4net.Config.XmlConfigurator.Configure(repository);
            Log = LogManager.GetLogger(repository.Name, typeof(Logger));

            NotificationAppend = new NotificationAppender
            {
                Name = "NotificationAppender",
                Layout = new PatternLayout("%date [%-5level] - %message%newline")
            };
            NotificationAppend.ActivateOptions();
            ((Hierarchy)repository).Root.AddAppender(NotificationAppend);
        }

        public static ILog Log { get; }

        public static NotificationAppender NotificationAppend { get; }
    }

    /// <summary>
    /// Keeps the logged text of the current run for the "show log" panel.
    /// </summary>
    public class NotificationAppender : AppenderSkeleton, INotifyPropertyChanged
    {
        private readonly StringBuilder _notification = new StringBuilder();
        private readonly object _lock = new object();

        public event PropertyChangedEventHandler PropertyChanged;

        public string Notification
        {
            get
            {
                lock (_lock)
                {
                    return _notification.ToString();
                }
            }
        }

        public void CleanNotification()
        {
            lock (_lock)
            {
                _notification.Clear();
            }

            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Notification)));
        }

        protected override void Append(LoggingEvent loggingEvent)
        {
            using (var writer = new StringWriter())
            {
                RenderLoggingEvent(writer, loggingEvent);
                lock (_lock)
                {
                    _notification.Append(writer);
                }
            }

            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Notification)));
        }
    }
}
