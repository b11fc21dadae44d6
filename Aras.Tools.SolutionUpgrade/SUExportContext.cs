/*
 * Plain option holder for an export run: level, referenced-item export, unknown-package handling,
 * import use and error continuation.
 */
#nullable disable
namespace Aras.Tools.SolutionUpgrade
{
  public class SUExportContext
  {
    public string sLevel { get; set; }
    public bool bExportReferencedItems { get; set; }
    public ReferencesToUnknownPackages RefToUnknownPacks { get; set; }
    public bool UseImport { get; set; }
    public bool ExportContinueOnErrors { get; set; }
  }
}
