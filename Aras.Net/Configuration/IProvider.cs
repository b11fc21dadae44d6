/*
 * Groups one provider's settings: pattern, provider type and certificate, authentication, proxy,
 * timeout, read/write timeout and header sections, the last three get-only.
 */
namespace Aras.Net.Configuration
{
	public interface IProvider
    {
		string Pattern { get; set; }

		string TypeProvider { get; set; }

		IClientCertificateSection ClientCertificate { get; set; }

		IAuthenticationSection Authentication { get; set; }

		IProxySection Proxy { get; set; }

		ITimeoutSection Timeout { get; }

		IReadWriteTimeoutSection ReadWriteTimeout { get; }

		IHeadersSection HeadersSection { get; }
	}
}
