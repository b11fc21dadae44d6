using System;
using System.Globalization;
using System.Linq;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Aras.Tools
{
	/// <summary>
	/// Every lookup opens the store read-only, so nothing here adds or removes certificates.
	/// </summary>
	public static class CertificateUtils
	{
		/// <summary>
		/// The certificate extended key usage for client authentication (1.3.6.1.5.5.7.3.2).
		/// </summary>
		private const string ClientAuthenticationOid = "1.3.6.1.5.5.7.3.2";
		
		/// <summary>
		/// Find x509 certificate by finding criteria.
		/// </summary>
		/// <param name="storeName">X509 Certificate Store name to open.</param>
		/// <param name="storeLocation">X509 Certificate Store location to open.</param>
		/// <param name="findType">The options used to find x509 certificates.</param>
		/// <param name="findValue">The certificate fragment which should found.</param>
		/// <param name="validOnly">True, if certificates which is only valid should be found.</param>
		/// <returns>If finding value is null single not <c>null</c> X509Certificate else <c>throw exception</c>.</returns>
		public static X509Certificate2 FindCertificate(StoreName storeName, StoreLocation storeLocation, X509FindType findType, string findValue, bool validOnly)
		{
			if (string.IsNullOrEmpty(findValue))
			{
				throw new ArgumentNullException(nameof(findValue));
			}
			
			/// <remarks>
			/// Thumbprints from the certificate store is not always the same as provided to the method<see cref="X509Certificate2.GetCertHashString()"/>.</br>
			/// It could be separated by the char ':' or '-'.</br>
			/// Remove these chars if findType is equal to <see cref="X509FindType.FindByThumbprint"/>.
			/// </remarks>
			if (findType == X509FindType.FindByThumbprint)
			{
				// A thumbprint such as "AB:CD-EF" becomes "ABCDEF", the form the store compares
				// against.
				findValue = string.Concat(findValue.Split(':', '-'));
			}

			using (X509Store store = new X509Store(storeName, storeLocation))
			{
				store.Open(OpenFlags.ReadOnly);
				X509Certificate2Collection certificates = store.Certificates.Find(findType, findValue, validOnly);
				// Zero matches and several matches both throw, so a caller never gets an arbitrary
				// pick among duplicates.
				if (certificates.Count != 1)
				{
					throw new InvalidOperationException(string.Format(
																CultureInfo.InvariantCulture,
																"Finding certificate in {0}:{1} matched {2} certificates. A single match is required. FindType: {3}, FindValue: {4}, ValidOnly: {5}.",
																storeLocation,
																storeName,
																certificates.Count,
																findType,
																findValue,
																validOnly));
				}

				// The certificate is returned after the store is disposed, so the caller owns it.
				return certificates[0];
			}
		}

		/// <summary>
		/// Check that server requires certificate.
		/// </summary>
		/// <param name="serverUri">URI that is used to connect to the server.</param>
		/// <returns>True, if server requires a certificate.</returns>
		public static async Task<bool> IsCertificateRequired(Uri serverUri)
		{
			if (serverUri == null) 
			{
				throw new ArgumentNullException(nameof(serverUri));
			}
			
			bool isCertificateRequired = false;
			if (serverUri.Scheme == Uri.UriSchemeHttps)
			{
				string host = serverUri.Host;
				int port = serverUri.Port;
				var isCertificateRequestedExecuted = false;
				// The callback only records that the server asked for a client certificate;
				// returning null sends none.
				LocalCertificateSelectionCallback clientCertSelectHandler = (sender, targetHost, localCertificates, remoteCertificate, acceptableIssuers) =>
				{
					isCertificateRequestedExecuted = true;
					return null;
				};

				using (TcpClient tcpClient = new TcpClient(host, port))
				using (SslStream sslStream = new SslStream(tcpClient.GetStream(), false, null, clientCertSelectHandler))
				{
					// The flag is cleared after the handshake so that only a request made during
					// the HTTP exchange below counts.
					sslStream.AuthenticateAsClient(host);
					/* Verify LocalCertificateSelectionCallback will be executed the first time on an SslStream.Write*/
					isCertificateRequestedExecuted = false;
					// The request is HTTP/1.0, so the server closes the connection after a single
					// response.
					byte[] request = Encoding.ASCII.GetBytes($"GET {serverUri} HTTP/1.0\r\n\r\n");
					await sslStream.WriteAsync(request, 0, request.Length).ConfigureAwait(false);

					byte[] responseBytes = new byte[tcpClient.ReceiveBufferSize];
					// Only one read is made, so just the first chunk of the response is examined,
					// at most one receive buffer long.
					await sslStream.ReadAsync(responseBytes, 0, tcpClient.ReceiveBufferSize).ConfigureAwait(false);

					var responseString = Encoding.ASCII.GetString(responseBytes, 0, tcpClient.ReceiveBufferSize);
					const string pattern = @"HTTP/\d\.\d\s+(?<ResponceCode>\d+)\s\w+";
					// If the status line is not matched, the group value is empty and int.Parse
					// throws a FormatException.
					var responceCode = int.Parse(Regex.Match(responseString, pattern).Groups["ResponceCode"].Value, CultureInfo.InvariantCulture);
					// Both conditions are needed: a 403 without a certificate request, or a
					// request followed by another status, yields false.
					isCertificateRequired = isCertificateRequestedExecuted && responceCode == 403;
				}
			}

			// Any scheme other than https always yields false without connecting.
			return isCertificateRequired;
		}

		/// <summary>
		/// Obtain X509Certificate2 collections using <see cref="CertificateUtils.ClientAuthenticationOid"/> or <see cref="X509KeyUsageFlags.NonRepudiation"/>.
		/// </summary>
		/// <returns>The collection of client certificates.</returns>
		/// <seealso href="https://tools.ietf.org/html/rfc5280#section-4.2.1.12"/>
		public static X509Certificate2Collection GetClientCertificates()
		{
			using (X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser))
			{
				store.Open(OpenFlags.ReadOnly);
				// The time-valid filter uses local time, and passing false keeps certificates
				// whose chain does not validate.
				var certificates = store.Certificates
										.Find(X509FindType.FindByTimeValid, DateTime.Now, false);

				/*Copy valid certificates due the disposable X509Certificate2Collection.
				  This copy will be returned outside the using instruction, but after Disposing
				  all certificate resources will be removed.*/
				var admitCertificates = new X509Certificate2Collection();
				foreach (X509Certificate2 cert in certificates)
				{
					// Certificates without a private key cannot sign a client-authentication
					// handshake, so they are skipped.
					if (!cert.HasPrivateKey)
					{
						continue;
					}

					foreach (X509Extension ext in cert.Extensions)
					{
						// One matching extension is enough; the break keeps a certificate from
						// being added twice.
						if ((ext is X509KeyUsageExtension keyUsageExtension && keyUsageExtension.KeyUsages.HasFlag(X509KeyUsageFlags.NonRepudiation))
							|| (ext is X509EnhancedKeyUsageExtension enhanceExtension && enhanceExtension.EnhancedKeyUsages[ClientAuthenticationOid] != null))
						{
							admitCertificates.Add(cert);
							break;
						}
					}
				}

				// An empty result throws instead of returning an empty collection.
				if (admitCertificates.Count == 0)
				{
					throw new InvalidOperationException("Cannot find sufficient client certificates.");
				}

				return admitCertificates;
			}
		}
	}
}
