/*
 * Base type for messages that carry text and a nullable-result Execute step.
 */
#nullable disable
namespace Aras.Tools.SolutionUpgrade
{
  public abstract class Message
  {
    #region Members
    public string Text
    {
      get;
      set;
    }

    #endregion Members

    public abstract bool? Execute();
  }
}
