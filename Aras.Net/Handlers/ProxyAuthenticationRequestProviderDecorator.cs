/*
 * Routes web requests and both handler kinds through a proxy built from the context's proxy
 * settings. Its credentials are chosen by the proxy authentication mode, using the proxy basic
 * user name and password.
 */
using System.Net;
using System.Net.Http;

namespace Aras.Net.Handlers;

/// <summary>
/// Sends requests through the configured proxy, with the credentials of its mode.
/// </summary>
internal class ProxyAuthenticationRequestProviderDecorator : RequestProviderDecorator
{
    private readonly IRequestProviderContext _context;

    internal ProxyAuthenticationRequestProviderDecorator(IRequestProvider component, IRequestProviderContext context) : base(component)
    {
        _context = context;
    }

    private IWebProxy Proxy
    {
        get
        {
            var settings = _context.ProxyAuthenticationSettingsProvider;
            // A null or empty address means no proxy is configured, and the null result keeps the
            // target's existing proxy.
            if (string.IsNullOrEmpty(settings.Uri))
            {
                return null;
            }

            // A new WebProxy is built on each read, and WebProxy(string) throws UriFormatException
            // if the address cannot be parsed. Missing proxy basic settings pass a null name and
            // password.
            return new WebProxy(settings.Uri)
            {
                Credentials = GetCredentials(settings.AuthenticationType,
                    _context.ProxyBasicAuthenticationSettingsProvider?.UserName,
                    _context.ProxyBasicAuthenticationSettingsProvider?.UserPassword)
            };
        }
    }

    protected override void Apply(WebRequest request)
    {
        request.Proxy = Proxy ?? request.Proxy;
    }

    protected override void Apply(HttpClientHandler handler)
    {
        handler.Proxy = Proxy ?? handler.Proxy;
    }

    protected override void Apply(SocketsHttpHandler handler)
    {
        handler.Proxy = Proxy ?? handler.Proxy;
    }
}
