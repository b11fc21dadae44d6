/*
 * Reads the timeout from the context on each use. Positive values go to WebRequest.Timeout or into
 * a TimeoutHandler placed before the inner handler, while zero or negative values change nothing.
 */
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Aras.Net.Handlers;

/// <summary>
/// Applies the configured timeout (milliseconds; 0 leaves the default). A message handler gets it
/// through a delegating handler that cancels the request when the time runs out.
/// </summary>
internal class TimeoutRequestProviderDecorator : RequestProviderDecorator
{
    private readonly IRequestProviderContext _context;

    internal TimeoutRequestProviderDecorator(IRequestProvider component, IRequestProviderContext context) : base(component)
    {
        _context = context;
    }

    private int Timeout => _context.TimeoutSettingsProvider.Timeout;

    protected override void Apply(WebRequest request)
    {
        if (Timeout > 0)
        {
            request.Timeout = Timeout;
        }
    }

    protected override HttpMessageHandler Wrap(HttpMessageHandler handler) =>
        Timeout > 0 ? new TimeoutHandler(Timeout) { InnerHandler = handler } : handler;

    private class TimeoutHandler : DelegatingHandler
    {
        private readonly int _timeout;

        internal TimeoutHandler(int timeout)
        {
            _timeout = timeout;
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // Linking keeps the caller's token working: the send stops on whichever fires first,
            // the caller's cancellation or the timer.
            using var cancellation = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
            // A timeout therefore surfaces as a cancellation, not as a separate timeout error. For
            // example, a value of 5000 cancels five seconds after the send starts.
            cancellation.CancelAfter(_timeout);
            // The source is disposed once the inner handler returns, so only that call is limited.
            return await base.SendAsync(request, cancellation.Token).ConfigureAwait(false);
        }
    }
}
