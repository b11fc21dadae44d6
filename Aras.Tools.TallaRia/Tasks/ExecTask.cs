/*
 * Runs one build step in one of two ways: the "applyaml" action sends collected XML to Innovator
 * as a single AML request, and any other action starts an external program and waits for it. For a
 * program, stdout and stderr are both routed through OutputHandler, which appends timestamped
 * lines to an output file when one is configured or writes them to the log otherwise. The process
 * object is shared between ExecuteTask, the cancellation callback and the handler, and it is
 * disposed when the run ends. A timeout, a nonzero exit code or an AML error response fails the
 * task.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Xml;
using Aras.IOM;
using Aras.Tools.TallaRia.Exceptions;
using Aras.Tools.TallaRia.Extensions;
using Aras.Tools.TallaRia.Implementations;
using Aras.Tools.TallaRia.Interfaces;
using Aras.Tools.TallaRia.Models;
using Aras.Tools.TallaRia.Resources;
using Aras.Tools.TallaRia.Tasks.Common;

namespace Aras.Tools.TallaRia.Tasks;

/// <summary>Class for executing the application with the specified arguments.</summary>
internal class ExecTask(Exec exec, IPackageConfigWrapper packageConfigWrapper, InputParameters inputParameters,
    string packagePath) : BaseTask(exec.FailOnError)
{
    #region Constants

    /// <summary>
    /// Compared without regard to case, so "ApplyAML" selects the AML branch too.
    /// </summary>
    private const string ApplyAMLAction = "applyaml";

    #endregion

    #region Private fields

    /// <summary>
    ///     Path to output
    /// </summary>
    private string _outputPathForExec = string.Empty;

    /// <summary>
    ///     Represents execution properties
    /// </summary>
    private readonly Exec _exec = exec;

    private readonly InputParameters _inputParameters = inputParameters;

    private readonly string _packagePath = packagePath;

    private readonly IPackageConfigWrapper _packageConfigWrapper = packageConfigWrapper;

    /// <summary>
    ///     Flag to specify where output of file will be writen
    /// </summary>
    private bool IsOutputToFile;

    /// <summary>
    ///     The object for locking in the event process for writing to log
    /// </summary>
    private readonly object outputReceivedLocker = new();

    /// <summary>
    ///     Process class Field
    /// </summary>
    private Process _process;

    #endregion

    #region Methods

    /// <summary>Execute the program.</summary>
    /// <exception cref="TimeoutException">Process reply timeout</exception>
    protected override void ExecuteTask(CancellationToken cancellationToken)
    {
        if (string.Equals(_exec.Action, ApplyAMLAction, StringComparison.OrdinalIgnoreCase))
        {
            var amlCode = string.Empty;
            // XML is gathered only when there is exactly one items entry; with none or several,
            // the request sent is the empty "<AML></AML>".
            if (_exec.ItemsNode.Count == 1)
            {
                // An entry that is not an object array counts as empty, and array members that are
                // not XmlNode are skipped, so only XML nodes end up in the request, in their
                // original order.
                foreach (object item in _exec.ItemsNode[0] as object[] ?? [])
                {
                    if (item is XmlNode node)
                    {
                        amlCode += node.OuterXml;
                    }
                }
            }

            amlCode = $"<AML>{amlCode}</AML>";
            Logger.Instance.WriteLog.Info(CommonResources.Request.GetStringByFormat(amlCode));
            var innovatorWrapper = new InnovatorWrapper(_inputParameters.SystemProperties.InnovatorUrl.Value,
                _inputParameters.SystemProperties.InnovatorDb.Value,
                _inputParameters.SystemProperties.InnovatorUserName.Value,
                _inputParameters.SystemProperties.InnovatorPassword.Value);
            Item response = innovatorWrapper.ApplyAML(amlCode);
            // An error response stops the task with the server's error text, and the property
            // below is then left unchanged.
            if (response.isError())
            {
                throw new TaskException(CommonResources.Response.GetStringByFormat(response.getErrorString()));
            }

            Logger.Instance.WriteLog.Info(CommonResources.Response.GetStringByFormat(response.dom.OuterXml));
            // The full response XML is stored only when a property name is given; otherwise it is
            // just logged.
            if (!string.IsNullOrEmpty(_exec.Property))
            {
                _packageConfigWrapper.AddOrUpdatePropertyConfig(_exec.Property, response.dom.OuterXml);
            }
        }
        else
        {
            try
            {
                _process = new Process();

                // On cancellation the handlers are detached before the kill so no late output is
                // written; any failure here is ignored because the process may already have exited
                // or been disposed.
                // The registration is released when the task ends.
                using var registration = cancellationToken.Register(() =>
                {
                    try
                    {
                        if (!_process.HasExited)
                        {
                            _process.OutputDataReceived -= OutputHandler;
                            _process.ErrorDataReceived -= OutputHandler;
                            _process.Kill();
                        }
                    }
                    catch
                    {
                        // ignored
                    }
                });

                // Relative paths are taken from the package folder; a named working directory
                // below it is created if missing so the process can start there.
                if (string.IsNullOrEmpty(_exec.WorkingDirect))
                {
                    _process.StartInfo.WorkingDirectory = _packagePath;
                }
                else
                {
                    var directoryPath = Path.Combine(_packagePath, _exec.WorkingDirect);
                    FileManager.CreateDirectoryIfNotExists(directoryPath);
                    _process.StartInfo.WorkingDirectory = directoryPath;
                }

                // Without a base directory the program name is used as given; with one, it is
                // joined to the package folder, e.g. "tools" and "run.exe" give
                // "<package>/tools/run.exe".
                _process.StartInfo.FileName = string.IsNullOrEmpty(_exec.BaseDirectory)
                    ? _exec.Program
                    : Path.Combine(_packagePath, _exec.BaseDirectory, _exec.Program);
                _process.StartInfo.CreateNoWindow = true;
                _process.StartInfo.Arguments = string.IsNullOrEmpty(_exec.CommandLine) ? string.Empty : _exec.CommandLine;
                // Shell execution is turned off because the .NET Process class allows stream
                // redirection only when UseShellExecute is false, and the two redirects below feed
                // OutputHandler.
                _process.StartInfo.UseShellExecute = false;
                _process.StartInfo.RedirectStandardOutput = true;
                _process.StartInfo.RedirectStandardError = true;

                _process.OutputDataReceived += OutputHandler;
                _process.ErrorDataReceived += OutputHandler;

                if (!string.IsNullOrEmpty(_exec.Output))
                {
                    // Each task keeps its own output target.
                    IsOutputToFile = true;
                    // The output file path is relative to the working directory chosen above, not
                    // to the package folder, and the file is created up front so the handler can
                    // append to it.
                    _outputPathForExec = Path.Combine(_process.StartInfo.WorkingDirectory, _exec.Output);
                    FileManager.CreateFileIfNotExists(_outputPathForExec);
                }
                else
                {
                    IsOutputToFile = false;
                }

                Logger.Instance.WriteLog.Info(CommonResources.ProgramStarting.GetStringByFormat(_process.StartInfo.FileName,
                    _process.StartInfo.Arguments, _process.StartInfo.WorkingDirectory));

                _process.Start();
                // The asynchronous reads must begin after Start; from here the handler may run on
                // other threads while this method waits.
                _process.BeginOutputReadLine();
                _process.BeginErrorReadLine();

                if (_exec.Timeout > 0)
                {
                    // Timeout is in milliseconds, as taken by WaitForExit; zero or a negative
                    // value means the process is waited for without a limit.
                    if (!_process.WaitForExit(_exec.Timeout))
                    {
                        // A responding process is asked to close its main window first; one that is
                        // still running is killed. Both paths still end in TimeoutException.
                        if (_process.Responding)
                        {
                            _process.CloseMainWindow();
                            _process.WaitForExit(_exec.Timeout);
                        }

                        if (!_process.HasExited)
                        {
                            _process.Kill();
                            _process.WaitForExit(_exec.Timeout);
                        }

                        throw new TimeoutException(CommonResources.ErrorTimeOutProgramExecution.GetStringByFormat(_process.StartInfo.FileName));
                    }

                    // The call without a timeout also waits until the redirected streams have been
                    // read to the end, so every output line is handled before the exit code is
                    // checked.
                    _process.WaitForExit();
                }
                else
                {
                    _process.WaitForExit();
                }

                // Any nonzero exit code fails the task, a negative one from a crash included.
                if (_process.ExitCode != 0)
                {
                    // When output went to the log instead of a file, the path in this message is
                    // empty.
                    throw new TaskException(CommonResources.ErrorExecutingProcessSeeDetailsInOutputFile.GetStringByFormat(_process.StartInfo.FileName,
                        _outputPathForExec));
                }
            }
            finally
            {
                // Runs on success, timeout and failure alike.
                _process.Dispose();
            }
        }
    }

    /// <summary>Event handler for process and writes to out.</summary>
    /// <param name="sendingProcess">The sending process.</param>
    /// <param name="outLine">The out line.</param>
    private void OutputHandler(object sendingProcess, DataReceivedEventArgs outLine)
    {
        // Stdout and stderr events can arrive at the same time; the lock keeps their lines from
        // interleaving in the file or the log.
        lock (outputReceivedLocker)
        {
            // A null line marks the end of a stream and is not written.
            if (outLine.Data != null)
            {
                if (IsOutputToFile)
                {
                    // The file is opened in append mode for each line and closed at once, so lines
                    // from earlier runs are kept and each line is written out as it arrives.
                    using var writer = new StreamWriter(_outputPathForExec, true);
                    // Each line is prefixed with the local time in the invariant culture, with
                    // hyphens between hours, minutes and seconds.
                    writer.WriteLine($"{DateTime.Now.ToString("yyyy-MM-dd HH-mm-ss", CultureInfo.InvariantCulture)}: {outLine.Data}");
                }
                else
                {
                    Logger.Instance.WriteLog.Info(outLine.Data);
                }
            }
        }
    }

    #endregion
}
