/*
 * Writes exception reports to text files in a subfolder of the roaming application-data folder.
 * The static constructor computes that folder and subscribes to the AppDomain's
 * unhandled-exception event, so subscription happens only once the class is first touched. Both
 * that event and HandleException go through LogException, which checks or creates the folder,
 * builds a timestamped file name, formats the report with GetErrorMessage and GetExceptionInfo,
 * and appends it through WriteLogToFile. WriteLogToFile swallows the write failures it catches
 * instead of raising them.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Reflection;
using System.Security.Permissions;
using System.Text;
using System.Globalization;

namespace Aras.Diagnostics
{
	public static class UnhandledErrorHandler
	{
		private const string LogFileNameFormat = "{0}_{1}_info.log";

		/// <summary>
		/// Ends with a directory separator, so the format string can be appended to it directly.
		/// </summary>
		private static readonly string LogDirectoryPath;
		
		private enum ExceptionType
		{
			UnhandledEx,
			COMEx
		};

		static UnhandledErrorHandler()
		{
			LogDirectoryPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Aras Innovator") + Path.DirectorySeparatorChar;
			AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
		}

		private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			LogException((Exception)e.ExceptionObject, ExceptionType.UnhandledEx);
		}
		
		private static void LogException(Exception e, ExceptionType type)
		{
		    // If the folder cannot be used or created, the exception is dropped without writing
		    // anything.
		    if (IsLogDirValid(LogDirectoryPath))
		    {
		        var currentTime = DateTime.Now.ToString("yyyy-MM-dd HH-mm-ss", CultureInfo.InvariantCulture);
		        // LogDirectoryPath ends in a directory separator, so the two values join straight into one name, e.g.
		        // "2024-01-31 13-05-09_UnhandledEx_info.log". Two reports of the same type in the
		        // same second go to one file, and the second is appended.
		        var filePath = string.Format(CultureInfo.InvariantCulture, LogDirectoryPath + LogFileNameFormat, currentTime, type.ToString());
		        var errorMsg = GetErrorMessage(e);
		        WriteLogToFile(filePath, errorMsg);
		    }
		}

		public static void HandleException(Exception ex)
		{
			StackTrace st = new StackTrace();

			// Frame 0 is this method and frame 1 is its caller, so frame 2 is the method that
			// called the caller.
			StackFrame sf = st.GetFrame(2);

			MethodBase methodInfo = sf.GetMethod();
			// Logs only when that frame is the runtime's reflection invoke method, which means the
			// caller was run through reflection; in every other case the exception is ignored.
			if (methodInfo != null && (methodInfo.Name.Equals("_InvokeMethodFast", StringComparison.Ordinal)
				&& methodInfo.DeclaringType.FullName.Equals("System.RuntimeMethodHandle", StringComparison.Ordinal)))
			{
				LogException(ex, ExceptionType.COMEx);
			}
		}
		
		internal static void WriteLogToFile(string filePath, string logMsg)
		{
		    // Checks the folder again because internal callers can pass any path, not only one
		    // built by LogException.
		    if (!IsLogDirValid(Path.GetDirectoryName(filePath)))
		    {
		        return;
		    }
            try
            {
                var fileIOPerm = new FileIOPermission(FileIOPermissionAccess.Write, filePath);
                fileIOPerm.Demand();
                // Opens the file in append mode, so several reports can share one file when their
                // names collide.
                using (StreamWriter writer = new StreamWriter(filePath, true, Encoding.UTF8))
                {
                    writer.Write(logMsg);
                }
            }
            catch (NotSupportedException)
            {
            }
            catch (InvalidOperationException)
            {
            }
            catch (ArgumentException)
            {
            }
            catch (IOException)
            {
            }
            catch (System.Security.SecurityException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
		}
		
		internal static string GetErrorMessage(Exception e)
		{
			var productVersion = string.Empty;
			var productName = string.Empty;

			// Can be null, for example when the process was started from unmanaged code; the
			// process's main module file version is then used instead.
			var assemblyInfo = Assembly.GetEntryAssembly();
			if (assemblyInfo != null)
			{
				productName = assemblyInfo.GetCustomAttribute<AssemblyProductAttribute>()?.Product ?? string.Empty;
                // Prefers the informational version, then the file version, and falls back to an
                // empty string.
                productVersion = assemblyInfo.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion
                                 ?? assemblyInfo.GetCustomAttribute<AssemblyFileVersionAttribute>()?.Version 
                                 ?? string.Empty;
            }
            else
            {
                var versionInfo = FileVersionInfo.GetVersionInfo(Process.GetCurrentProcess().MainModule.FileName);
                if (versionInfo != null)
                {
                    productName = versionInfo.ProductName;
                    productVersion = versionInfo.FileVersion?.Trim();
                }
            }

			StringBuilder sb = new StringBuilder();
			sb.AppendLine("Unhandled exception occurred in Innovator.");
			sb.AppendLine();
			sb.AppendLine("Application: " + productName);
			sb.AppendLine("Version:     " + productVersion);
			// The report date is in UTC with invariant formatting, while the file name uses local
			// time.
			sb.AppendLine("Date:        " + DateTime.UtcNow.ToString(CultureInfo.InvariantCulture) + " UTC");
			sb.AppendLine("OS:          " + Environment.OSVersion.VersionString);
			sb.AppendLine("Culture:     " + System.Threading.Thread.CurrentThread.CurrentCulture.Name);
			sb.AppendLine();
			sb.AppendLine("Assembly location:  " + AppDomain.CurrentDomain.BaseDirectory);
			// TargetSite is null for an exception that was never thrown; both lines are then left empty.
			sb.AppendLine("Assembly full name: " + e.TargetSite?.Module.Assembly.FullName);
			sb.AppendLine("Assembly version:   " + e.TargetSite?.Module.Assembly.GetName().Version);

			sb.Append(GetExceptionInfo(e));

			return sb.ToString();
		}

		internal static string GetExceptionInfo(Exception e)
		{
			// Ends the recursion through the inner-exception chain.
			if (e == null)
				return string.Empty;

			// Each block starts with a newline, so it begins on its own line after the report
			// header or an inner-exception marker.
			StringBuilder sb = new StringBuilder(Environment.NewLine);
			sb.Append("Exception source:  ");
			sb.AppendLine(e.Source);
			sb.Append("Exception type:    ");
			sb.AppendLine(e.GetType().FullName);
			sb.Append("Exception message: ");
			sb.AppendLine(e.Message);
			sb.AppendLine();
			sb.AppendLine("---Stack trace---");
			sb.Append(e.StackTrace);

			if (e.InnerException != null)
			{
				// Recurses once per inner exception, so a chain of one outer and two inner
				// exceptions gives three blocks, each after a "----- Inner exception" marker
				// except the first.
				sb.AppendLine(); sb.AppendLine(); sb.Append("----- Inner exception");
				sb.Append(GetExceptionInfo(e.InnerException));
			}

			return sb.ToString();
		}

		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		private static bool IsLogDirValid(string path)
		{
			// Null or blank paths are rejected before any permission check or folder creation.
			if (string.IsNullOrWhiteSpace(path))
			{
				return false;
			}
			
			var fileIoPerm = new FileIOPermission(FileIOPermissionAccess.Write, path);
			try
			{
				fileIoPerm.Demand();
				// Creates the folder when it is missing, so the first report can be written on a
				// fresh profile.
				if (!Directory.Exists(path))
				{
					Directory.CreateDirectory(path);
				}
			}
			catch (System.Security.SecurityException)
			{
				return false;
			}
			catch (UnauthorizedAccessException)
			{
				return false;
			}

			return true;
		}
	}
}
