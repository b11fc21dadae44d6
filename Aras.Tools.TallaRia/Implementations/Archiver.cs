/*
 * Extracts a package zip into its folder, creating the folder first and optionally deleting the
 * zip afterwards. File, format, access and argument exceptions are logged and returned in the
 * OperationResult instead of being thrown.
 */
using System;
using System.IO;
using System.IO.Compression;
using Aras.Tools.TallaRia.Extensions;
using Aras.Tools.TallaRia.Interfaces;
using Aras.Tools.TallaRia.Models;

namespace Aras.Tools.TallaRia.Implementations
{
	/// <summary>
	/// Unpacks a package zip into its folder; files already there are overwritten.
	/// </summary>
	internal class Archiver : IArchiver
	{
		public OperationResult DecompressZip(string packagePath, string zipPath, bool isDeleteAfterDecompress)
		{
			var result = new OperationResult();
			try
			{
				FileManager.CreateDirectoryIfNotExists(packagePath);
				// The true argument overwrites entries with the same names; other files already in
				// the folder remain.
				ZipFile.ExtractToDirectory(zipPath, packagePath, true);
				if (isDeleteAfterDecompress)
				{
					// Reached only after a successful extraction, because any exception above
					// skips the delete.
					FileManager.DeleteFile(zipPath);
				}
			}
			catch (Exception ex) when (ex is IOException || ex is InvalidDataException || ex is UnauthorizedAccessException || ex is ArgumentException)
			{
				Logger.Instance.WriteLog.Error(ex.Message);
				result.GetErrorFromException(ex);
			}

			return result;
		}
	}
}
