using System;
using System.Net;
using System.Net.Http;

namespace Aras.Net.Handlers;

/// <summary>
/// Base of the decorators: takes what the inner provider built and applies one setting to it.
/// Settings for a message handler go to its innermost (primary) handler; <see cref="Wrap"/> may
/// put a delegating handler around the result.
/// </summary>
internal abstract class RequestProviderDecorator : IRequestProvider
{
    private readonly IRequestProvider _component;

    protected RequestProviderDecorator(IRequestProvider component)
    {
        _component = component;
    }

    public WebRequest GetWebRequest(Uri requestUri)
    {
        var request = _component.GetWebRequest(requestUri);
        Apply(request);
        return request;
    }

    public WebRequest GetWebRequest(WebRequest origin)
    {
        var request = _component.GetWebRequest(origin);
        Apply(request);
        return request;
    }

    public HttpClientHandler GetWebRequestHandler(Uri requestUri)
    {
        var handler = _component.GetWebRequestHandler(requestUri);
        Apply(handler);
        return handler;
    }

    public HttpMessageHandler GetHttpMessageHandler(HttpMessageHandler handler)
    {
        var result = _component.GetHttpMessageHandler(handler);
        var primary = result;
        while (primary is DelegatingHandler delegating)
        {
            primary = delegating.InnerHandler;
        }

        if (primary is HttpClientHandler httpClientHandler)
        {
            Apply(httpClientHandler);
        }
        else if (primary is SocketsHttpHandler socketsHttpHandler)
        {
            Apply(socketsHttpHandler);
        }

        return Wrap(result);
    }

    protected virtual void Apply(WebRequest request)
    {
    }

    protected virtual void Apply(HttpClientHandler handler)
    {
    }

    protected virtual void Apply(SocketsHttpHandler handler)
    {
    }

    protected virtual HttpMessageHandler Wrap(HttpMessageHandler handler) => handler;

    /// <summary>
    /// Basic gives the configured user; Windows gives the default credentials; any other mode none.
    /// </summary>
    protected static ICredentials GetCredentials(string mode, string userName, string password)
    {
        if (string.Equals(mode, "Basic", StringComparison.OrdinalIgnoreCase))
        {
            return new NetworkCredential(userName, password);
        }

        return string.Equals(mode, "Windows", StringComparison.OrdinalIgnoreCase) ? CredentialCache.DefaultCredentials : null;
    }
}
