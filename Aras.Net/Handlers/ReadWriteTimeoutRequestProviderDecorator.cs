/*
 * Copies the read/write timeout from the context onto HttpWebRequest; only the WebRequest overload
 * is overridden here.
 */
using System.Net;

namespace Aras.Net.Handlers;

/// <summary>
/// Applies the configured read/write timeout (milliseconds; 0 leaves the default) to a request.
/// </summary>
internal class ReadWriteTimeoutRequestProviderDecorator : RequestProviderDecorator
{
    private readonly IRequestProviderContext _context;

    internal ReadWriteTimeoutRequestProviderDecorator(IRequestProvider component, IRequestProviderContext context) : base(component)
    {
        _context = context;
    }

    protected override void Apply(WebRequest request)
    {
        var readWriteTimeout = _context.ReadWriteTimeoutSettingsProvider.ReadWriteTimeout;
        // Zero or negative values leave the request default in place; other WebRequest kinds have
        // no ReadWriteTimeout and are skipped.
        if (readWriteTimeout > 0 && request is HttpWebRequest httpWebRequest)
        {
            httpWebRequest.ReadWriteTimeout = readWriteTimeout;
        }
    }
}
