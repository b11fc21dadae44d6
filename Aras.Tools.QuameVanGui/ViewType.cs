/*
 * Holds string navigation keys, one per view; each value equals its constant's name, so code can
 * pass or compare a key as the constant or as the identical literal text.
 */
namespace Aras.Tools.QuameVanGui
{
    /// <summary>
    /// Navigation keys handled by the main window.
    /// </summary>
    public static class ViewType
    {
        public const string PackageList = "PackageList";
        public const string PackagePartSelection = "PackagePartSelection";
        public const string Backup = "Backup";
        public const string RequiredProperties = "RequiredProperties";
        public const string LanguageSelection = "LanguageSelection";
        public const string ProgressPage = "ProgressPage";
        public const string DownloadProgress = "DownloadProgress";
        public const string SubscriberDownloadProgress = "SubscriberDownloadProgress";
        public const string Restore = "Restore";
    }
}
