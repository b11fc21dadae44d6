using System;
using System.IO;
using System.Runtime.CompilerServices;
using Aras.Diagnostics;

namespace Aras.Diagnostics.Example
{
	/// <summary>
	/// Lets an exception go unhandled: UnhandledErrorHandler writes it to a log file under
	/// the user's application-data folder ("Aras Innovator"), then the process ends.
	/// </summary>
	public static class Program
	{
		public static void Main()
		{
			// Touching the type runs its static constructor, which subscribes to AppDomain.UnhandledException.
			RuntimeHelpers.RunClassConstructor(typeof(UnhandledErrorHandler).TypeHandle);
			Console.WriteLine("Log folder: " + Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Aras Innovator"));
			throw new InvalidOperationException("Example of an unhandled exception");
		}
	}
}
