/*
 * Checks package compatibility by delegating to a CheckCompatibilityPackage built from the config
 * wrapper and input parameters, and returns its result unchanged.
 */
using System.Threading;
using Aras.Tools.TallaRia.Interfaces;
using Aras.Tools.TallaRia.Models;

namespace Aras.Tools.TallaRia.Implementations.Commands
{
    internal class CheckCompatibilityPackageCommand : ICommand
    {
        private readonly ICheckCompatibilityPackage _checkCompatibilityPackage;

        internal CheckCompatibilityPackageCommand(IPackageConfigWrapper packageConfigWrapper, InputParameters inputParameters)
        {
            // Unlike the other commands here, this one builds its worker itself instead of
            // receiving it, so tests cannot swap it through the constructor.
            _checkCompatibilityPackage = new CheckCompatibilityPackage(packageConfigWrapper, inputParameters);
        }

        public OperationResult Execute(CancellationToken cancellationToken)
        {
            return _checkCompatibilityPackage.CompatibilityPackage();
        }
    }
}
