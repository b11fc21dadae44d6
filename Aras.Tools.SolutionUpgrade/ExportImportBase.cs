/*
 * Static helpers that classify packages by name prefix and turn a manifest package element into a
 * folder path.
 */
using System.IO;
using System.Xml;

namespace Aras.Tools.SolutionUpgrade
{
  public abstract class ExportImportBase
  {
    /// <summary>
    /// Resolves the package folder step by step. Backslashes become the platform separator, a blank
    /// path means the manifest folder, a relative path is joined to manifestFolder, and standard
    /// packages get their dotted name as nested folders. For example, name com.aras.innovator.core
    /// with path "" and folder /m gives /m/./com/aras/innovator/core.
    /// </summary>
    public static string GetPackagePath(XmlElement packageNode, string manifestFolder)
    {
      var packageName = packageNode.GetAttribute("name");
      var packagePath = packageNode.GetAttribute("path");

      if (packagePath.Contains("\\", System.StringComparison.Ordinal))
      {
        packagePath = packagePath.Replace('\\', Path.DirectorySeparatorChar);
      }

      if (packagePath.Trim().Length == 0)
      {
        packagePath = ".";
      }

      if (!Path.IsPathRooted(packagePath))
      {
        packagePath = Path.Combine(manifestFolder, packagePath);
      }

      if (IsStandardPackage(packageName))
      {
        packagePath = Path.Combine(packagePath, packageName.Replace('.', Path.DirectorySeparatorChar));
      }

      return packagePath;
    }

    public static bool IsCorePackage(string packageName)
    {
      // Case-sensitive, unlike IsDefaultPackage; solution packages under the same prefix are
      // excluded.
      return packageName.StartsWith("com.aras.innovator.") && !packageName.StartsWith("com.aras.innovator.solution.");
    }

    public static bool IsDefaultPackage(string packageName)
    {
      return packageName.StartsWith("com.aras.defaults.", System.StringComparison.OrdinalIgnoreCase);
    }

    public static bool IsStandardPackage(string packageName)
    {
      return IsDefaultPackage(packageName) || IsCorePackage(packageName);
    }

    public static bool IsImportableType(string tname)
    {
      return tname != "Member" && tname != "Server Event";
    }
  }
}
