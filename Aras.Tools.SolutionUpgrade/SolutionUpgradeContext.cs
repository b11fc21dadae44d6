/*
 * A settable bag of options for one upgrade run: the action, server connection and credentials,
 * certificate lookup, working directory and manifest, logging and verbosity, timeout, the LP
 * options, languages, and item dependency resolution settings. It has no logic or validation; any
 * field may be left unset.
 */
using System.Diagnostics.CodeAnalysis;

namespace Aras.Tools.SolutionUpgrade
{
    [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification = "We don't have to check them because they are never null")]
    public class SolutionUpgradeContext: ISolutionUpgradeContext
    {
        public ImportExport Action { get; set; }
        public string Url { get; set; }
        public string Password { get; set; }
        public string DataBase { get; set; }
        public string UserName { get; set; }
        public string WorkingDirectory { get; set; }
        public bool Verbose { get; set; }
        public string LogFilePath { get; set; }
        public string ManifestFile { get; set; }
        public int Timeout { get; set; }
        public string LPPath { get; set; }
        public string LPPackage { get; set; }
        public bool LPDebug { get; set; }
        public string CertificateStoreLocation { get; set; }
        public string CertificateStoreName { get; set; }
        public string CertificateFindType { get; set; }
        /// <summary>
        /// The certificate store, find type and value are plain strings; this class does not parse
        /// or check them.
        /// </summary>
        public string CertificateFindValue { get; set; }
        public bool CertificateValidOnly { get; set; }
        public string[] Languages { get; set; }
        public bool UseItemDependencyResolution { get; set; }
        public string ItemDependencyConfig { get; set; }
    }
}
