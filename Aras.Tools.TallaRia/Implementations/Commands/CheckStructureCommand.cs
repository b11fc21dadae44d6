/*
 * Checks the package structure by handing the stored config wrapper to the injected structure
 * checker and returning its result as is.
 */
using System.Threading;
using Aras.Tools.TallaRia.Interfaces;
using Aras.Tools.TallaRia.Models;

namespace Aras.Tools.TallaRia.Implementations.Commands
{
    internal class CheckStructureCommand : ICommand
    {
        private readonly IPackageStructure _packageStructure;
        private readonly IPackageConfigWrapper _packageConfigWrapper;

        internal CheckStructureCommand(IPackageStructure packageStructure, IPackageConfigWrapper packageConfigWrapper)
        {
            _packageStructure = packageStructure;
            _packageConfigWrapper = packageConfigWrapper;
        }

        public OperationResult Execute(CancellationToken cancellationToken)
        {
            // The config wrapper comes in through the constructor, not through Execute, so one
            // instance always checks the same package configuration.
            return _packageStructure.CheckStructure(_packageConfigWrapper);
        }
    }
}
