/*
 * Gathers everything tied to one pattern: authentication and basic-authentication settings for
 * both direct and proxy use, client certificate sources, cookies, both timeouts, TCP keep-alive
 * and headers.
 */
namespace Aras.Net
{
	public interface IRequestProviderContext
	{
		string Pattern { get; }

		IClientCertificateProvider ClientCertificateProvider { get; }

		IBasicAuthenticationSettingsProvider BasicAuthenticationSettingsProvider { get; }

		IProxyBasicAuthenticationSettingsProvider ProxyBasicAuthenticationSettingsProvider { get; }

		IAuthenticationSettingsProvider AuthenticationSettingsProvider { get; }

		IProxyAuthenticationSettingsProvider ProxyAuthenticationSettingsProvider { get; }

		/// <summary>
		/// Cookie source, the same type IRequestProviderFactory receives when creating a request
		/// provider.
		/// </summary>
		ICookieContainerProvider CookieContainerProvider { get; }

		ITimeoutSettingsProvider TimeoutSettingsProvider { get; }

		IReadWriteTimeoutSettingsProvider ReadWriteTimeoutSettingsProvider { get; }

		IClientCertificateSettingsProvider ClientCertificateSettingsProvider { get; }

		ITcpKeepAliveSettingsProvider TcpKeepAliveSettingsProvider { get; }

		IHeadersSettingsProvider HeadersSettingsProvider { get; }
	}
}
