/*
 * Runs the console commands end to end, from argv through Program.ParseArguments to
 * CmdArgProcessor.RunCommand, whose true or false result each test asserts. The constructor moves
 * the workspace into a temporary root through XDG_DATA_HOME, starts the package service and a PLM
 * server with databases plm and plm2 on free ports, and sends both console streams into one
 * StringWriter that the tests search. Dispose undoes this in reverse. The collection attribute
 * keeps these tests from running in parallel with others in the same collection that change the
 * same process-wide variable.
 */
using System;
using System.IO;
using System.Linq;
using Aras.Tests.Host;
using Aras.Tools.DorviLio;
using InnovatorServer;
using UpdateService;
using Xunit;

namespace Aras.Tests.Console
{
    /// <summary>
    /// The console commands as a user gives them, through CmdArgProcessor, against the package
    /// service and PLM server stand-ins on free loopback ports; the workspace is a temporary folder.
    /// </summary>
    [Collection("QuameVan workspace")]
    public sealed class ConsoleCommandTests : IDisposable
    {
        /// <summary>
        /// This root holds both the data folder and the Innovator folder. It is deleted with all
        /// its contents in Dispose.
        /// </summary>
        private readonly string _root = Directory.CreateTempSubdirectory("console").FullName;
        private readonly UpdateServiceHost _service = new UpdateServiceHost();
        private readonly InnovatorServerHost _server = new InnovatorServerHost();
        private readonly StringWriter _output = new StringWriter();
        /// <summary>
        /// The console writers are saved before the constructor replaces them, so Dispose can
        /// restore them. Without this, later tests would keep writing into this test's buffer.
        /// </summary>
        private readonly TextWriter _stdout = System.Console.Out;
        private readonly TextWriter _stderr = System.Console.Error;

        public ConsoleCommandTests()
        {
            // The variable is process-wide. The Workspace property expects data/QuameVan under the
            // root as a result.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(_root, "data"));
            // Port 0 lets the service pick a free port. It serves the packages copied beside the
            // test assembly.
            _service.Start(0, Path.Combine(AppContext.BaseDirectory, "Packages"));
            ServiceSetting.Point(_service.Url);
            // A second database lets the second install in
            // InstallOfAnOnlineOnlyPackageDownloadsItThenTheDownloadedOneInstalls target another
            // database.
            _server.Start(0, new[] { "plm", "plm2" });
            Directory.CreateDirectory(InnovatorDir);
            Tools.TallaRia.Logger.Instance.Initialize(Logger.Instance.Log);
            System.Console.SetOut(_output);
            // Both streams share one writer, so a message is found whichever stream it was written
            // to.
            System.Console.SetError(_output);
        }

        public void Dispose()
        {
            System.Console.SetOut(_stdout);
            System.Console.SetError(_stderr);
            _service.Stop();
            _server.Stop();
            Directory.Delete(_root, true);
        }

        private string InnovatorDir => Path.Combine(_root, "Innovator");

        private string Workspace => Path.Combine(_root, "data", "QuameVan");

        /// <summary>
        /// This is the config of the downloaded SamplePackage 1.0.0, used to tell whether a
        /// download replaced the package.
        /// </summary>
        private string Config => Path.Combine(Workspace, "SamplePackage", "1.0.0", "package.config");

        [Fact]
        public void HelpAndCommandLineErrors()
        {
            // The buffer is not cleared between these runs, so each Contains sees all output so
            // far. HELP and an unknown command return true, while no arguments, a missing package
            // name and a -log value of Loud return false. The unknown command is reported
            // upper-cased, as NOSUCH.
            Assert.True(Run("HELP"));
            Assert.Contains("LISTPARAMETERS name [version]", _output.ToString());
            Assert.False(Run());
            Assert.Contains("Usage:", _output.ToString());
            Assert.True(Run("nosuch"));
            Assert.Contains("Unknown command 'NOSUCH'", _output.ToString());
            Assert.False(Run("DOWNLOAD", "-overwrite"));
            Assert.Contains("The package name is missing.", _output.ToString());
            Assert.False(Run("LISTLOCAL", "-log", "Loud"));
        }

        [Fact]
        public void ListsDownloadsAgainAndListsParameters()
        {
            Assert.True(Run("LISTLOCAL"));
            Assert.Contains("The list is empty.", _output.ToString());
            Assert.True(Run("LISTONLINE"));
            Assert.Contains("SamplePackage" + Environment.NewLine + "    1.0.0", _output.ToString());

            Assert.True(Run("DOWNLOAD", "SamplePackage"));
            // The appended marker shows the effect of each step. DOWNLOAD without -overwrite
            // refuses and keeps the marker, and with -overwrite it rewrites the config, removing
            // the marker.
            File.AppendAllText(Config, "<!-- changed -->");
            Assert.False(Run("DOWNLOAD", "SamplePackage", "1.0.0"));
            Assert.Contains("already downloaded", _output.ToString());
            Assert.Contains("changed", File.ReadAllText(Config));
            Assert.True(Run("DOWNLOAD", "SamplePackage", "-overwrite"));
            Assert.DoesNotContain("changed", File.ReadAllText(Config));

            // Clearing the buffer ensures that the "1.0.0" found next comes from LISTLOCAL and not
            // from the earlier LISTONLINE output, which also contains it.
            _output.GetStringBuilder().Clear();
            Assert.True(Run("LISTLOCAL"));
            Assert.Contains("1.0.0", _output.ToString());
            Assert.True(Run("LISTPARAMETERS", "SamplePackage"));
            Assert.Contains("Module IS" + Environment.NewLine + "\tInnovator.Dir", _output.ToString());
            Assert.False(Run("LISTPARAMETERS", "Other"));
            Assert.Contains("Package not found.", _output.ToString());
        }

