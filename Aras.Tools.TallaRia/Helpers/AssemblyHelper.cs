/*
 * Reads this assembly's product version and decides whether it meets a package's minimum required
 * version, comparing only the major and minor parts.
 */
using System;
using System.Diagnostics;
using System.Reflection;

namespace Aras.Tools.TallaRia.Helpers
{
  internal class AssemblyHelper
  {
    internal static Func<Assembly> GetEntryAssembly = () => Assembly.GetEntryAssembly();
    
    internal static string GetCurrentAssemblyVersion()
    {
      return FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).ProductVersion;
    }

    internal static bool PackageCompatibleWithVersionTool(string minVersionRequired)
    {
      // System.Version needs at least two dot-separated parts, so a product version or requirement
      // without a dot throws here.
      Version currentVersion = new Version(GetCurrentAssemblyVersion());
      Version minVersion = new Version(minVersionRequired);

      // Example: a current 2.3 against a required 2.1 passes because the majors are equal and 3 >=
      // 1. A current 1.9 against 2.0 fails. Build and revision numbers are ignored.
      return currentVersion.Major > minVersion.Major || (currentVersion.Major == minVersion.Major && currentVersion.Minor >= minVersion.Minor);
    }
  }
}
