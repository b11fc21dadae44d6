/*
 * Keeps the packages offered to a subscriber and exposes them grouped under
 * PackageGroupType.Subscriber, whole or filtered. The framework key, Innovator version, build
 * number and language select the list. Each load replaces PackageList wholesale with freshly
 * mapped Package objects, and the grouping is rebuilt through the base class on every read of the
 * property.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Aras.Tools.TallaRia.Helpers;
using Aras.Tools.TallaRia.Implementations;
using Aras.Tools.TallaRia.Interfaces;
using Aras.Tools.TallaRia.Models;

namespace Aras.Tools.TallaRia
{
    public class SubscriberPackagesStorage : BasePackageStorage, ISubscriberPackagesStorage
    {
        public IList<GroupPackages> SubscriberAvailablePackages => GetGroupsPackagesFromListPackage(PackageGroupType.Subscriber);

        public IList<GroupPackages> GetSubscriberAvailablePackagesByFilter(string filter)
        {
            return GetGroupsPackagesFromListPackage(filter, PackageGroupType.Subscriber);
        }

        protected override IList<Package> PackageList { get; set; } = new List<Package>();

        /// <summary>
        /// The four arguments go unchanged to the service. PackageList is replaced only once the
        /// awaited call returns, so a call that throws keeps the earlier list.
        /// </summary>
        public async Task LoadSubscriberPackagesAsync(string frameworkKey, string innovatorVersion, string innovatorBuildNumber, string language)
        {
            IQuameVanServiceWrapper updateServiceWrapper = new QuameVanServiceWrapper();
            var packages = await updateServiceWrapper.GetSubscriberPackagesAsync(frameworkKey, innovatorVersion, innovatorBuildNumber, language);
            PackageList = packages.Select(p => FillPackageEntity(p)).ToList();
        }

        /// <summary>
        /// Same mapping as for public packages, plus PackageId taken from the service record. A
        /// missing minimum tool version counts as compatible.
        /// </summary>
        private static Package FillPackageEntity(ServiceUpdatePackage p)
        {
            return new Package()
            {
                PackageId = p.Id,
                Name = p.Name,
                PackageType = p.Type,
                Label = p.Label,
                Owner = p.Owner,
                Version = p.Version,
                VersionLabel = p.VersionLabel,
                Copyright = p.Copyright,
                Description = p.Description,
                Compatibility = p.Compatibility,
                DownloadUniformResourceLocator = p.DownloadUrl,
                PackageIcon = p.Icon,
                MoreInformationLink = p.MoreInfoUrl,
                IsCompatible = string.IsNullOrEmpty(p.ToolMinVersionRequired) || AssemblyHelper.PackageCompatibleWithVersionTool(p.ToolMinVersionRequired),
                ToolMinVersion = p.ToolMinVersionRequired
            };
        }
    }
}
