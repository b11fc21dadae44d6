using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Aras.Tools.SolutionUpgrade;
using Aras.Tools.SolutionUpgrade.DBPatches;
using InnovatorServer;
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
        private readonly RecordingMessages _messages = new RecordingMessages();

        public ImportExportManagerTests()
        {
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
                Assert.Null(_messages.Error.Text);
            }

            Assert.Single(helper.applyAML("<Item type='List' action='get'><name>Colors</name></Item>").SelectNodes("//Item"));
            Assert.Equal(2, helper.applyAML("<Item type='Value' action='get'><source_id>5B0C6E2A4F1D4B7E9A3C8D2E1F0A9B01</source_id></Item>").SelectNodes("//Item").Count);
            Assert.Single(helper.applyAML("<Item type='PackageElement' action='get'><element_id>5B0C6E2A4F1D4B7E9A3C8D2E1F0A9B01</element_id></Item>").SelectNodes("//Item"));
        }

        [Fact]
        public void ImportsLanguagePack()
        {
            CItemHelper helper = Login("admin");
            helper.applyAML("<Item type='List' id='5B0C6E2A4F1D4B7E9A3C8D2E1F0A9B01' action='add'><name>Colors</name><label>Colors</label></Item>");

            using (var preprocessor = new LanguagePackPreprocessor(new IOWrapper(), helper, new ManifestFile(), Path.Combine(DataDir, "LanguagePack", "config.xml"), "com.example.colors.lp", false))
            {
                Assert.Equal(0, Import(helper, preprocessor.TempManifestFilePath));
            }

            Assert.Null(_messages.Error.Text);
            XmlDocument list = helper.applyAML("<Item type='List' action='get'><name>Colors</name></Item>");
            Assert.Equal("Farben", list.SelectSingleNode("//Item/label[@xml:lang='de']", new XmlNamespaceManager(list.NameTable))?.InnerText);
        }

        [Fact]
        public void AppliesDBUpdateManifest()
        {
            CItemHelper helper = Login("root");
            string manifest = Path.Combine(DataDir, "DBUpdate", "DBUpdate.xml");
            var manager = new ImportExportManager(Context(null, "root"), _messages, helper);

            manager.ApplyDBUpdateManifest(new DBUpdateConfig { DBUpdatedManifestFilePath = manifest, DBPatchesFolderPath = Path.GetDirectoryName(manifest), ToolName = "QuameVan" });

            Assert.Null(_messages.Error.Text);
            Assert.Equal("2", helper.applyAML("<Item type='Variable' action='get'><name>SampleSetting</name></Item>").SelectSingleNode("//Item/value").InnerText);
            Assert.Equal(2, helper.applyAML("<Item type='DatabaseUpgradePatch' action='get'/>").SelectNodes("//Item").Count);
        }

        [Fact]
        public void BadItemEndsInErrorMessage()
        {
            CItemHelper helper = Login("admin");

            Assert.Equal(-1, Import(helper, Path.Combine(DataDir, "BadPackage", "imports.mf")));

            Assert.Contains("Items must have 'id' or 'where' set", _messages.Error.Text);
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

        private sealed class RecordingMessages : IMessagesFactory
        {
            public Message Error { get; } = new TextMessage();
            private readonly Message _other = new TextMessage();

            public Message GetErrorMessage() => Error;
            public Message GetErrorMessageQuestion() => Error;
            public Message GetWarningMessage() => _other;
            public Message GetStatusMessage() => _other;
            public Message GetCurrentPackageMessage() => _other;
        }

        private sealed class TextMessage : Message
        {
            public override bool? Execute() => null;
        }
    }
}