        [Fact]
        public void InstallOfAnOnlineOnlyPackageDownloadsItThenTheDownloadedOneInstalls()
        {
            // At first the package exists only online, so INSTALL downloads it, then installs
            // module IS on plm with a code backup.
            Assert.True(Run(Install("plm", "-modules", "IS", "-backupcode")));
            Assert.Contains("Searching for the package online...", _output.ToString());
            Assert.True(File.Exists(Config));
            Assert.True(File.Exists(Path.Combine(InnovatorDir, "Client", "sample.txt")));
            // The backup asked for on the command line is kept through the download.
            Assert.Single(Directory.GetFiles(Path.Combine(Workspace, "SamplePackage", "1.0.0", "Backup"), "*.zip", SearchOption.AllDirectories));

            _output.GetStringBuilder().Clear();
            // The second install onto plm2 finds the downloaded copy, so no online search is
            // reported.
            Assert.True(Run(Install("plm2")));
            Assert.DoesNotContain("online", _output.ToString());
            Assert.Contains("The operation Install succeeded.", _output.ToString());
        }

        [Fact]
        public void InstallOfAPackageGivenByPath()
        {
            // The package lies outside the workspace. Installing it by path leaves a package.ref
            // under its name and version in the workspace.
            string folder = CopySample(Path.Combine(_root, "package"), "1.0.0");

            Assert.True(Run(Install("plm", "-path", folder)));
            Assert.True(File.Exists(Path.Combine(Workspace, "SamplePackage", "1.0.0", "package.ref")));
            Assert.True(File.Exists(Path.Combine(InnovatorDir, "Client", "readme.txt")));
        }

        [Fact]
        public void ListParametersWithoutVersionTakesTheNewestLocalPackage()
        {
            // Versions 9.0.0 and 10.0.0 are chosen because comparing them as text puts "9.0.0"
            // last. Getting 10.0.0 shows that the newest is picked by version number.
            CopySample(Path.Combine(Workspace, "SamplePackage", "9.0.0"), "9.0.0");
            CopySample(Path.Combine(Workspace, "SamplePackage", "10.0.0"), "10.0.0");

            Assert.True(Run("LISTPARAMETERS", "SamplePackage"));
            Assert.Contains("Package SamplePackage 10.0.0", _output.ToString());
        }

        [Fact]
        public void InstallOfAPackageFoundNowhereOrWithAMissingFolderFails()
        {
            Assert.False(Run("INSTALL", "Other"));
            Assert.Contains("The package was found neither locally nor online.", _output.ToString());

            // Installation.Dir points to a folder that does not exist, and the failure comes
            // before any module files are copied, so Client is never created.
            Assert.False(Run(Install("plm", "Installation.Dir=" + Path.Combine(_root, "missing"))));
            Assert.Contains("does not exist", _output.ToString());
            Assert.False(Directory.Exists(Path.Combine(InnovatorDir, "Client")));
        }

        private static bool Run(params string[] args)
        {
            return CmdArgProcessor.RunCommand(Tools.DorviLio.Program.ParseArguments(args));
        }

        /// <summary>
        /// The config is copied from the sample and only the exact text
        /// &lt;version&gt;1.0.0&lt;/version&gt; is replaced. If the sample's version element
        /// differed, every copy would keep its old version.
        /// </summary>
        private static string CopySample(string folder, string version)
        {
            string sample = Path.Combine(AppContext.BaseDirectory, "Packages", "SamplePackage");
            foreach (string file in Directory.GetFiles(sample, "*", SearchOption.AllDirectories))
            {
                // The parent folder is created first because File.Copy does not create missing
                // folders.
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(folder, Path.GetRelativePath(sample, file))));
                File.Copy(file, Path.Combine(folder, Path.GetRelativePath(sample, file)));
            }

            string config = Path.Combine(folder, "package.config");
            File.WriteAllText(config, File.ReadAllText(config).Replace("<version>1.0.0</version>", $"<version>{version}</version>"));
            return folder;
        }

        /// <summary>
        /// Builds the argv of an install of SamplePackage: Name=Value properties for the folder,
        /// server URL, database and login, followed by any extra arguments.
        /// </summary>
        private string[] Install(string database, params string[] args)
        {
            return new[] { "INSTALL", "SamplePackage", "Innovator.Dir=" + InnovatorDir, "Innovator.URL=" + _server.Url, "Innovator.DB=" + database, "Innovator.Username=admin", "Innovator.Password=innovator" }
                .Concat(args).ToArray();
        }
    }
}
