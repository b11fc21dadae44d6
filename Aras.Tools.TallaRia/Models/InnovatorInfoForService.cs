namespace Aras.Tools.TallaRia.Models
{
    /// <summary>
    /// The Innovator instance a package was installed into, as reported to the package service.
    /// </summary>
    public class InnovatorInfoForService
    {
        public string FrameworkKey { get; set; }

        public string VersionMajor { get; set; }

        public string VersionMinor { get; set; }

        public string VersionBuild { get; set; }

        public string VersionServicePack { get; set; }

        public string VersionServiceUpdate { get; set; }
    }
}
