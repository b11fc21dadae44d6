/*
 * Downloads the package from the URL held in the shared input parameters to the workspace's
 * package zip path.
 */
using System.Threading;
using Aras.Tools.TallaRia.Helpers;
using Aras.Tools.TallaRia.Interfaces;
using Aras.Tools.TallaRia.Models;

namespace Aras.Tools.TallaRia.Implementations.Commands
{
    internal class DownloadPackageCommand : ICommand
    {
        private readonly IDownloadPackage _downloadPackage;

        internal DownloadPackageCommand(IDownloadPackage downloadPackage)
        {
            _downloadPackage = downloadPackage;
        }

        public OperationResult Execute(CancellationToken cancellationToken)
        {
            // The URL comes from the QuameVanParameters singleton, so it must be filled before
            // Execute runs; the target path is the one DecompressZipCommand reads.
            return _downloadPackage.Download(QuameVanParameters.Instance.InputParameters.PackageDownloadUniformResourceLocator, QuameVanWorkspace.PackageZipPath);
        }
    }
}
