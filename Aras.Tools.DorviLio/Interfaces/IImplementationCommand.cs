/*
 * Lists the package operations the console commands use. These are download and install from
 * parsed input parameters, local and online package lookups by name and version, modules read from
 * a configuration path, and both package group lists.
 */
using System.Collections.Generic;
using Aras.Tools.TallaRia.Models;

namespace Aras.Tools.DorviLio.Interfaces
{
    /// <summary>
    /// The package actions the console commands call.
    /// </summary>
    internal interface IImplementationCommand
    {
        bool DownloadPackage(InputParameters inputParameters, bool overwritePackage);

        bool InstallationPackage(InputParameters inputParameters, bool overwritePackage);

        Package GetLocalPackageByNameAndVersion(string name, string version);

        Package GetOnlinePackageByNameAndVersion(string name, string version);

        IList<ModuleForInstall> GetModuleForInstalls(string configPath);

        IList<GroupPackages> LocalPackages { get; }

        IList<GroupPackages> OnlinePackages { get; }
    }
}
