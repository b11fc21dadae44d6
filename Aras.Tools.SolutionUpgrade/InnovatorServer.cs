/*
 * Turns a server base URL into the InnovatorServer.aspx endpoint. A URL already ending with that
 * page (any case) is returned as is. Otherwise a slash is added if missing, then
 * "Server/InnovatorServer.aspx".
 */
#nullable disable
using System.Text;

namespace Aras.Tools.SolutionUpgrade
{
  public static class InnovatorServer
  {
    public static string GetInnovatorServerPath(string innovatorServer)
    {
      if (innovatorServer == null)
      {
        innovatorServer = string.Empty;
      }
      if (innovatorServer.EndsWith("InnovatorServer.aspx", System.StringComparison.OrdinalIgnoreCase))
      {
        return innovatorServer;  // the Aras server path is already in there
      }

      var sbURL = new StringBuilder(innovatorServer);

      // For example, "base" and "base/" both become "base/Server/InnovatorServer.aspx", and null
      // becomes "/Server/InnovatorServer.aspx".
      if (!innovatorServer.EndsWith("/", System.StringComparison.Ordinal))
      {
        sbURL.Append("/");
      }

      sbURL.Append("Server/InnovatorServer.aspx");
      return sbURL.ToString();
    }
  }
}
