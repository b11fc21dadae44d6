namespace Aras.Tools.TallaRia.Models
{
    /// <summary>
    /// Report of one installation sent to the package service.
    /// </summary>
    public class UpdateInstallReport
    {
        public UpdateInstallReport()
        {
            PackageInfo = new PackageInfo();
            InstallationIfInfoForService = new InstallationIfInfoForService();
        }

        public PackageInfo PackageInfo { get; set; }

        public InnovatorInfoForService InnovatorInfoForService { get; set; }

        public InstallationIfInfoForService InstallationIfInfoForService { get; set; }
    }

    /// <summary>
    /// When the installation ran (local time with its zone) and how it ended.
    /// </summary>
    public class InstallationIfInfoForService
    {
        public string Time { get; set; }

        public string Result { get; set; }
    }
}
