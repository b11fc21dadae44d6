/*
 * Runs the package-config jobs on a fresh copy of the sample package for each test:
 * PackageConfigWrapper reads the config against the system properties from CreateInputParameters,
 * and InstallationModule.RunInstallation runs the selected module's file tasks. Results are
 * checked through the wrapper's property dictionary, the files written under the package and
 * target folders, and the returned status. The wrapper must be built after any property values are
 * set, since it takes those values in at construction.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Aras.Tools.TallaRia;
using Aras.Tools.TallaRia.Helpers;
using Aras.Tools.TallaRia.Implementations;
using Aras.Tools.TallaRia.Models;
using log4net;
using Xunit;

namespace Aras.Tests.TallaRia
{
    /// <summary>
    /// The package-config jobs on the sample package under Data/Sample: reading the config, running
    /// a module's file tasks, and the error paths. Each test works on its own copy of the package.
    /// </summary>
    public class PackageConfigJobsTests : IDisposable
    {
        /// <summary>
        /// A new GUID per instance keeps parallel or repeated runs from sharing one folder; Dispose
        /// deletes it.
        /// </summary>
        private readonly string _root = Path.Combine(Path.GetTempPath(), "tallaria-" + Guid.NewGuid().ToString("N"));
        private readonly string _packageDir;
        private readonly string _targetDir;

        public PackageConfigJobsTests()
        {
            Logger.Instance.Initialize(LogManager.GetLogger(typeof(PackageConfigJobsTests)));
            _packageDir = Path.Combine(_root, "Sample");
            _targetDir = Path.Combine(_root, "Innovator");
            CopyDirectory(Path.Combine(AppContext.BaseDirectory, "TallaRia", "Data", "Sample"), _packageDir);
            Directory.CreateDirectory(_targetDir);
        }

        private string ConfigPath => Path.Combine(_packageDir, "package.config");

        [Fact]
        public void ReadsModulesPropertiesExpressionsAndLanguageResources()
        {
            var culture = CultureInfo.CurrentCulture;
            // The culture is switched before the wrapper is built, because labels are taken from
            // the language resources for the current culture; it is restored in finally so later
            // code on this thread keeps its culture.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var wrapper = new PackageConfigWrapper(ConfigPath, CreateInputParameters("IS").SystemProperties);
                var module = wrapper.GetModulesFromPackageConfigByConfigPath.Single(m => m.Id == "IS");
                Assert.Equal(new[] { "Innovator.Dir", "Greeting" }, module.RequiredPropertiesHashSet.Select(p => p.Name));
                Assert.Equal("IsV1", module.OptionalPropertiesHashSet.Single().Name);
                Assert.Equal("Begrüßung", wrapper.PropertyConfigDictionary["Greeting"].Label);
                Assert.Equal(TypeProperty.Directory, wrapper.PropertyConfigDictionary["Res.Dir"].TypeProperty);

                // Values are asserted only after GetUpdatedModule, which evaluates the property
                // expressions.
                Assert.Equal("Serverdateien", wrapper.GetUpdatedModule("IS").LabelModule);
                Assert.Equal("Hello Sample", wrapper.PropertyConfigDictionary["Greeting"].Value);
                // "6" matches the length of "Sample", the package name set in
                // CreateInputParameters.
                Assert.Equal("6", wrapper.PropertyConfigDictionary["NameLength"].Value);
                Assert.Equal("True", wrapper.PropertyConfigDictionary["IsV1"].Value);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }

            // With the culture restored, a new wrapper yields the English label, so labels are
            // resolved per wrapper and are not cached across instances.
            Assert.Equal("Server files", new PackageConfigWrapper(ConfigPath, CreateInputParameters("IS").SystemProperties).GetUpdatedModule("IS").LabelModule);
        }

        [Fact]
        public void RunsTheFileTasksOfAModule()
        {
            var inputParameters = CreateInputParameters("IS");
            inputParameters.SystemProperties["Greeting"].Value = "Hi";
            // SetByUser marks "Hi" as a user value, which the assertion on echo.txt relies on to
            // beat the package default.
            inputParameters.SystemProperties["Greeting"].SetByUser = true;
            var wrapper = new PackageConfigWrapper(ConfigPath, inputParameters.SystemProperties);

            var result = new InstallationModule(wrapper, null, inputParameters).RunInstallation(_packageDir, ConfigPath, CancellationToken.None);

            // Only the loadfile with failonerror="false" fails, as a warning.
            Assert.Equal(StatusResult.Warning, result.Status);
            Assert.Contains("missing.txt", Assert.Single(result.WarningMessages));
            // A value the user gives wins over the package's default.
            Assert.Equal("[echo] Hi", File.ReadAllText(Path.Combine(_packageDir, "out", "echo.txt")).Trim());
            Assert.True(File.Exists(Path.Combine(_packageDir, "out", "if.txt")));
            Assert.NotEmpty(File.ReadAllText(Path.Combine(_packageDir, "exec.log")));
            Assert.False(File.Exists(Path.Combine(_targetDir, "b.tmp")));
            Assert.False(File.Exists(Path.Combine(_targetDir, "sub", "a.txt")));
            Assert.Equal("0", wrapper.PropertyConfigDictionary["XmlV"].Value);
            Assert.Equal("<conf v=\"1.0\" />", File.ReadAllText(Path.Combine(_targetDir, "conf.xml")));
            Assert.Contains("\"version\": \"1.0\"", File.ReadAllText(Path.Combine(_targetDir, "app.json")));
            Assert.Equal("2A97516C354B68848CDBD8F54A226A0A55B21ED138E207AD6C5CBB9C00AA5AEA", wrapper.PropertyConfigDictionary["Hash"].Value);
        }

        [Fact]
        public void FailsOnAMissingRequiredPropertyAndOnAFailingTask()
        {
            var inputParameters = CreateInputParameters("FAIL");
            inputParameters.ActionType = ActionType.Install;
            inputParameters.PackageRealPath = _packageDir;

            // Loading must fail before any task runs, and its message must name the missing
            // required property.
            var loading = QuameVanParameters.Instance.LoadingInitialData(inputParameters);
            Assert.True(loading.IsFail);
            Assert.Contains("Target.Name", loading.ErrorMessage);

            // With the property filled in, the run reaches the task that fails on missing.txt.
            inputParameters.SystemProperties["Target.Name"].Value = "x";
            var wrapper = new PackageConfigWrapper(ConfigPath, inputParameters.SystemProperties);
            var result = new InstallationModule(wrapper, null, inputParameters).RunInstallation(_packageDir, ConfigPath, CancellationToken.None);
            Assert.True(result.IsFail);
            Assert.Contains("missing.txt", result.ErrorMessage);
            // after.txt is missing because the failing task stops the tasks that follow it.
            Assert.False(File.Exists(Path.Combine(_packageDir, "out", "after.txt")));
        }

        [Fact]
        public void AQuoteInAValueStaysInItsLiteralAndLinesStaySeparate()
        {
            var inputParameters = CreateInputParameters("IS");
            inputParameters.SystemProperties["Greeting"].Value = "It's me";
            inputParameters.SystemProperties["Greeting"].SetByUser = true;
            var wrapper = new PackageConfigWrapper(ConfigPath, inputParameters.SystemProperties);

            // Called only for its effect of evaluating the expressions, so that IsHi can be read.
            wrapper.GetUpdatedModule("IS");
            // "False" shows the apostrophe in "It's me" stayed inside the compared literal instead
            // of ending it.
            Assert.Equal("False", wrapper.PropertyConfigDictionary["IsHi"].Value);
            // With no resources the text comes back unchanged, including its newline.
            Assert.Equal("a\nb", PackageConfigModificator.ModifyConfigByResources("a\nb", new List<ContentResource>()));
        }

        [Fact]
        public void KeepsEachPropertyOfAModuleInOneSet()
        {
            var module = new ModuleForInstall();
            // "A" is given as both required and optional; it must stay in the required set only.
            module.SetProperties(new List<PropertyModel> { new PropertyModel { Name = "A" } }, new List<PropertyModel> { new PropertyModel { Name = "A" } });
            Assert.Empty(module.OptionalPropertiesHashSet);
        }

        [Fact]
        public void AProgramPastItsTimeoutIsStopped()
        {
            var inputParameters = CreateInputParameters("SLOW");
            var wrapper = new PackageConfigWrapper(ConfigPath, inputParameters.SystemProperties);

            Assert.True(new InstallationModule(wrapper, null, inputParameters).RunInstallation(_packageDir, ConfigPath, CancellationToken.None).IsFail);
            // Waits past the point where a still-running program would have written late.txt, so
            // its absence shows the program was stopped.
            Thread.Sleep(3000);
            Assert.False(File.Exists(Path.Combine(_packageDir, "late.txt")));
        }

        public void Dispose()
        {
            Directory.Delete(_root, true);
        }

        private InputParameters CreateInputParameters(string moduleId)
        {
            // Git backup is turned off so that a run touches only the temp folders.
            var inputParameters = new InputParameters { DoBackupCodeTreeToGit = false };
            inputParameters.InstallationModuleIdsSelectedByUser.Add(moduleId);
            // Points the Innovator directory at the per-test target folder, where tasks that write
            // to the target put their files.
            inputParameters.SystemProperties.InnovatorDirectory.Value = _targetDir;
            inputParameters.SystemProperties.PackageName.Value = "Sample";
            inputParameters.SystemProperties.PackageVersion.Value = "1.0.0";
            return inputParameters;
        }

        private static void CopyDirectory(string source, string target)
        {
            // Copies files only, creating each parent folder as needed, so empty source folders
            // are not recreated; File.Copy without overwrite relies on the fresh target folder.
            foreach (var file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
            {
                var targetFile = Path.Combine(target, Path.GetRelativePath(source, file));
                Directory.CreateDirectory(Path.GetDirectoryName(targetFile));
                File.Copy(file, targetFile);
            }
        }
    }
}
