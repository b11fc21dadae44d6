/*
 * Option holder for an import run. bFast always reads false and ignores assignments, so
 * ImportWorkItem.ThoroughCheck depends only on whether the action is delete.
 */
#nullable disable
#pragma warning disable 1591
namespace Aras.Tools.SolutionUpgrade
{
  public class SUImportContext
  {
    public bool bMerge { get; set; }
    public bool bFast
    {
      get
      {
        return false;
      }
      set
      {
        // ignored
      }
    }
    public string Release { get; set; }
    public string Description { get; set; }
    public bool bVault { get; set; }

    public bool AmlBatchMode { get; set; }
    public int AmlBatchMaxSize { get; set; }
    public int CollectImportErrorsMaxCount { get; set; }
    public bool CollectImportErrors { get; set; }

  }
}
