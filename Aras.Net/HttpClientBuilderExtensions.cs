using System;
using System.Net.Http;
using System.Threading;
using Microsoft.Extensions.DependencyInjection;

namespace Aras.Net;

/// <summary>
/// Extension methods for registering <see cref="HttpClient"/> details using http client builder.
/// </summary>
public static class HttpClientBuilderExtensions
{
    /// <summary>
    /// Configures a component with Aras.Net.
    /// </summary>
    /// <param name="builder">Http client builder.</param>
    /// <param name="httpMessageHandlerProvider">Aras implementation of MessageHandlerProvider.</param>
    /// <param name="factory">SocketsHttpHandlerFactory.</param>
    /// <returns>A shared <see cref="IHttpClientBuilder"/> instance.</returns>
#pragma warning disable CA1062
    public static IHttpClientBuilder ConfigureUsingArasNet(this IHttpClientBuilder builder, IHttpMessageHandlerProvider httpMessageHandlerProvider, Func<SocketsHttpHandler> factory)
    {
        // The client timeout is set to infinite, so the primary handler built from the provider's
        // settings alone decides how long a request may take.
        return builder.ConfigurePrimaryHttpMessageHandler(() => httpMessageHandlerProvider.GetHttpMessageHandler(factory))
            .ConfigureHttpClient(client => client.Timeout = Timeout.InfiniteTimeSpan);
    }
#pragma warning restore CA1062
}
