/*
 * Downloads a subscriber package from the service wrapper and writes it to the workspace's package
 * zip path. Blank framework keys or package ids are rejected before any I/O. The output directory
 * is created, then the service stream is copied into the file, with progress reported as Preparing
 * and then Downloading. Web, communication, timeout and IO exceptions are logged and turned into a
 * failed OperationResult, while any other exception propagates to the caller.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.ServiceModel;
using System.Threading;
using Aras.Tools.TallaRia.Extensions;
using Aras.Tools.TallaRia.Helpers;
using Aras.Tools.TallaRia.Interfaces;
using Aras.Tools.TallaRia.Models;

namespace Aras.Tools.TallaRia.Implementations
{
	internal class SubscriberDownloadPackage : ISubscriberDownloadPackage
	{
		private readonly IQuameVanServiceWrapper _serviceWrapper;

		internal SubscriberDownloadPackage(IQuameVanServiceWrapper serviceWrapper)
		{
			_serviceWrapper = serviceWrapper;
		}

		public OperationResult Download(string frameworkKey, string packageId, CancellationToken cancellationToken)
		{
			Logger.Instance.WriteLog.Info("SubscriberDownloadPackage.Download started.");

			// Fails when either value is null or empty. The same result object is reused below to
			// carry exception errors.
			var operationResult = ValidationValue.GetOperationResultAndCheckValueOnNullOrEmpty(new Dictionary<string, object>
			{
				{ "frameworkKey", frameworkKey },
				{ "packageId", packageId }
			});
			if (operationResult.IsFail)
			{
				Logger.Instance.WriteLog.Error(string.Format(CultureInfo.InvariantCulture, "Validation failed: {0}", operationResult.ErrorMessage));
				return operationResult;
			}

			try
			{
				var zipPath = QuameVanWorkspace.PackageZipPath;
				// FileStream does not create missing directories, so the zip file's directory must
				// exist before the download writes to it.
				PrepareOutputDirectory(Path.GetDirectoryName(zipPath));

				DownloadFromQuameVanService(frameworkKey, packageId, zipPath, cancellationToken);
				Logger.Instance.WriteLog.Info("SubscriberDownloadPackage.Download completed.");
			}
			catch (WebException ex)
			{
				Logger.Instance.WriteLog.Error(string.Format(CultureInfo.InvariantCulture, "WebException during subscriber download: {0}", ex.Message));
				// The error is recorded on the result that is returned below, rather than
				// rethrown.
				operationResult.GetErrorFromException(ex);
			}
			catch (CommunicationException ex)
			{
				Logger.Instance.WriteLog.Error(string.Format(CultureInfo.InvariantCulture, "Communication error during subscriber download: {0}", ex.Message));
				operationResult.GetErrorFromException(ex);
			}
			catch (TimeoutException ex)
			{
				Logger.Instance.WriteLog.Error(string.Format(CultureInfo.InvariantCulture, "Timeout during subscriber download: {0}", ex.Message));
				operationResult.GetErrorFromException(ex);
			}
			catch (IOException ex)
			{
				Logger.Instance.WriteLog.Error(string.Format(CultureInfo.InvariantCulture, "IO error while streaming subscriber package: {0}", ex.Message));
				operationResult.GetErrorFromException(ex);
			}

			return operationResult;
		}

		private void DownloadFromQuameVanService(string frameworkKey, string packageId, string zipPath, CancellationToken cancellationToken)
		{
			Logger.Instance.WriteLog.Info("Requesting package stream from QuameVanService.");
			SubscriberDownloadProgressReporter.ReportStage(SubscriberDownloadStage.Preparing);

			// The cancellation token is passed only to the service call. The copy below runs
			// without it, and the returned stream is disposed after the copy.
			using (var stream = _serviceWrapper.DownloadSubscriberPackage(frameworkKey, packageId, cancellationToken))
			{
				Logger.Instance.WriteLog.Info(string.Format(CultureInfo.InvariantCulture, "Stream received. Saving package zip to: {0}", zipPath));
				SubscriberDownloadProgressReporter.ReportStage(SubscriberDownloadStage.Downloading);

				// FileMode.Create overwrites any earlier zip at this path, and FileShare.None
				// keeps other handles off the file while it is written.
				using (var fileStream = new FileStream(zipPath, FileMode.Create, FileAccess.Write, FileShare.None))
				{
					stream.CopyTo(fileStream);
				}
			}

			Logger.Instance.WriteLog.Info("Package zip saved successfully.");
		}

		private static void PrepareOutputDirectory(string directoryPath)
		{
			Logger.Instance.WriteLog.Info(string.Format(CultureInfo.InvariantCulture, "Preparing client output directory: {0}", directoryPath));
			FileManager.CreateDirectoryIfNotExists(directoryPath);
			Logger.Instance.WriteLog.Info("Output directory ready.");
		}
	}
}
