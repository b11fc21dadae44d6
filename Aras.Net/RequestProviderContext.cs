/*
 * Bundles the address pattern and every settings provider for one provider entry into a single
 * object with get-only properties. The request-provider decorators read their settings from it.
 */
namespace Aras.Net;

/// <summary>
/// Groups every settings provider that applies to one address pattern.
/// </summary>
internal class RequestProviderContext : IRequestProviderContext
{
    /// <summary>
    /// Every argument is stored as passed, with no null checks; a null here shows up later in the
    /// decorator that reads it.
    /// </summary>
    internal RequestProviderContext(
        string pattern,
        IClientCertificateProvider clientCertificateProvider,
        IBasicAuthenticationSettingsProvider basicAuthenticationSettings,
        IProxyBasicAuthenticationSettingsProvider basicProxyAuthenticationSettings,
        IAuthenticationSettingsProvider authenticationSettings,
        IProxyAuthenticationSettingsProvider proxyAuthenticationSettings,
        ICookieContainerProvider cookieContainerProvider,
        ITimeoutSettingsProvider timeoutSettings,
        IReadWriteTimeoutSettingsProvider readWriteTimeoutSettings,
        IClientCertificateSettingsProvider clientCertificateSettings,
        ITcpKeepAliveSettingsProvider tcpKeepAliveSettings,
        IHeadersSettingsProvider headersSettings)
    {
        Pattern = pattern;
        ClientCertificateProvider = clientCertificateProvider;
        BasicAuthenticationSettingsProvider = basicAuthenticationSettings;
        ProxyBasicAuthenticationSettingsProvider = basicProxyAuthenticationSettings;
        AuthenticationSettingsProvider = authenticationSettings;
        ProxyAuthenticationSettingsProvider = proxyAuthenticationSettings;
        CookieContainerProvider = cookieContainerProvider;
        TimeoutSettingsProvider = timeoutSettings;
        ReadWriteTimeoutSettingsProvider = readWriteTimeoutSettings;
        ClientCertificateSettingsProvider = clientCertificateSettings;
        TcpKeepAliveSettingsProvider = tcpKeepAliveSettings;
        HeadersSettingsProvider = headersSettings;
    }

    /// <summary>
    /// The pattern is passed, together with the certificate settings, to the client certificate
    /// provider to pick the certificate.
    /// </summary>
    public string Pattern { get; }

    public IClientCertificateProvider ClientCertificateProvider { get; }

    /// <summary>
    /// The decorators read this provider and the proxy basic provider below through
    /// null-conditional access, so either may be null. The name and password then arrive as null.
    /// </summary>
    public IBasicAuthenticationSettingsProvider BasicAuthenticationSettingsProvider { get; }

    public IProxyBasicAuthenticationSettingsProvider ProxyBasicAuthenticationSettingsProvider { get; }

    /// <summary>
    /// The authentication and proxy authentication providers are dereferenced directly by their
    /// decorators and must be set when those decorators run.
    /// </summary>
    public IAuthenticationSettingsProvider AuthenticationSettingsProvider { get; }

    public IProxyAuthenticationSettingsProvider ProxyAuthenticationSettingsProvider { get; }

    public ICookieContainerProvider CookieContainerProvider { get; }

    public ITimeoutSettingsProvider TimeoutSettingsProvider { get; }

    public IReadWriteTimeoutSettingsProvider ReadWriteTimeoutSettingsProvider { get; }

    public IClientCertificateSettingsProvider ClientCertificateSettingsProvider { get; }

    /// <summary>
    /// Read by the TCP keep-alive decorator when it configures a SocketsHttpHandler; the same
    /// object is captured by the connect callback.
    /// </summary>
    public ITcpKeepAliveSettingsProvider TcpKeepAliveSettingsProvider { get; }

    public IHeadersSettingsProvider HeadersSettingsProvider { get; }
}
