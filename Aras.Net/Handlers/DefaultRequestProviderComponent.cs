using System;
using System.Net;
using System.Net.Http;

namespace Aras.Net.Handlers;

/// <summary>
/// The innermost provider: plain requests and handlers with no settings applied.
/// </summary>
internal class DefaultRequestProviderComponent : IRequestProvider
{
    public WebRequest GetWebRequest(Uri requestUri) => WebRequest.Create(requestUri);

    public WebRequest GetWebRequest(WebRequest origin) => origin;

    public HttpClientHandler GetWebRequestHandler(Uri requestUri) => new HttpClientHandler();

    public HttpMessageHandler GetHttpMessageHandler(HttpMessageHandler handler) => handler;
}
