/*
 * Downloads a file synchronously through one HttpClient shared by all instances, streaming the
 * body straight to disk. A non-success status and URL, file or access errors are logged and
 * returned in the OperationResult instead of being thrown.
 */
using System;
using System.IO;
using System.Net.Http;
using Aras.Tools.TallaRia.Extensions;
using Aras.Tools.TallaRia.Interfaces;
using Aras.Tools.TallaRia.Models;

namespace Aras.Tools.TallaRia.Implementations
{
	/// <summary>
	/// Fetches the package zip over HTTP(S) and writes it to the given path, replacing any earlier
	/// zip there.
	/// </summary>
	internal class DownloadPackage : IDownloadPackage
	{
		/// <summary>
		/// Static, so all downloads reuse one client and its connections.
		/// </summary>
		private static readonly HttpClient Client = new HttpClient();

		public OperationResult Download(string address, string fileName)
		{
			var result = new OperationResult();
			Logger.Instance.WriteLog.Info("Downloading {0} to {1}".GetStringByFormat(address, fileName));
			try
			{
				FileManager.CreateDirectoryIfNotExists(Path.GetDirectoryName(fileName));
				// ResponseHeadersRead returns once the headers arrive, so the body is not buffered
				// in memory; GetResult blocks, making Download synchronous.
				using (var response = Client.GetAsync(address, HttpCompletionOption.ResponseHeadersRead).GetAwaiter().GetResult())
				{
					// A non-2xx status throws here, before the file is opened, so an earlier file
					// at the path is left as it was.
					response.EnsureSuccessStatusCode();
					using (var stream = response.Content.ReadAsStreamAsync().GetAwaiter().GetResult())
					using (var fileStream = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.None))
					{
						stream.CopyTo(fileStream);
					}
				}
			}
			catch (Exception ex) when (ex is HttpRequestException || ex is IOException || ex is UriFormatException || ex is InvalidOperationException || ex is ArgumentException || ex is UnauthorizedAccessException)
			{
				Logger.Instance.WriteLog.Error(ex.Message);
				result.GetErrorFromException(ex);
			}

			return result;
		}
	}
}
