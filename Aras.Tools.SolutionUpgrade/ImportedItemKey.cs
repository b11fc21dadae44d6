/*
 * Identifies an imported item by its type plus an id, a name or a where clause; each Has flag is
 * true when its field is neither null nor empty.
 */
namespace Aras.Tools.SolutionUpgrade
{
  internal class ImportedItemKey
  {
    internal string ItemType { get; set; }
    internal string ItemId { get; set; }
    internal string Name { get; set; }
    internal string WhereClause { get; set; }
    internal bool HasItemId { get { return !string.IsNullOrEmpty(this.ItemId); } }
    internal bool HasName { get { return !string.IsNullOrEmpty(this.Name); } }
    internal bool HasWhereClause { get { return !string.IsNullOrEmpty(this.WhereClause); } }
  }
}
