using System.Configuration;

namespace Aras.Tests.Host
{
    /// <summary>
    /// Points the package service client at a stand-in: writes the appSetting QuameVanServiceUrl into
    /// the test host's own config file and reloads the section, as a program's App.config would set it.
    /// </summary>
    public static class ServiceSetting
    {
        public static void Point(string url)
        {
            Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            config.AppSettings.Settings.Remove("QuameVanServiceUrl");
            config.AppSettings.Settings.Add("QuameVanServiceUrl", url);
            config.Save(ConfigurationSaveMode.Modified);
            ConfigurationManager.RefreshSection("appSettings");
        }
    }
}
