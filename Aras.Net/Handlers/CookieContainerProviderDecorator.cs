/*
 * Puts the cookie container given at construction on HttpWebRequest instances and on both handler
 * kinds, so everything prepared with it shares one cookie store. A null container changes nothing.
 */
using System.Net;
using System.Net.Http;

namespace Aras.Net.Handlers;

/// <summary>
/// Keeps cookies in the given container.
/// </summary>
internal class CookieContainerProviderDecorator : RequestProviderDecorator
{
    private readonly CookieContainer _cookieContainer;

    internal CookieContainerProviderDecorator(IRequestProvider component, CookieContainer cookieContainer) : base(component)
    {
        _cookieContainer = cookieContainer;
    }

    protected override void Apply(WebRequest request)
    {
        // Other WebRequest kinds have no CookieContainer property and are skipped.
        if (_cookieContainer != null && request is HttpWebRequest httpWebRequest)
        {
            httpWebRequest.CookieContainer = _cookieContainer;
        }
    }

    protected override void Apply(HttpClientHandler handler)
    {
        if (_cookieContainer != null)
        {
            handler.CookieContainer = _cookieContainer;
            // UseCookies is switched on as well, so the handler really sends and stores cookies
            // through the container.
            handler.UseCookies = true;
        }
    }

    protected override void Apply(SocketsHttpHandler handler)
    {
        if (_cookieContainer != null)
        {
            handler.CookieContainer = _cookieContainer;
            handler.UseCookies = true;
        }
    }
}
