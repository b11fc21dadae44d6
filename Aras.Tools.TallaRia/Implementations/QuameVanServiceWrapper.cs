using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Aras.Tools.TallaRia.Exceptions;
using Aras.Tools.TallaRia.Helpers;
using Aras.Tools.TallaRia.Interfaces;
using Aras.Tools.TallaRia.Models;
using Newtonsoft.Json;

namespace Aras.Tools.TallaRia.Implementations
{
	/// <summary>
	/// Client of the online package service at the URL in the appSetting QuameVanServiceUrl, read
	/// on every call. GET packages answers the public list as JSON; POST reports takes a report as
	/// the form field "report" (JSON); subscriber/packages and subscriber/download take the
	/// framework key and answer the list or the zip. A refusal comes back as a WebException.
	/// </summary>
	internal class QuameVanServiceWrapper : IQuameVanServiceWrapper
	{
		internal const string ServiceUrlSettingName = "QuameVanServiceUrl";

		public IList<ServiceUpdatePackage> PublicPackages => GetPackages("packages");

		public Task<ServiceUpdatePackage[]> GetPublicPackagesAsync()
		{
			return Task.Run(() => GetPackages("packages"));
		}

		/// <summary>
		/// A service that can't be reached or refuses the report throws QuameVanException, which
		/// the report command turns into a warning.
		/// </summary>
		public void ReportUpdateInstallData(UpdateInstallReport report)
		{
			try
			{
				var response = new PerformWebRequest(GetServiceUri("reports"), "POST", "report=" + Uri.EscapeDataString(JsonConvert.SerializeObject(report))).Response;
				Logger.Instance.WriteLog.Info(response);
			}
			catch (WebException ex)
			{
				throw new QuameVanException(ex.Message);
			}
		}

		public Task<ServiceUpdatePackage[]> GetSubscriberPackagesAsync(string frameworkKey, string innovatorVersion, string innovatorBuildNumber, string language)
		{
			return Task.Run(() => GetPackages("subscriber/packages?frameworkKey={0}&innovatorVersion={1}&buildNumber={2}&language={3}",
				frameworkKey, innovatorVersion, innovatorBuildNumber, language));
		}

		public Stream DownloadSubscriberPackage(string frameworkKey, string packageId, CancellationToken cancellationToken)
		{
			cancellationToken.ThrowIfCancellationRequested();
			var request = WebRequest.Create(GetServiceUri("subscriber/download?frameworkKey={0}&packageId={1}", frameworkKey, packageId));
			using (cancellationToken.Register(request.Abort))
			{
				return request.GetResponse().GetResponseStream();
			}
		}

		private static ServiceUpdatePackage[] GetPackages(string relativeUri, params string[] values)
		{
			return JsonConvert.DeserializeObject<ServiceUpdatePackage[]>(new PerformWebRequest(GetServiceUri(relativeUri, values), "GET").Response);
		}

		/// <summary>
		/// Values are escaped into the query; the setting's URL is taken as a folder.
		/// </summary>
		private static Uri GetServiceUri(string relativeUri, params string[] values)
		{
			var serviceUrl = ConfigurationManager.AppSettings[ServiceUrlSettingName];
			var baseUri = new Uri(serviceUrl.EndsWith("/", StringComparison.Ordinal) ? serviceUrl : serviceUrl + "/");
			return new Uri(baseUri, string.Format(System.Globalization.CultureInfo.InvariantCulture, relativeUri, Array.ConvertAll(values, v => (object)Uri.EscapeDataString(v ?? string.Empty))));
		}
	}
}
