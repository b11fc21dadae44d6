/*
 * Runs the module installation on the unpacked package, using the package reference path and the
 * package config path, and returns the installer's result.
 */
using System.Threading;
using Aras.Tools.TallaRia.Helpers;
using Aras.Tools.TallaRia.Interfaces;
using Aras.Tools.TallaRia.Models;

namespace Aras.Tools.TallaRia.Implementations.Commands
{
    internal class InstallModuleCommand : ICommand
    {
        private readonly IInstallationModule _installationModule;

        internal InstallModuleCommand(IInstallationModule installationModule)
        {
            _installationModule = installationModule;
        }

        public OperationResult Execute(CancellationToken cancellationToken)
        {
            // This is the only command in these files that forwards the cancellation token, so a
            // long installation can be stopped through it.
            return _installationModule.RunInstallation(QuameVanWorkspace.PackageRefPath, QuameVanWorkspace.PackageConfigPath, cancellationToken);
        }
    }
}
