/*
 * Plain holder of an item's keyed name, id and type; ToString returns the keyed name alone.
 */
namespace Aras.Tools.SolutionUpgrade
{
  public class ExportItem
  {
    public string keyedName;
    public string idName;
    public string typeName;

    public ExportItem(string strName, string idName, string typeName)
    {
      keyedName = strName;
      this.idName = idName;
      this.typeName = typeName;
    }

    public override string ToString()
    {
      return keyedName;
    }
  }
}
