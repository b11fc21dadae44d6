/*
 * Keeps the catalogue of publicly available packages fetched through QuameVanServiceWrapper and
 * exposes it grouped under PackageGroupType.Online, either whole or narrowed by a filter string.
 * Both loaders, async and blocking, replace PackageList with a newly built list of Package
 * objects, so a later load discards earlier results instead of merging with them. The grouped view
 * is rebuilt through the base class on every read of OnlineAvailablePackages, so nothing is cached
 * here.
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
    public class OnlinePackagesStorage : BasePackageStorage, IOnlinePackagesStorage
    {
        public IList<GroupPackages> OnlineAvailablePackages => GetGroupsPackagesFromListPackage(PackageGroupType.Online);

        public IList<GroupPackages> GetOnlineAvailablePackagesByFilter(string filter)
        {
            return GetGroupsPackagesFromListPackage(filter, PackageGroupType.Online);
        }

        /// <summary>
        /// Starts as an empty list rather than null and stays that way until one of the loaders
        /// replaces it.
        /// </summary>
        protected override IList<Package> PackageList { get; set; } = new List<Package>();

        /// <summary>
        /// A new service wrapper is created on each call. The list is swapped only after the
        /// awaited fetch completes, so a fetch that throws leaves the previous list in place.
        /// </summary>
        public async Task LoadPublicPackagesAsync()
        {
            IQuameVanServiceWrapper updateServiceWrapper = new QuameVanServiceWrapper();
            var packages = await updateServiceWrapper.GetPublicPackagesAsync();
            PackageList = packages.Select(p => FillPackageEntity(p)).ToList();
        }

        public void LoadPublicPackages()
        {
            IQuameVanServiceWrapper updateServiceWrapper = new QuameVanServiceWrapper();
            PackageList = updateServiceWrapper.PublicPackages.Select(p => FillPackageEntity(p)).ToList();
        }

        /// <summary>
        /// IsCompatible is true when no minimum tool version is given (null or empty); otherwise
        /// AssemblyHelper decides. Unlike the subscriber mapping, PackageId is not set.
        /// </summary>
        private static Package FillPackageEntity(ServiceUpdatePackage p)
        {
            return new Package()
            {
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
