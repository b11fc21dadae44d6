/*
 * Sends a parsed console command either to local printing or to the shared command object, and
 * reduces the outcome to a boolean. RunCommand checks the model first: an invalid one gets the
 * usage text and false. Otherwise it passes the main command name to ProcessingInputData. That
 * method routes DOWNLOAD and INSTALL to the command object and prints help, package lists or
 * module parameters itself. Package lists go through ConsolePaging, while module parameters are
 * written straight to the console.
 */
using System;
using System.Globalization;
using System.Linq;
using Aras.Tools.DorviLio.Helpers;
using Aras.Tools.DorviLio.Interfaces;
using Aras.Tools.DorviLio.Models;
using Aras.Tools.DorviLio.Resources;

namespace Aras.Tools.DorviLio
{
    /// <summary>
    /// Maps the parsed main command to its action and turns every failure into a false result for
    /// the caller.
    /// </summary>
    internal static class CmdArgProcessor
    {
        /// <summary>
        /// One shared command object serves every call in the process.
        /// </summary>
        private static readonly IImplementationCommand ImplementationCommand = new ImplementationCommand();

        internal static bool RunCommand(InputModel model)
        {
            try
            {
                // Write is used here, so the usage text ends without the newline that PrintHelp
                // adds after it.
                if (!model.IsValidModel)
                {
                    System.Console.Write(CommonResources.UsageCommand);
                    return false;
                }

                // The command name is passed apart from the model, so ProcessingInputData reads
                // every other input, such as parameters and the overwrite flag, from the same
                // model.
                return ProcessingInputData(model.CommandMain, model);
            }
            catch (Exception ex)
            {
                // Exceptions from any branch, including those raised inside the command object's
                // download or install, are caught here, logged through the shared logger and
                // reported to the caller only as false.
                Logger.Instance.Log.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Returns false only for a failed download or install, a missing package name or a local
        /// package that is not found; HELP, both listings and unrecognised names all reach the
        /// final true.
        /// </summary>
        internal static bool ProcessingInputData(string command, InputModel model)
        {
            // Command names are matched exactly as written here, in upper case.
            switch (command)
            {
                case "HELP":
                    PrintHelp();
                    break;
                case "DOWNLOAD":
                    // The overwrite flag decides whether a package already stored locally blocks
                    // the download or is fetched again.
                    if (!ImplementationCommand.DownloadPackage(model.InputParameters, model.OverwritePackage))
                    {
                        return false;
                    }

                    break;
                case "INSTALL":
                    if (!ImplementationCommand.InstallationPackage(model.InputParameters, model.OverwritePackage))
                    {
                        return false;
                    }

                    break;
                case "LISTPARAMETERS":
                    // Parameters are listed only for a package already stored locally; nothing is
                    // fetched online here.
                    if (!PackageNameIsValid(model.InputParameters.SystemProperties.PackageName.Value))
                    {
                        return false;
                    }

                    // With an empty version this resolves to the newest local package of that
                    // name; otherwise the version must match exactly, ignoring case.
                    var listParametersPackage = ImplementationCommand.GetLocalPackageByNameAndVersion(
                        model.InputParameters.SystemProperties.PackageName.Value,
                        model.InputParameters.SystemProperties.PackageVersion.Value);
                    if (listParametersPackage == null)
                    {
                        ConsoleCmd.ShowError(CommonResources.PackageNotFound);
                        return false;
                    }

                    // The header prints the found package's own name and version, so a missing
                    // version shows up here as the one actually resolved.
                    System.Console.WriteLine(string.Format(CultureInfo.InvariantCulture, CommonResources.FullNamePackage, listParametersPackage.Name,
                        listParametersPackage.Version));
                    // The module list is read from the found package's ConfigPath, not from any
                    // path the user gave.
                    ShowListParameters(
                        ImplementationCommand.GetModuleForInstalls(listParametersPackage.ConfigPath));
                    break;
                case "LISTLOCAL":
                    System.Console.WriteLine(CommonResources.ListLocalPackages);
                    ShowPackages(ImplementationCommand.LocalPackages);
                    break;
                case "LISTONLINE":
                    System.Console.WriteLine(CommonResources.ListOnlinePackages);
                    ShowPackages(ImplementationCommand.OnlinePackages);
                    break;
                // An unknown command prints a warning yet still returns true.
                default:
                    ConsoleCmd.ShowWarning(
                        string.Format(CultureInfo.InvariantCulture, CommonResources.CommandNotFoundAndUseHelp, command));
                    break;
            }

            return true;
        }

        private static bool PackageNameIsValid(string packageName)
        {
            if (string.IsNullOrEmpty(packageName))
            {
                ConsoleCmd.ShowError(CommonResources.MissingPackageName);
                return false;
            }

            return true;
        }

        private static void ShowPackages(System.Collections.Generic.IList<TallaRia.Models.GroupPackages> packageGroups)
        {
            // An empty list prints a warning and returns before the pager is created, so the pager
            // never gets a count of zero.
            if (!packageGroups.Any())
            {
                ConsoleCmd.ShowWarning(CommonResources.ListEmpty);
                return;
            }

            // The line count includes one header per group plus one line per package; for example
            // two groups with three packages each give 8 lines, shown 20 per page.
            var consolePaging = new ConsolePaging
            {
                LineOnPage = 20,
                CountLines = packageGroups.SelectMany(gr => gr.Packages).Count() + packageGroups.Count
            };

            // Every header and version line goes through the same pager, so the lines written
            // match the CountLines total set above.
            foreach (var packageGroup in packageGroups)
            {
                consolePaging.ShowLine(string.Format(CultureInfo.InvariantCulture, CommonResources.ShowPackageName, packageGroup.Name));

                foreach (var package in packageGroup.Packages)
                {
                    consolePaging.ShowLine(string.Format(CultureInfo.InvariantCulture, CommonResources.ShowPackageVersion, package.Version));
                }
            }
        }

        private static void ShowListParameters(System.Collections.Generic.IList<TallaRia.Models.ModuleForInstall> moduleForInstalls)
        {
            foreach (var module in moduleForInstalls)
            {
                System.Console.WriteLine(string.Format(CultureInfo.InvariantCulture, CommonResources.ShowModuleName, module.Id));
                // Required properties are listed before optional ones, with no marker telling them
                // apart.
                foreach (var property in module.RequiredPropertiesHashSet)
                {
                    // A tab indents each property name under the module line printed above it.
                    System.Console.WriteLine("\t" + property.Name);
                }

                foreach (var property in module.OptionalPropertiesHashSet)
                {
                    System.Console.WriteLine("\t" + property.Name);
                }
            }
        }

        /// <summary>
        /// Unlike the invalid-model path, this prints the usage text on its own line, followed by
        /// the help description.
        /// </summary>
        public static void PrintHelp()
        {
            System.Console.WriteLine(CommonResources.UsageCommand);
            System.Console.WriteLine(CommonResources.HelpDescription);
        }
    }
}
