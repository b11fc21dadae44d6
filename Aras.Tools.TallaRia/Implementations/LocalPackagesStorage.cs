/*
 * Builds the list of installed packages by scanning the workspace folder for package.config and
 * package.ref files and turning each into a Package, then groups them by name for display,
 * optionally filtered by text. BasePackageStorage does the grouping over an abstract PackageList.
 * LocalPackagesStorage supplies that list by rescanning the disk on every read, so every member
 * that touches PackageList sees the current files. A package.ref points to a package.config stored
 * elsewhere; CreatePackageReference writes such files into the workspace, and RemovePackage
 * deletes a version folder. Packages that fail the structure check are kept but marked broken, and
 * grouping leaves them out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Aras.Tools.TallaRia.Extensions;
using Aras.Tools.TallaRia.Helpers;
using Aras.Tools.TallaRia.Interfaces;
using Aras.Tools.TallaRia.Models;
using Aras.Tools.TallaRia.Resources;
using System.IO;
using log4net;
using System.Diagnostics.CodeAnalysis;

namespace Aras.Tools.TallaRia.Implementations
{
    /// <summary>
    /// Derived classes supply PackageList, and each grouping call reads it once.
    /// </summary>
    public abstract class BasePackageStorage
    {
		protected abstract IList<Package> PackageList { get; set; }

		public IList<GroupPackages> GetGroupsPackagesFromListPackage(PackageGroupType groupType)
		{
			return GetGroupsPackagesFromListPackage(null, groupType);
		}
		/// <summary>
		/// Groups packages by Name, and each group takes its label from the first package found
		/// with that name. Versions are sorted as text, so "1.10" comes before "1.9"; a null or
		/// empty filter takes the unfiltered branch.
		/// </summary>
		public IList<GroupPackages> GetGroupsPackagesFromListPackage(string filter, PackageGroupType groupType)
		{
			List<GroupPackages> groupList;
			if (string.IsNullOrEmpty(filter))
			{
				groupList = PackageList
					.Where(package => !package.IsBroken)
					.GroupBy(package => package.Name)
					.Select(g => new GroupPackages(g.Key, g.First().Label, g.OrderBy(o => o.Version).ToList(), groupType))
					.ToList();
			}
			else
			{
				// A package matches when the filter appears, ignoring case, in its Label,
				// Description, Version or VersionLabel; Name is not searched. For example "beta"
				// matches a VersionLabel of "Beta 2". Broken packages are dropped in both
				// branches.
				groupList = PackageList
					.Where(package => (!package.IsBroken && (package.Label.IndexOf(filter, StringComparison.OrdinalIgnoreCase) >= 0
					|| package.Description.IndexOf(filter, StringComparison.OrdinalIgnoreCase) >= 0 || package.Version.IndexOf(filter, StringComparison.OrdinalIgnoreCase) >= 0
					|| package.VersionLabel.IndexOf(filter, StringComparison.OrdinalIgnoreCase) >= 0)))
					.GroupBy(package => package.Name)
					.Select(g => new GroupPackages(g.Key, g.First().Label, g.OrderBy(o => o.Version).ToList(), groupType))
					.ToList();
			}
			return groupList;
		}
	}
    /// <summary>
    /// Each read of PackageList walks the workspace folder again and also refreshes BrokenPackages.
    /// </summary>
    public class LocalPackagesStorage : BasePackageStorage, ILocalPackagesStorage
    {
        /// <summary>
        /// The shared Logger is set up from this log only when it has no writer yet, so the log of
        /// any later instance is ignored.
        /// </summary>
        public LocalPackagesStorage(ILog log)
		{
            if (log == null)
                throw new ArgumentNullException("log");

			if (Logger.Instance.WriteLog == null)
			{
				Logger.Instance.Initialize(log);
			}
		}

		/// <summary>
		/// Goes through GetPackage, so this also rescans the workspace.
		/// </summary>
		public bool PackageExists(string name, string version)
		{
			return GetPackage(name, version) != null;
		}

		public IList<GroupPackages> LocalAvailableGroupPackages
		{
			get
			{
				// Keeps only groups with at least one compatible version and rebuilds each group
				// with just its compatible versions, in the same order. A name whose versions are
				// all incompatible disappears.
				return GetGroupsPackagesFromListPackage(PackageGroupType.Local)
					.Where(pg => pg.Packages.Any(p => p.IsCompatible))
					.Select(pg => new GroupPackages(pg.Name, pg.LabelName, pg.Packages.Where(p => p.IsCompatible).ToList(), pg.GroupType))
					.ToList();
			}
		}

		public Package GetPackage(string name, string version)
		{
			return PackageList.FirstOrDefault(p => p.Name == name && p.Version == version);
		}
		
		/// <summary>
		/// Unlike LocalAvailableGroupPackages, no compatibility filter is applied here.
		/// </summary>
		public IList<GroupPackages> GetLocalAvailableGroupPackagesByFilter(string filter)
		{
			return GetGroupsPackagesFromListPackage(filter, PackageGroupType.Local);
		}
         
        /// <summary>
        /// Looks for package.config first and falls back to package.ref in the same folder. A
        /// missing folder, or neither file, gives a broken Package with an error message rather
        /// than null.
        /// </summary>
        public Package GetPackageByPackagePath(string packagePath)
        {
			var directoryInfo = new DirectoryInfo(packagePath);

			if (directoryInfo.Exists)
			{
				string packageConfigPath = Path.Combine(directoryInfo.FullName, "package.config");

				if (FileManager.FileExists(packageConfigPath))
				{
					return GetPackageByPackageConfigPath(new FileInfo(packageConfigPath));
				}

				packageConfigPath = Path.Combine(directoryInfo.FullName, "package.ref");

				if (FileManager.FileExists(packageConfigPath))
				{
					return GetPackageByPackageConfigPath(new FileInfo(packageConfigPath));
				}
			}

			return new Package
			{
				ErrorMessage = CommonResources.MsgConfigFileMissing,
				IsBroken = true
			};
        }

        /// <summary>
        /// Broken packages from the most recent PackageList scan; null until the first scan.
        /// </summary>
        public IList<Package> BrokenPackages { get; private set; }

		public OperationResult<Package> CreatePackageReference(string packagePath)
		{
			return CreatePackageReference(packagePath, false);
		}
        /// <summary>
        /// Writes a package.ref for a package folder into the workspace under
        /// &lt;workspace&gt;/&lt;Name&gt;/&lt;Version&gt;. Errors come back in the result, checked
        /// in this order: the folder exists, package.config exists, it passes verification, no real
        /// package sits at the target, and no reference is there unless overwritePackageRef is set.
        /// </summary>
        public OperationResult<Package> CreatePackageReference(string packagePath, bool overwritePackageRef)
        {
			var result = new OperationResult<Package>();

			if (!FileManager.DirectroryExists(packagePath))
			{
				result.GetErrorFromString(CommonResources.DirectoryNotExist.GetStringByFormat(packagePath));
				return result;
			}
			string configPath = Path.Combine(packagePath, "package.config");
			if (!FileManager.FileExists(configPath))
			{
				configPath = Path.GetFullPath(configPath);
				result.GetErrorFromString(CommonResources.ConfigurationFileMissingByPath.GetStringByFormat(configPath));
				return result;
			}

			Package package = GetPackageByPackageConfigPath(new FileInfo(configPath));
			if (package.IsBroken)
			{
				result.GetErrorFromString(CommonResources.СonfigurationFileFailsVerification.GetStringByFormat(package.ErrorMessage));
				return result;
			}

			// For Name "Foo" and Version "2.1" the target folder is <workspace folder>/Foo/2.1.
			string packageNewPath = Path.Combine(QuameVanWorkspace.QuameVanFolder, package.Name, package.Version);

			if (FileManager.FileExists(Path.Combine(packageNewPath, "package.config")))
			{
				result.GetErrorFromString(CommonResources.PackageExistsInWorkingDirectory.GetStringByFormat(packageNewPath));
				return result;
			}

			if (FileManager.FileExists(Path.Combine(packageNewPath, "package.ref")) && !overwritePackageRef)
			{
				result.GetErrorFromString(CommonResources.PackageRefExistsInWorkingDirectory.GetStringByFormat(packageNewPath));
				return result;
			}

			// The source config path is XML-escaped so characters such as & or quotes in it cannot
			// break the ref attribute.
			string xml = "<?xml version=\"1.0\" encoding=\"utf-8\" ?><package ref=\"{0}\" />".GetStringByFormat(System.Security.SecurityElement.Escape(package.ConfigPath));

			string refPath = Path.Combine(packageNewPath, "package.ref");
			// An existing reference file is rewritten only when overwriting is on.
			if (!FileManager.FileExists(refPath) || overwritePackageRef)
			{
				XmlService.CreateXmlFile(refPath, xml);
			}
			// The package is read back through the reference file, so it is marked as a reference
			// and its PackagePath is in the workspace.
			result.Result = GetPackageByPackageConfigPath(new FileInfo(refPath));
			return result;
		}
		
		/// <summary>
		/// Deletes one version folder, then its name folder if that is now empty. For example,
		/// removing .../Foo/2.1 also removes .../Foo when no other version remains.
		/// </summary>
		public void RemovePackage(string pathPackageVersion)
		{
			var packagePath = FileManager.GetParetnPathByPath(pathPackageVersion);
			FileManager.DeleteDirectory(pathPackageVersion);
			FileManager.DeleteDirectoryIfEmpty(packagePath);
		}
        
		public bool HasBrokenPackages 
		{ 
			get 
			{ 
				// BrokenPackages is null until PackageList has been read, and reading it sets it.
				return BrokenPackages?.Any() ?? PackageList.Any(p => p.IsBroken); 
			} 
		}

		/// <summary>
		/// Every get scans the workspace, builds each Package and records the broken ones in
		/// BrokenPackages, so reading it twice means two scans.
		/// </summary>
		protected override IList<Package> PackageList
		{
			get
			{	
				IList<Package> packageGroupList = GetConfigFilesPaths(QuameVanWorkspace.QuameVanFolder)
					.Select(GetPackageByPackageConfigPath)
					.ToList();

				BrokenPackages = packageGroupList.Where(p => p.IsBroken).ToList();
				return packageGroupList;
			}
			set { }
		}

		/// <summary>
		/// For package.ref, the config path is read from the ref attribute, PackagePath stays the
		/// workspace folder and PackageRealPath is the folder of the referenced config. For
		/// package.config, both are its own folder.
		/// </summary>
		Package GetPackageByPackageConfigPath(FileInfo packageConfigInfo)
        {
			var package = new Package();
            package.PackagePath = packageConfigInfo.DirectoryName;
			if(packageConfigInfo.Name == "package.ref")
			{
				package.ConfigPath = XmlService.GetValueNodeByXpath(packageConfigInfo.FullName, "/package/@ref");
				package.PackageRealPath = new FileInfo(package.ConfigPath).DirectoryName;
				package.IsPackageReference = true;
			}
			else
			{
				package.ConfigPath = packageConfigInfo.FullName;
				package.PackageRealPath = packageConfigInfo.DirectoryName;
			}
			// Structure is checked before deserialising; on failure the package keeps only its
			// paths, an error message and IsBroken.
			OperationResult structureCheckResult = new PackageStructure(package.ConfigPath).CheckStructure();
            if (structureCheckResult.Status == StatusResult.Success)
            {
		        var packageConfig = XmlService.GetObjectFromXml<PackageConfig>(package.ConfigPath);
                package = FillPackageEntity(package, packageConfig);
            }
            else
            {
                package.ErrorMessage = structureCheckResult.ErrorMessage;
                package.IsBroken = true;
            }
            return package;
        }

        /// <summary>
        /// Searches subfolders recursively. Every package.config comes before every package.ref in
        /// the list, and a missing folder gives an empty list.
        /// </summary>
        static List<FileInfo> GetConfigFilesPaths(string directoryPath)
        {
            var dir = new DirectoryInfo(directoryPath);
            if (dir.Exists)
			{
                return new string[] { "package.config", "package.ref" }
					.SelectMany(i => dir.GetFiles(i, SearchOption.AllDirectories))
					.ToList();
			}
            return new List<FileInfo>();
        }


        /// <summary>
        /// Backup and Logs go under PackagePath, which is the workspace folder for references,
        /// while the icon resolves under PackageRealPath. A missing Installation section makes all
        /// three install flags false, and a missing minimum tool version counts as compatible.
        /// </summary>
        static Package FillPackageEntity(Package package, PackageConfig packageConfig)
        {
			
            package.Copyright = packageConfig.PackageInfo.Copyright;
            package.Description = packageConfig.PackageInfo.Description;
            package.Name = packageConfig.PackageInfo.Name;
            package.Label = packageConfig.PackageInfo.Label;
            package.Owner = packageConfig.PackageInfo.Owner;
            package.PackageType = packageConfig.PackageInfo.TypePackage;
            package.Version = packageConfig.PackageInfo.Version;
            package.VersionLabel = packageConfig.PackageInfo.VersionLabel;
			package.DoBackupAvailable = packageConfig.Installation != null && packageConfig.Installation.DoBackup;
			package.DoBackupCodeTreeToGit = packageConfig.Installation != null && packageConfig.Installation.DoBackupCodeTreeToGit;
			package.CheckPackageLevelDependency = packageConfig.Installation != null && packageConfig.Installation.CheckPackageLevelDependency;
			package.BackupPath = Path.Combine(package.PackagePath, "Backup");
			package.LogPath = Path.Combine(package.PackagePath, "Logs");
			if(!string.IsNullOrEmpty(packageConfig.PackageInfo.PackageIcon))
			{
				package.PackageIcon = Path.Combine(package.PackageRealPath, packageConfig.PackageInfo.PackageIcon);
			}
            package.MoreInformationLink = packageConfig.PackageInfo.MoreInformationLink;
			package.IsCompatible = string.IsNullOrEmpty(packageConfig.PackageInfo.ToolMinVersionRequired) ? true : AssemblyHelper.PackageCompatibleWithVersionTool(packageConfig.PackageInfo.ToolMinVersionRequired);
			package.ToolMinVersion = packageConfig.PackageInfo.ToolMinVersionRequired;
            return package;
        }
    }
}
