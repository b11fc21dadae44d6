/*
 * Unpacks the downloaded package by calling the archiver with the package reference path and the
 * package zip path.
 */
using System.Threading;
using Aras.Tools.TallaRia.Helpers;
using Aras.Tools.TallaRia.Interfaces;
using Aras.Tools.TallaRia.Models;

namespace Aras.Tools.TallaRia.Implementations.Commands
{
    internal class DecompressZipCommand : ICommand
    {
        private readonly IArchiver _archiver;

        internal DecompressZipCommand(IArchiver archiver)
        {
            _archiver = archiver;
        }

        public OperationResult Execute(CancellationToken cancellationToken)
        {
            // PackageZipPath is the same path DownloadPackageCommand writes its download to, so
            // this command depends on a download having run first.
            return _archiver.DecompressZip(QuameVanWorkspace.PackageRefPath, QuameVanWorkspace.PackageZipPath, true);
        }
    }
}
