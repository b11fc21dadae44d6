using Aras.IOM;
using System;

namespace Aras.Tools.SolutionUpgrade
{
  /// <summary>
  /// ImportDPPatch and LPImport take paths separate from normal package import.
  /// </summary>
  public enum ImportExport
  {
    Import,
    Export,
    LPImport,
    ExportLanguageResourcesOnly,
    ExportMetadataWithLanguageResources,
    ImportDPPatch,
  };

  /// <summary>
  /// Holds the connection, path and option settings shared by one export or import run.
  /// </summary>
  public interface ISolutionUpgradeContext
  {
    /// <summary>
    /// Import, Export, etc...
    /// </summary>
    ImportExport Action { get; set; }

    /// <summary>
    /// Innovator URL
    /// </summary>
    string Url { get; set; }

    /// <summary>
    /// Innovator DB password
    /// </summary>
    string Password { get; set; }

    /// <summary>
    /// Innovator DB name
    /// </summary>
    string DataBase { get; set; }

    /// <summary>
    /// Innovator username
    /// </summary>
    string UserName { get; set; }

    /// <summary>
    /// The directory where import/export packages will be processed
    /// </summary>
    string WorkingDirectory { get; set; }

    /// <summary>
    /// Whether the import/export utility will produce a lot of output or not
    /// </summary>
    bool Verbose { get; set; }

    /// <summary>
    /// The path where the package and import logs will be written
    /// </summary>
    string LogFilePath { get; set; }

    /// <summary>
    /// The path to the manifest.mf to process
    /// </summary>
    string ManifestFile { get; set; }

    /// <summary>
    /// The number of milliseconds to wait before timeout
    /// </summary>
    int Timeout { get; set; }

    /// <summary>
    /// The directory path where Upload.exe exists
    /// </summary>
    string LPPath { get; set; }

    /// <summary>
    /// The LP packages to import
    /// </summary>
    string LPPackage { get; set; }

    /// <summary>
    /// Attach the debugger before executing the solution upgrade process
    /// </summary>
    bool LPDebug { get; set; }

    /// <summary>
    /// certificate store location
    /// </summary>
    string CertificateStoreLocation { get; set; }

    /// <summary>
    /// certificate store name
    /// </summary>
    string CertificateStoreName { get; set; }

    /// <summary>
    /// certificate find type
    /// </summary>
    string CertificateFindType { get; set; }

    /// <summary>
    /// certificate find value
    /// </summary>
    string CertificateFindValue { get; set; }

    /// <summary>
    /// valid only certificate
    /// </summary>
    bool CertificateValidOnly { get; set; }

    /// <summary>
    /// Languages of package objects (items, relations, events and etc) to export/import
    /// </summary>
    string[] Languages { get; set; }

    /// <summary>
    /// Full path to ExportItemDepency config XML file
    /// </summary>
    string ItemDependencyConfig { get; set; }

    /// <summary>
    /// Use item dependency resolution
    /// </summary>
    bool UseItemDependencyResolution { get; set; }
  }
}
