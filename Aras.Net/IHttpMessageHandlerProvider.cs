using System;
using System.Net.Http;

namespace Aras.Net;

/// <summary>
/// Creates message handlers that apply the configured settings per request URI.
/// </summary>
public interface IHttpMessageHandlerProvider
{
    HttpMessageHandler GetHttpMessageHandler();

    /// <summary>
    /// The factory creates the inner handler that the settings are applied to.
    /// </summary>
    HttpMessageHandler GetHttpMessageHandler(Func<HttpMessageHandler> factory);
}
