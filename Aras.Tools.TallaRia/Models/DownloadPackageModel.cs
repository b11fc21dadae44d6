/*
 * Carries a package's download address, the protocol to fetch it with, and FTP login credentials.
 */
using System;

namespace Aras.Tools.TallaRia.Models
{
    public class DownloadPackageModel
    {
        public Uri PackageUrl { get; set; }

        public ProtocolTypeForDownloadPackage ProtocolTypeForDownloadPackage { get; set; }

        public string FtpUserName { get; set; }

        public string FtpPassword { get; set; }
    }
}
