/*
 * Runs the solution-upgrade import library the way install tasks drive it, against a local
 * InnovatorServerHost that each test starts on a free port and stops again. Most tests log in
 * through CItemHelper, build an ImportExportManager from a SolutionUpgradeContext carrying the
 * same URL, database and credentials, and then read the result from the server through applyAML or
 * from the shared messages factory. Other tests check the manifest import order, IOWrapper path
 * handling, ProgressStreamLogger shutdown and the dependency builder directly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml;
using Aras.Tools.SolutionUpgrade;
using Aras.Tools.SolutionUpgrade.DBPatches;
using Aras.Tools.SolutionUpgrade.Log;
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

        /// <summary>
        /// xUnit builds a new instance for every test, so each test gets its own server, its own
        /// temp log file and an empty messages factory.
        /// </summary>
        public ImportExportManagerTests()
        {
            Logger.Instance.Initialize(LogManager.GetLogger(typeof(ImportExportManagerTests)));
            // Port 0 lets the host take a free port, and _server.Url carries it into Login and
            // Context; "plm" must match the database both of them use.
            _server.Start(0, new[] { "plm" });
        }

        public void Dispose()
        {
            _server.Stop();
            File.Delete(_logFile);
        }

        /// <summary>
        /// Runs the same package twice with merging on, so the counts below must come out the same
        /// as after a single import.
        /// </summary>
        [Fact]
        public void ImportsManifestPackageAndMergesOnSecondRun()
        {
            CItemHelper helper = Login("admin");
            for (int run = 0; run < 2; run++)
            {
                // Import returns 0 on success and -1 on failure, as BadItemEndsInErrorMessage
                // shows.
                Assert.Equal(0, Import(helper, Path.Combine(DataDir, "Package", "imports.mf")));
                Assert.Null(_messages.GetErrorMessage().Text);
            }

            // A single List after two runs shows that the second run merged into the List instead
            // of adding another one.
            Assert.Single(helper.applyAML("<Item type='List' action='get'><name>Colors</name></Item>").SelectNodes("//Item"));
            Assert.Equal(2, helper.applyAML("<Item type='Value' action='get'><source_id>5B0C6E2A4F1D4B7E9A3C8D2E1F0A9B01</source_id></Item>").SelectNodes("//Item").Count);
            Assert.Single(helper.applyAML("<Item type='PackageElement' action='get'><element_id>5B0C6E2A4F1D4B7E9A3C8D2E1F0A9B01</element_id></Item>").SelectNodes("//Item"));
            // The referenced element of the shades package is kept once, with its description as written.
            Assert.Equal("Colors & shades", Assert.Single(helper.applyAML("<Item type='PackageReferencedElement' action='get'/>").SelectNodes("//Item/element_description").Cast<XmlNode>()).InnerText);
            // The Value its where-addressed List edit defers is added at the end of each run.
            Assert.Equal(2, helper.applyAML("<Item type='Value' action='get'><value>dark</value></Item>").SelectNodes("//Item").Count);
        }

        [Fact]
        public void ImportOrderStopsAtACycleAmongPackagesPlacedLater()
        {
            // Builds C→A, A→B and B→A, so A and B form a cycle and C sits above it.
            var manifest = new ManifestFile();
            foreach (var (package, dependency) in new[] { ("C", "A"), ("A", "B"), ("B", "A") })
            {
                manifest.AddDependsOn(manifest.AddPackage(package), dependency);
            }

            var warnings = new ArrayList();
            ICollection order = manifest.GetPackageNamesInImportOrder(new[] { "C", "A", "B" }, new XmlDocument(), warnings);

            // The expected B, A, C puts the cycle members first and C last, with exactly one
            // warning for the cycle.
            Assert.Equal(new[] { "B", "A", "C" }, order.Cast<string>());
            Assert.Single(warnings);
        }

        [Fact]
        public void IOWrapperReadsAFileAboveTheCurrentFolderAndOneCasedOtherwise()
        {
            // The working directory is process-wide state, so the finally block restores it before
            // removing the temp tree.
            string root = Directory.CreateTempSubdirectory().FullName, current = Environment.CurrentDirectory;
            Directory.CreateDirectory(Path.Combine(root, "sub"));
            File.WriteAllText(Path.Combine(root, "Up.txt"), "up");
            try
            {
                Environment.CurrentDirectory = Path.Combine(root, "sub");
                var io = new IOWrapper();
                // The relative ".." path resolves against the changed working directory, one level
                // above "sub".
                Assert.Equal("up", io.FileReadAllText(Path.Combine("..", "Up.txt")));
                // The file on disk is "Up.txt" but is opened as "UP.txt", so the wrapper must find
                // a file whose name differs only in case.
                using (StreamReader reader = io.NewStreamReader(Path.Combine(root, "UP.txt"), Encoding.UTF8))
                {
                    Assert.Equal("up", reader.ReadToEnd());
                }
            }
            finally
            {
                Environment.CurrentDirectory = current;
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public void ProgressLoggerCompleteWaitsForTheLineBeingWritten()
        {
            var writer = new SlowWriter();
            using (var logger = new ProgressStreamLogger(writer))
            {
                logger.WriteLine("first");
                logger.WriteLine("second");
                logger.Start();
                // Waits until the writer has started on "first" and is sleeping, so Complete is
                // called while that line is still being written.
                writer.Writing.Wait();
                logger.Complete();
            }

            // Both lines present means Complete waited for the slow line and also wrote the queued
            // "second".
            Assert.Equal(new[] { "first", "second" }, writer.Lines);
        }

        [Fact]
        public void RenamedItemReferencedByItsOldNameGetsItsId()
        {
            CItemHelper helper = Login("admin");
            // An empty <config/> gives the builder no dependency customizations.
            var builder = new ItemsDependenciesBuilder(helper, new PolyItemTypesProvider(helper), new ConfigFileDependencyCustomizationProvider(new MemoryStream(Encoding.UTF8.GetBytes("<config/>"))));
            // The Part asks for its owner Identity by the name Administrators, while the Identity
            // item added next edits that name to Admins.
            XmlDocument part = Aml("<Item type='Part' id='5B0C6E2A4F1D4B7E9A3C8D2E1F0A9B06' action='add'><owned_by_id><Item type='Identity' action='get' select='id'><name>Administrators</name></Item></owned_by_id></Item>");
            builder.AddItem(Aml("<Item type='Identity' id='2618D6F5A90949BAA7E920D1B04C7EE1' action='edit'><name>Admins</name></Item>"), "Identity.xml", "Admins");
            builder.AddItem(part, "Part.xml", "Part");

            builder.SortItemsByDependencyOrder(TextWriter.Null);

            // After sorting, the nested get under owned_by_id has been replaced by the Identity's
            // id as plain text.
            Assert.Equal("2618D6F5A90949BAA7E920D1B04C7EE1", part.SelectSingleNode("//owned_by_id").InnerText);
        }

        [Fact]
        public void LocalizedPropertyWithXmlDeclarationSendsItsSql()
        {
            // A server before 14.0 SP22 takes localized Property values through SQL.
            CItemHelper admin = Login("admin");
            // Sets the service pack to 21 so the server reports a version below the one named in
            // the comment above.
            admin.applyAML("<Item type='Variable' action='edit' where=\"[Variable].name='VersionServicePack'\"><value>21</value></Item>");
            // Creates the Property that the where clause of the imported edit addresses.
            admin.applyAML("<Item type='Property' action='add'><name>source_id</name></Item>");
            var property = new XmlDocument();
            property.LoadXml("<?xml version='1.0'?><Item type='Property' action='edit' where=\"[Property].name='source_id'\" context_action='lpimport'><label xml:lang='de'>Quelle</label></Item>");

            // The stand-in refuses the SQL, which shows that it was sent.
            Assert.Contains("ApplySQL", Assert.Throws<CItemException>(() => Login("admin").doImport(property, false)).faultstring);
        }

        [Fact]
        public void DBUpdateRefusesALoginOtherThanRoot()
        {
            CItemHelper helper = Login("admin");
            string manifest = Path.Combine(DataDir, "DBUpdate", "DBUpdate.xml");
            // The manager logs in as admin, which is the precondition the DB update checks and
            // rejects.
            var manager = new ImportExportManager(Context(null, "admin"), _messages, helper);

            manager.ApplyDBUpdateManifest(new DBUpdateConfig { DBUpdatedManifestFilePath = manifest, DBPatchesFolderPath = Path.GetDirectoryName(manifest), ToolName = "QuameVan" });

            Assert.Contains("Login name is not root", _messages.GetErrorMessage().Text);
            // The patch get is expected to throw with fault code 0 rather than return items, which
            // the test takes as the refused update having recorded no patch.
            Assert.Equal(0, Assert.Throws<CItemException>(() => helper.applyAML("<Item type='DatabaseUpgradePatch' action='get'/>")).faultcode);
        }

        [Fact]
        public void BadItemEndsInErrorMessage()
        {
            CItemHelper helper = Login("admin");

            Assert.Equal(-1, Import(helper, Path.Combine(DataDir, "BadPackage", "imports.mf")));

            // The error text is read from the messages factory that the manager wrote to during
            // Import.
            Assert.Contains("Items must have 'id' or 'where' set", _messages.GetErrorMessage().Text);
        }

        /// <summary>
        /// Wraps the given items in an AML root so that several sibling Items still load as one
        /// well-formed document.
        /// </summary>
        private static XmlDocument Aml(string items)
        {
            var doc = new XmlDocument();
            doc.LoadXml("<AML>" + items + "</AML>");
            return doc;
        }

        /// <summary>
        /// Sleeps 300 ms on "first" after signalling Writing, which keeps a write in progress long
        /// enough for the test to call Complete during it.
        /// </summary>
        private sealed class SlowWriter : StringWriter
        {
            public readonly ManualResetEventSlim Writing = new ManualResetEventSlim();
            public readonly List<string> Lines = new List<string>();

            public override void WriteLine(string value)
            {
                if (value == "first")
                {
                    Writing.Set();
                    Thread.Sleep(300);
                }

                // Lines is locked because the logger may call WriteLine from a thread other than
                // the test's.
                lock (Lines)
                {
                    Lines.Add(value);
                }
            }
        }

        private CItemHelper Login(string user)
        {
            // Uses the password and database the server was started for; Context must hold the
            // same values for the manager's own session.
            var helper = new CItemHelper(new HttpConnectorExtension(_server.Url, "plm", user, "innovator"));
            helper.Login();
            return helper;
        }

        private int Import(CItemHelper helper, string manifestPath)
        {
            var manager = new ImportExportManager(Context(manifestPath, "admin"), _messages, helper);
            // Imports every package in the manifest, with merge and vault on.
            return manager.ImportSolutions(manager.ManifestFile.GetAllPackageNames(), new SUImportContext { bMerge = true, bVault = true, Release = "test" });
        }

        private SolutionUpgradeContext Context(string manifestPath, string user)
        {
            // A null manifestPath is allowed here; the DB update test passes its manifest through
            // DBUpdateConfig instead.
            return new SolutionUpgradeContext { Action = ImportExport.Import, Url = _server.Url, DataBase = "plm", UserName = user, Password = "innovator", ManifestFile = manifestPath, LogFilePath = _logFile };
        }
    }
}
