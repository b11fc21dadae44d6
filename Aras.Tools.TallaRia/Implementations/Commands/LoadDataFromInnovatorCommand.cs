/*
 * Asks the Innovator data loader for the server name and stores it in the shared input parameters,
 * logging at the start and at the end.
 */
using System.Threading;
using Aras.Tools.TallaRia.Helpers;
using Aras.Tools.TallaRia.Interfaces;
using Aras.Tools.TallaRia.Models;

namespace Aras.Tools.TallaRia.Implementations.Commands
{
    internal class LoadDataFromInnovatorCommand : ICommand
    {
        private readonly ILoadDataFromInnovator _loadDataFromInnovator;

        internal LoadDataFromInnovatorCommand(ILoadDataFromInnovator loadDataFromInnovator)
        {
            _loadDataFromInnovator = loadDataFromInnovator;
        }

        public OperationResult Execute(CancellationToken cancellationToken)
        {
            Logger.Instance.WriteLog.Info("LoadDataFromInnovator started");

            OperationResult<string> getInnovatorServerNameOperationResult = _loadDataFromInnovator.GetInnovatorServerName();

            // On failure the stored ServerName keeps its previous value, but the failed result is
            // still returned, so the caller sees the status and error.
            if (getInnovatorServerNameOperationResult.Status == StatusResult.Success)
            {
                // Writing into the QuameVanParameters singleton is how later steps that read
                // ServerName get this value.
                QuameVanParameters.Instance.InputParameters.ServerName = getInnovatorServerNameOperationResult.Result;
            }

            Logger.Instance.WriteLog.Info("LoadDataFromInnovator finished");
            return getInnovatorServerNameOperationResult;
        }
    }
}
