/*
 * Tests the unhandled error handler in two ways: by running the example program as a child process
 * and finding the log it leaves under a temporary config folder, and by formatting a two-level
 * exception chain directly.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Aras.Diagnostics;
using Xunit;

namespace Aras.Tests.Diagnostics
{
	public class UnhandledErrorHandlerTests
	{
		[Fact]
		public void UnhandledExceptionOfTheExampleEndsUpInLogFile()
		{
			var appData = Directory.CreateTempSubdirectory().FullName;
			var example = Path.Combine(AppContext.BaseDirectory, "Aras.Diagnostics.Example.dll");
			// XDG_CONFIG_HOME is set only for the child process, so its log lands under appData.
			var start = new ProcessStartInfo("dotnet", "\"" + example + "\"") { RedirectStandardError = true, RedirectStandardOutput = true };
			start.Environment["XDG_CONFIG_HOME"] = appData;
			using (var process = Process.Start(start))
			{
				// The error stream is read to its end before WaitForExit, so a full pipe cannot
				// block the child.
				process.StandardError.ReadToEnd();
				process.WaitForExit();
				Assert.NotEqual(0, process.ExitCode);
			}

			// Single also asserts that the run left exactly one unhandled-exception log.
			var log = Directory.GetFiles(Path.Combine(appData, "Aras Innovator"), "*_UnhandledEx_info.log").Single();
			Assert.Contains("Exception message: Example of an unhandled exception", File.ReadAllText(log));
		}

		[Fact]
		public void ErrorMessageReportsTheExceptionChain()
		{
			Exception caught = null;
			try
			{
				try { throw new ArgumentException("inner cause"); }
				catch (ArgumentException e) { throw new InvalidOperationException("outer failure", e); }
			}
			catch (InvalidOperationException e) { caught = e; }

			var report = UnhandledErrorHandler.GetErrorMessage(caught);

			Assert.Contains("Exception type:    System.InvalidOperationException", report);
			Assert.Contains("Exception message: outer failure", report);
			Assert.Contains("----- Inner exception", report);
			Assert.Contains("Exception message: inner cause", report);
			// The outer exception is reported before its inner cause.
			Assert.True(report.IndexOf("outer failure") < report.IndexOf("inner cause"));
		}
	}
}
