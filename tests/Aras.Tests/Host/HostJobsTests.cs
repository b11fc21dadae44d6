/*
 * Runs the package jobs of the core library (listing, download, install, restore, undo of a
 * download and the subscriber calls) mostly through QuameVanInstall.PerformAction. Each test fills
 * an InputParameters and checks the returned OperationResult together with files and server
 * variables. The constructor moves the workspace through XDG_DATA_HOME, starts the package service
 * on the folder holding the sample package and a PLM server with database plm, and writes
 * Innovator/Client/readme.txt with the text "old". That text marks the state before any install,
 * so backup, restore and failed installs can be checked against it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Aras.Tools.TallaRia;
using Aras.Tools.TallaRia.Helpers;
using Aras.Tools.TallaRia.Implementations;
using Aras.Tools.TallaRia.Models;
using InnovatorServer;
using log4net;
using UpdateService;
using Xunit;

namespace Aras.Tests.Host
{
    /// <summary>
    /// The package jobs of the core library against the package service and PLM server stand-ins,
    /// both started on free loopback ports. The workspace lies in a temporary folder (XDG_DATA_HOME).
    /// The library keeps its parameters in one static instance, so these tests run one at a time.
    /// </summary>
    [Collection("QuameVan workspace")]
    public sealed class HostJobsTests : IDisposable
    {
        private const string Name = "SamplePackage";
        private const string Version = "1.0.0";
        private static readonly ILog Log = LogManager.GetLogger(typeof(HostJobsTests));
        /// <summary>
        /// The package service serves the parent of this folder, and CopySample copies from it into
        /// the workspace.
        /// </summary>
        private static readonly string SamplePackage = Path.Combine(AppContext.BaseDirectory, "Packages", Name);

        private readonly string _root = Directory.CreateTempSubdirectory("host-jobs").FullName;
        private readonly UpdateServiceHost _service = new UpdateServiceHost();
        private readonly InnovatorServerHost _server = new InnovatorServerHost();

        public HostJobsTests()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(_root, "data"));
            _service.Start(0, Path.GetDirectoryName(SamplePackage));
            ServiceSetting.Point(_service.Url);
            _server.Start(0, new[] { "plm" });
            Directory.CreateDirectory(Path.Combine(InnovatorDir, "Client"));
            File.WriteAllText(Readme, "old");
        }

        public void Dispose()
        {
            _service.Stop();
            _server.Stop();
            Directory.Delete(_root, true);
        }

        /// <summary>
        /// The workspace path is taken from the library rather than built here.
        /// </summary>
        private static string Workspace => QuameVanWorkspace.QuameVanFolder;

        private string InnovatorDir => Path.Combine(_root, "Innovator");

        private string Readme => Path.Combine(InnovatorDir, "Client", "readme.txt");

        private string SampleFile => Path.Combine(InnovatorDir, "Client", "sample.txt");

        [Fact]
        public void ListsPublicPackagesAndLocalOnesWithReferenceAndBroken()
        {
            var online = new OnlinePackagesStorage();
            online.LoadPublicPackages();
            // The service's list must hold exactly one SamplePackage with one version, 1.0.0.
            Assert.Equal(Version, online.OnlineAvailablePackages.Single(g => g.Name == Name).Packages.Single().Version);

            CopySample(Path.Combine(Workspace, Name, Version));
            string referenced = CopySample(Path.Combine(_root, "elsewhere"), "1.1.0");
            Directory.CreateDirectory(Path.Combine(Workspace, "Broken", "1.0"));
            // This config has no name or version, so the package in Broken is listed among the
            // broken ones.
            File.WriteAllText(Path.Combine(Workspace, "Broken", "1.0", "package.config"), "<package><info /></package>");
            var local = new LocalPackagesStorage(Log);
            Assert.True(local.HasBrokenPackages);
            Assert.True(local.CreatePackageReference(referenced, false).Result.IsPackageReference);
            string moved = CopySample(Path.Combine(_root, "moved"), "1.1.0");
            // With true, the second call for the same name and version returns the new folder. The
            // listing below still holds a single 1.1.0, which is a reference.
            Assert.Equal(moved, local.CreatePackageReference(moved, true).Result.PackageRealPath);

            var versions = local.LocalAvailableGroupPackages.Single(g => g.Name == Name).Packages;
            // The copied 1.0.0 comes first and is a real folder, and 1.1.0 is the reference.
            Assert.Equal(new[] { "1.0.0", "1.1.0" }, versions.Select(p => p.Version));
            Assert.Equal(new[] { false, true }, versions.Select(p => p.IsPackageReference));
            Assert.False(string.IsNullOrEmpty(Assert.Single(local.BrokenPackages).ErrorMessage));
        }

        [Fact]
        public void DownloadFetchesUnpacksAndChecksThePackage()
        {
            var online = new OnlinePackagesStorage();
            online.LoadPublicPackages();
            var package = online.OnlineAvailablePackages.Single().Packages.Single();
            var parameters = Parameters(ActionType.Download);
            // A download needs the URL from the online listing, and Single assumes the service
            // lists one package group.
            parameters.PackageDownloadUniformResourceLocator = package.DownloadUniformResourceLocator;

            var result = Perform(parameters);

            Assert.False(result.IsFail, result.ErrorMessage);
            string folder = Path.Combine(Workspace, Name, Version);
            // The job writes its results back into the parameters: the unpacked folder and the
            // path of its config.
            Assert.Equal(folder, parameters.PackageRealPath);
            Assert.Equal(Path.Combine(folder, "package.config"), parameters.PackageConfigPath);
            Assert.True(File.Exists(Path.Combine(folder, "imports", "imports.mf")));
            // The downloaded zip beside the folder is gone after unpacking.
            Assert.False(File.Exists(folder + ".zip"));
        }

        [Fact]
        public void DownloadOfAPackageTheServiceLacksFails()
        {
            var parameters = Parameters(ActionType.Download, "Missing");
            // The URL follows the service's packages/ layout but names a package the service
            // lacks, so the failure carries the HTTP 404 and nothing is unpacked.
            parameters.PackageDownloadUniformResourceLocator = _service.Url + "packages/Missing_1.0.0.zip";

            var result = Perform(parameters);

            Assert.True(result.IsFail);
            Assert.Contains("404", result.ErrorMessage);
            Assert.False(File.Exists(Path.Combine(Workspace, "Missing", Version, "package.config")));
        }

        [Fact]
        public void InstallRunsTheModuleAfterItsChecksWithBackup()
        {
            CopySample(Path.Combine(Workspace, Name, Version));

            var result = Perform(InstallParameters());

            Assert.False(result.IsFail, result.ErrorMessage);
            Assert.StartsWith("Sample package readme", File.ReadAllText(Readme));
            Assert.True(File.Exists(SampleFile));
            // The installed module sets this server variable, which is read back through a fresh
            // InnovatorWrapper.
            Assert.Equal("1.0.0", Wrapper().GetVariableValueByNameVariable("SampleApp.Installed"));
            // The backup zip lies under the package's Backup folder and holds readme.txt as it was
            // before the install, under the entry Innovator/Client/readme.txt.
            string archive = Directory.GetFiles(Path.Combine(Workspace, Name, Version, "Backup"), "*.zip", SearchOption.AllDirectories).Single();
            using (var zip = ZipFile.OpenRead(archive))
            using (var reader = new StreamReader(zip.GetEntry("Innovator/Client/readme.txt").Open()))
            {
                Assert.Equal("old", reader.ReadToEnd());
            }

            // A completed install leaves neither a restore point nor a .git folder in Client.
            Assert.False(RestorePointWrapper.IsExists());
            Assert.False(Directory.Exists(Path.Combine(InnovatorDir, "Client", ".git")));
        }

        [Fact]
        public void InstallWhoseDependencyCheckFailsChangesNothing()
        {
            string folder = CopySample(Path.Combine(Workspace, Name, Version));
            string config = Path.Combine(folder, "package.config");
            // Two quoted values in the sample's config are changed so that its checks fail. The
            // error then has two lines and names SampleApp.
            File.WriteAllText(config, File.ReadAllText(config).Replace("\"14.0.0\"", "\"13.0.0\"").Replace("exists=\"false\"", "exists=\"true\""));

            var result = Perform(InstallParameters());

            Assert.True(result.IsFail);
            Assert.Equal(2, result.ErrorMessage.Split(Environment.NewLine).Length);
            Assert.Contains("SampleApp", result.ErrorMessage);
            // Nothing was changed: the readme still reads "old" and the server variable is unset.
            Assert.Equal("old", File.ReadAllText(Readme));
            Assert.Null(Wrapper().GetVariableValueByNameVariable("SampleApp.Installed"));
        }

        [Fact]
        public void InstallRunsApplyAmlLanguagePackAndDBPatchTasks()
        {
            // The language code is the third path segment from the end of the pack's path (de).
            string folder = Path.Combine(Workspace, "Colors", Version);
            // The language pack data goes under imports/de/Import and the DB update data under
            // imports/db, the paths that the config below names through ${Package.Dir}.
            foreach (var (from, to) in new[] { ("LanguagePack", "de/Import"), ("DBUpdate", "db") })
            {
                string source = Path.Combine(AppContext.BaseDirectory, "SolutionUpgrade", "Data", from);
                foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
                {
                    string target = Path.Combine(folder, "imports", to, Path.GetRelativePath(source, file));
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    File.Copy(file, target);
                }
            }

            // Module IS needs the four login properties and runs three tasks: an applyaml adding
            // the List Colors, a language pack import and a DB patch.
            File.WriteAllText(Path.Combine(folder, "package.config"), @"<package><info><name>Colors</name><version>1.0.0</version>
<tool_minimal_version_required>1.0</tool_minimal_version_required></info><installation>
<module id=""IS"" required_properties=""Innovator.URL|Innovator.DB|Innovator.Username|Innovator.Password"">
<exec action=""applyaml""><AML><Item type=""List"" action=""add""><name>Colors</name><label>Colors</label></Item></AML></exec>
<import_language_pack path=""${Package.Dir}/imports/de/Import/config.xml"" package=""com.example.colors.lp"" />
<import_db_patch file=""${Package.Dir}/imports/db/DBUpdate.xml"" /></module></installation></package>");
            var parameters = InstallParameters();
            parameters.SystemProperties.PackageName.Value = "Colors";
            parameters.SystemProperties.InnovatorUserName.Value = "root";

            var result = Perform(parameters);

            Assert.False(result.IsFail, result.ErrorMessage);
            var list = Wrapper().ApplyAML("<AML><Item type='List' action='get'><name>Colors</name></Item></AML>");
            // lang('de') selects the label whose xml:lang is de. "Farben" can only come from the
            // imported pack, since the applyaml gave the label "Colors".
            Assert.Equal("Farben", list.dom.SelectSingleNode("//Item/label[lang('de')]")?.InnerText);
            Assert.Equal("2", Wrapper().GetVariableValueByNameVariable("SampleSetting"));
        }

        [Fact]
        public void ALanguageMissingOnTheServerKeepsAFailedRequiredValueFailed()
        {
            string folder = Path.Combine(Workspace, "Colors", Version);
            Directory.CreateDirectory(Path.Combine(folder, "imports"));
            // Colors.Name is empty but required by module IS, and the pack path names fr.
            File.WriteAllText(Path.Combine(folder, "package.config"), @"<package><info><name>Colors</name><version>1.0.0</version>
<tool_minimal_version_required>1.0</tool_minimal_version_required></info><property name=""Colors.Name"" value="""" /><installation>
<module id=""IS"" required_properties=""Colors.Name""><import_language_pack path=""${Package.Dir}/imports/fr/Import/config.xml"" /></module></installation></package>");
            var parameters = InstallParameters();
            parameters.SystemProperties.PackageName.Value = "Colors";
            // The selected language packs live in the shared instance, so they are reset here
            // before loading.
            QuameVanParameters.Instance.SetSelectedLanguagePacks(null);

            // LoadingInitialData alone runs the checks, and its failure names the empty required
            // property.
            var result = QuameVanParameters.Instance.LoadingInitialData(parameters);

            Assert.True(result.IsFail);
            Assert.Contains("Colors.Name", result.ErrorMessage);
        }

        [Fact]
        public void RestorePutsTheCodeTreeBackAfterAnInterruptedInstall()
        {
            // The module step of an install that never reached its end leaves its restore point,
            // as a stopped program would.
            CopySample(Path.Combine(Workspace, Name, Version));
            var install = InstallParameters();
            // The three steps run in this order, each needing the previous one: load the data,
            // hand it to the managers, and run the module installation outside PerformAction.
            Assert.False(QuameVanParameters.Instance.LoadingInitialData(install).IsFail);
            var container = new ManagersContainer(Log);
            container.LoadDataIntoManager(install);
            Assert.False(container.InstallationModule.RunInstallation(install.PackageRealPath, install.PackageConfigPath, CancellationToken.None).IsFail);
            Assert.StartsWith("Sample package readme", File.ReadAllText(Readme));

            // The restore point holds the install's InputParameters, so they are reused with only
            // the action changed to Restore.
            var restore = RestorePointWrapper.Get().InputParameters;
            restore.ActionType = ActionType.Restore;
            var result = Perform(restore);

            Assert.False(result.IsFail, result.ErrorMessage);
            Assert.Equal("old", File.ReadAllText(Readme));
            Assert.False(RestorePointWrapper.IsExists());
            Assert.False(Directory.Exists(Path.Combine(InnovatorDir, "Client", ".git")));
        }

        [Fact]
        public async Task UndoDownloadRemovesTheDownloadedZip()
        {
            // The zip is placed where a download leaves it, as name/version.zip in the workspace.
            string zip = Path.Combine(Workspace, Name, Version + ".zip");
            Directory.CreateDirectory(Path.GetDirectoryName(zip));
            using (var client = new HttpClient())
            {
                File.WriteAllBytes(zip, await client.GetByteArrayAsync(_service.Url + "packages/SamplePackage_1.0.0.zip"));
            }

            var result = Perform(Parameters(ActionType.UndoDownload));

            Assert.False(result.IsFail, result.ErrorMessage);
            Assert.False(File.Exists(zip));
        }

        [Fact]
        public void SubscriberDownloadEndsInTheServicesRefusal()
        {
            var parameters = Parameters(ActionType.SubscriberDownload);
            // Any key will do: the service refuses subscriber downloads with 403, and nothing is
            // unpacked.
            parameters.SubscriberFrameworkKey = "any-key";
            parameters.SubscriberPackageId = "SamplePackage_1.0.0";

            var result = Perform(parameters);

            Assert.True(result.IsFail);
            Assert.Contains("403", result.ErrorMessage);
            Assert.False(File.Exists(Path.Combine(Workspace, Name, Version, "package.config")));
        }

        [Fact]
        public async Task SubscriberListingIsRefused()
        {
            var storage = new SubscriberPackagesStorage();

            var error = await Assert.ThrowsAsync<WebException>(() => storage.LoadSubscriberPackagesAsync("any-key", "14.0.0", "31200", "en"));

            // The status code comes from the HttpWebResponse carried by the WebException.
            Assert.Equal(HttpStatusCode.Forbidden, ((HttpWebResponse)error.Response).StatusCode);
        }

        private static OperationResult Perform(InputParameters parameters)
        {
            // Each call creates a new QuameVanInstall, but all calls share the library's one
            // parameters instance.
            return new QuameVanInstall(Log).PerformAction(parameters, CancellationToken.None);
        }

        /// <summary>
        /// The name defaults to SamplePackage, and the version is always 1.0.0.
        /// </summary>
        private static InputParameters Parameters(ActionType actionType, string name = Name)
        {
            var parameters = new InputParameters { ActionType = actionType };
            parameters.SystemProperties.PackageName.Value = name;
            parameters.SystemProperties.PackageVersion.Value = Version;
            return parameters;
        }

        private InputParameters InstallParameters()
        {
            var parameters = Parameters(ActionType.Install);
            parameters.BackupCodeTree = true;
            parameters.SystemProperties.InnovatorUrl.Value = _server.Url;
            parameters.SystemProperties.InnovatorDb.Value = "plm";
            parameters.SystemProperties.InnovatorUserName.Value = "admin";
            parameters.SystemProperties.InnovatorPassword.Value = "innovator";
            parameters.SystemProperties.InnovatorDirectory.Value = InnovatorDir;
            // Only module IS is selected, as with -modules IS on the command line.
            parameters.SetInstallationModuleIdsSelectedByUser(new List<string> { "IS" });
            return parameters;
        }

        private InnovatorWrapper Wrapper()
        {
            return new InnovatorWrapper(_server.Url, "plm", "admin", "innovator");
        }

        /// <summary>
        /// Copies the service's sample package to the folder, under another version when asked.
        /// </summary>
        private static string CopySample(string folder, string version = Version)
        {
            foreach (string file in Directory.GetFiles(SamplePackage, "*", SearchOption.AllDirectories))
            {
                string target = Path.Combine(folder, Path.GetRelativePath(SamplePackage, file));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }

            string config = Path.Combine(folder, "package.config");
            // With the default version the replacement leaves the config unchanged. With "1.1.0",
            // for example, it becomes <version>1.1.0</version>.
            File.WriteAllText(config, File.ReadAllText(config).Replace("<version>1.0.0</version>", $"<version>{version}</version>"));
            return folder;
        }
    }
}
