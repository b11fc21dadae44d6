/*
 * Turns command-line arguments into an InputModel and configures the tool's logger and the core
 * library's logger from it. It then hands the model to CmdArgProcessor, whose boolean result
 * becomes the exit code. Bad arguments are signalled by leaving IsValidModel false, not by
 * throwing.
 */
using System;
using Aras.Tools.DorviLio.Models;
using Aras.Tools.TallaRia.Models;

namespace Aras.Tools.DorviLio
{
    /// <summary>
    /// Console entry: parses the arguments, sets the log level and runs the command; the exit code
    /// is 0 on success and 1 on failure.
    /// </summary>
    internal static class Program
    {
        internal static int Main(string[] args)
        {
            var model = ParseArguments(args);
            // The log level is applied even when parsing failed; in that case it is whatever
            // InputParameters holds by default.
            Logger.Instance.SetLogLevel(model.InputParameters.LogLevel);
            // The core library logs through the same logger, also before any install or download.
            TallaRia.Logger.Instance.Initialize(Logger.Instance.Log);

            // An invalid model is still passed on, and CmdArgProcessor decides what to do with it.
            return CmdArgProcessor.RunCommand(model) ? 0 : 1;
        }

        /// <summary>
        /// COMMAND [name [version]] [options] [Name=Value ...]; the syntax is described by
        /// CommonResources.UsageCommand. The model stays invalid when there is no command or an
        /// argument cannot be read.
        /// </summary>
        internal static InputModel ParseArguments(string[] args)
        {
            var model = new InputModel();
            // With no arguments the model is returned invalid and CommandMain is never set.
            if (args.Length == 0)
            {
                return model;
            }

            // The command is upper-cased, so "install" becomes "INSTALL".
            model.CommandMain = args[0].ToUpperInvariant();
            var parameters = model.InputParameters;
            var positionalCount = 0;

            for (var i = 1; i < args.Length; i++)
            {
                var arg = args[i];
                // Options are matched lower-cased, so -Path and -PATH both work; option values
                // keep their original case.
                switch (arg.ToLowerInvariant())
                {
                    case "-path":
                        // The pre-increment moves to the value. If the option is the last
                        // argument, the model is returned invalid.
                        if (++i == args.Length)
                        {
                            return model;
                        }

                        parameters.PackageRealPath = args[i];
                        break;
                    case "-modules":
                        if (++i == args.Length)
                        {
                            return model;
                        }

                        // For "-modules a, ,b" the ids added are "a" and "b": entries are trimmed
                        // and empty ones dropped.
                        foreach (var moduleId in args[i].Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
                        {
                            parameters.InstallationModuleIdsSelectedByUser.Add(moduleId);
                        }

                        break;
                    case "-overwrite":
                        model.OverwritePackage = true;
                        break;
                    case "-backupcode":
                        parameters.BackupCodeTree = true;
                        break;
                    case "-backupdb":
                        parameters.BackupDb = true;
                        break;
                    case "-skipversioncheck":
                        parameters.SkipInnovatorVersionValidation = true;
                        break;
                    case "-log":
                        // TryParse is case-insensitive and also accepts numeric text, so IsDefined
                        // rejects numbers that name no LogLevel member. A missing or bad value
                        // leaves the model invalid.
                        if (++i == args.Length || !Enum.TryParse(args[i], true, out LogLevel logLevel) || !Enum.IsDefined(logLevel))
                        {
                            return model;
                        }

                        parameters.LogLevel = logLevel;
                        break;
                    default:
                        var separatorIndex = arg.IndexOf('=');
                        // Any unknown dash argument makes the model invalid, even one that
                        // contains '='.
                        if (arg.StartsWith('-'))
                        {
                            return model;
                        }

                        // An index above zero is required, so "=x" has an empty name and is taken
                        // as a positional argument instead.
                        if (separatorIndex > 0)
                        {
                            // A property value given by the user is merged into the package config.
                            var property = parameters.SystemProperties[arg.Substring(0, separatorIndex)];
                            // Everything after the first '=' is the value, so "A=b=c" sets
                            // property A to "b=c".
                            property.Value = arg.Substring(separatorIndex + 1);
                            property.SetByUser = true;
                        }
                        else if (positionalCount == 0)
                        {
                            // The first plain argument is the package name and the second is the
                            // version; a third makes the model invalid.
                            parameters.SystemProperties.PackageName.Value = arg;
                            positionalCount++;
                        }
                        else if (positionalCount == 1)
                        {
                            parameters.SystemProperties.PackageVersion.Value = arg;
                            positionalCount++;
                        }
                        else
                        {
                            return model;
                        }

                        break;
                }
            }

            // Reached only when every argument was consumed without an early return.
            model.IsValidModel = true;
            return model;
        }
    }
}
