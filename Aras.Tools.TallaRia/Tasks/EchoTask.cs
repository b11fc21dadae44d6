/*
 * Writes the echo element's Message and Text, each prefixed with "[echo] ", either to a log file
 * or, when no LogFile is set, to the shared logger. A relative log file name is placed under the
 * Package.Dir property when that property has a value, and the file's folder is created if needed.
 * When both Message and Text are empty, a single bare prefix line is written, so every echo
 * produces at least one line.
 */
using System.IO;
using System.Threading;
using Aras.Tools.TallaRia.Interfaces;
using Aras.Tools.TallaRia.Models;
using Aras.Tools.TallaRia.Tasks.Common;

namespace Aras.Tools.TallaRia.Tasks
{
    internal class EchoTask : BaseTask
    {
        internal const string LineBeginning = "[echo] ";

        private readonly Echo _echo;
        private readonly IPackageConfigWrapper _packageConfigWrapper;

        public EchoTask(Echo echo, IPackageConfigWrapper packageConfigWrapper) 
            : base(echo.FailOnError)
        {
            _echo = echo;
            _packageConfigWrapper = packageConfigWrapper;
        }

        protected override void ExecuteTask(CancellationToken cancellationToken)
        {
            if (!string.IsNullOrEmpty(_echo.LogFile))
            {
                string logFile = _echo.LogFile;
                // Path.Combine returns logFile unchanged when it is rooted, so only a relative
                // name ends up under Package.Dir; without that property, a relative name resolves
                // against the working directory.
                _packageConfigWrapper.PropertyConfigDictionary.TryGetValue("Package.Dir", out PropertyModel property);

                if (property != null && !string.IsNullOrEmpty(property.Value))
                {
                    logFile = Path.Combine(property.Value, logFile);
                }

                FileInfo file = new FileInfo(logFile);

                // The folder is created before the writer opens, because opening a file in a
                // missing folder fails.
                if (!file.Directory.Exists)
                {
                    file.Directory.Create();
                    file.Directory.Refresh();
                }

                // AppendToFile false replaces any existing content. The using block disposes the
                // writer on every exit, including the early return below.
                using (StreamWriter writer = new StreamWriter(file.FullName, _echo.AppendToFile))
                {
                    if (string.IsNullOrEmpty(_echo.Message) && string.IsNullOrEmpty(_echo.Text))
                    {
                        writer.WriteLine(LineBeginning);
                        return;
                    }

                    // Message is written before Text, so when both are set they appear as two
                    // lines in that order.
                    if (!string.IsNullOrEmpty(_echo.Message))
                    {
                        writer.WriteLine(LineBeginning + _echo.Message);
                    }

                    if (!string.IsNullOrEmpty(_echo.Text))
                    {
                        writer.WriteLine(LineBeginning + _echo.Text);
                    }
                }
            }
            else
            {
                if (string.IsNullOrEmpty(_echo.Message) && string.IsNullOrEmpty(_echo.Text))
                {
                    Logger.Instance.WriteLog.Info(LineBeginning);
                    return;
                }

                // Same order and prefix as the file branch, but each line goes to the logger at
                // Info level.
                if (!string.IsNullOrEmpty(_echo.Message))
                {
                    Logger.Instance.WriteLog.Info(LineBeginning + _echo.Message);
                }

                if (!string.IsNullOrEmpty(_echo.Text))
                {
                    Logger.Instance.WriteLog.Info(LineBeginning + _echo.Text);
                }
            }
        }
    }
}
