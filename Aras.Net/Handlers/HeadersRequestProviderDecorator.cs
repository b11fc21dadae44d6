/*
 * Adds the configured header pairs to outgoing requests. A WebRequest gets them at once in Apply.
 * For handler pipelines, Wrap puts a delegating handler in front that adds them to each request
 * message as it is sent.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Aras.Net.Handlers;

/// <summary>
/// Adds the configured headers to each request.
/// </summary>
internal class HeadersRequestProviderDecorator : RequestProviderDecorator
{
    private readonly IRequestProviderContext _context;

    internal HeadersRequestProviderDecorator(IRequestProvider component, IRequestProviderContext context) : base(component)
    {
        _context = context;
    }

    private IList<KeyValuePair<string, string>> Headers => _context.HeadersSettingsProvider.Headers;

    protected override void Apply(WebRequest request)
    {
        foreach (var header in Headers)
        {
            // WebHeaderCollection.Add combines values, so a name repeated in the list yields
            // several values rather than an overwrite.
            request.Headers.Add(header.Key, header.Value);
        }
    }

    /// <summary>
    /// With no headers the inner handler is returned unwrapped, adding no extra layer.
    /// </summary>
    protected override HttpMessageHandler Wrap(HttpMessageHandler handler) =>
        Headers.Count > 0 ? new HeadersHandler(Headers) { InnerHandler = handler } : handler;

    private class HeadersHandler : DelegatingHandler
    {
        private readonly IList<KeyValuePair<string, string>> _headers;

        internal HeadersHandler(IList<KeyValuePair<string, string>> headers)
        {
            _headers = headers;
        }

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            foreach (var header in _headers)
            {
                // TryAddWithoutValidation does not check the value format and does not throw. It
                // appends to any value the request already carries for that name.
                request.Headers.TryAddWithoutValidation(header.Key, header.Value);
            }

            return base.SendAsync(request, cancellationToken);
        }
    }
}
