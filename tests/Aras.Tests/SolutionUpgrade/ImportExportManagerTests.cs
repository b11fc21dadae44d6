using System;
using System.IO;
using Aras.Tools.SolutionUpgrade;
using Aras.Tools.SolutionUpgrade.DBPatches;
using Aras.Tools.TallaRia;
using Aras.Tools.TallaRia.Implementations.Factories;
using InnovatorServer;
using log4net;
using Xunit;

namespace Aras.Tests.SolutionUpgrade
{
    /// <summary>
    /// The import library as the install tasks drive it (connection, CItemHelper.Login, manager,
    /// error read from the messages factory), against the server stand-in on a free loopback port.
    /// </summary>
    public sealed class ImportExportManagerTests : IDisposable
    {
        private static readonly string DataDir = Path.Combine(AppContext.BaseDirectory, "SolutionUpgrade", "Data");
        private readonly InnovatorServerHost _server = new InnovatorServerHost();
        private readonly string _logFile = Path.GetTempFileName();
        private readonly IMessagesFactory _messages = new MessagesFactory(new StatusMessage(), new WarningMessage(), new ErrorMessage());

        public ImportExportManagerTests()
        {
            Logger.Instance.Initialize(LogManager.GetLogger(typeof(ImportExportManagerTests)));
            _server.Start(0, new[] { "plm" });
        }

        public void Dispose()
        {
            _server.Stop();
            File.Delete(_logFile);
        }

        [Fact]
        public void ImportsManifestPackageAndMergesOnSecondRun()
        {
            CItemHelper helper = Login("admin");
            for (int run = 0; run < 2; run++)
            {
                Assert.Equal(0, Import(helper, Path.Combine(DataDir, "Package", "imports.mf")));
                Assert.Null(_messages.GetErrorMessage().Text);
            }

            Assert.Single(helper.applyAML("<Item type='List' action='get'><name>Colors</name></Item>").SelectNodes("//Item"));
            Assert.Equal(2, helper.applyAML("<Item type='Value' action='get'><source_id>5B0C6E2A4F1D4B7E9A3C8D2E1F0A9B01</source_id></Item>").SelectNodes("//Item").Count);
            Assert.Single(helper.applyAML("<Item type='PackageElement' action='get'><element_id>5B0C6E2A4F1D4B7E9A3C8D2E1F0A9B01</element_id></Item>").SelectNodes("//Item"));
        }

        [Fact]
        public void DBUpdateRefusesALoginOtherThanRoot()
        {
            CItemHelper helper = Login("admin");
            string manifest = Path.Combine(DataDir, "DBUpdate", "DBUpdate.xml");
            var manager = new ImportExportManager(Context(null, "admin"), _messages, helper);

            manager.ApplyDBUpdateManifest(new DBUpdateConfig { DBUpdatedManifestFilePath = manifest, DBPatchesFolderPath = Path.GetDirectoryName(manifest), ToolName = "QuameVan" });

            Assert.Contains("Login name is not root", _messages.GetErrorMessage().Text);
            Assert.Equal(0, Assert.Throws<CItemException>(() => helper.applyAML("<Item type='DatabaseUpgradePatch' action='get'/>")).faultcode);
        }

        [Fact]
        public void BadItemEndsInErrorMessage()
        {
            CItemHelper helper = Login("admin");

            Assert.Equal(-1, Import(helper, Path.Combine(DataDir, "BadPackage", "imports.mf")));

            Assert.Contains("Items must have 'id' or 'where' set", _messages.GetErrorMessage().Text);
        }

        private CItemHelper Login(string user)
        {
            var helper = new CItemHelper(new HttpConnectorExtension(_server.Url, "plm", user, "innovator"));
            helper.Login();
            return helper;
        }

        private int Import(CItemHelper helper, string manifestPath)
        {
            var manager = new ImportExportManager(Context(manifestPath, "admin"), _messages, helper);
            return manager.ImportSolutions(manager.ManifestFile.GetAllPackageNames(), new SUImportContext { bMerge = true, bVault = true, Release = "test" });
        }

        private SolutionUpgradeContext Context(string manifestPath, string user)
        {
            return new SolutionUpgradeContext { Action = ImportExport.Import, Url = _server.Url, DataBase = "plm", UserName = user, Password = "innovator", ManifestFile = manifestPath, LogFilePath = _logFile };
        }
    }
}
