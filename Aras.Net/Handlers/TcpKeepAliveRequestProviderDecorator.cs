/*
 * When keep-alive is enabled, installs a ConnectCallback on a SocketsHttpHandler that opens each
 * TCP connection itself. Keep-alive socket options are set before connecting. The callback
 * captures the settings provider object and reads the time and interval again at every connection.
 */
using System.Net.Http;
using System.Net.Sockets;

namespace Aras.Net.Handlers;

/// <summary>
/// Turns on TCP keep-alive (times in seconds) for the connections of a <see cref="SocketsHttpHandler"/>.
/// Web requests get it from <see cref="System.Net.ServicePointManager"/>, set by <see cref="ApplicationRequestProvider"/>.
/// </summary>
internal class TcpKeepAliveRequestProviderDecorator : RequestProviderDecorator
{
    private readonly IRequestProviderContext _context;

    internal TcpKeepAliveRequestProviderDecorator(IRequestProvider component, IRequestProviderContext context) : base(component)
    {
        _context = context;
    }

    protected override void Apply(SocketsHttpHandler handler)
    {
        var settings = _context.TcpKeepAliveSettingsProvider;
        if (!settings.KeepAlive)
        {
            return;
        }

        // Setting ConnectCallback replaces any callback already on the handler.
        handler.ConnectCallback = async (context, cancellationToken) =>
        {
            var socket = new Socket(SocketType.Stream, ProtocolType.Tcp) { NoDelay = true };
            try
            {
                socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, true);
                // The time and interval options are set only for positive values; otherwise the
                // system defaults apply.
                if (settings.TcpKeepAliveTime > 0)
                    socket.SetSocketOption(SocketOptionLevel.Tcp, SocketOptionName.TcpKeepAliveTime, settings.TcpKeepAliveTime);
                if (settings.TcpKeepAliveInterval > 0)
                    socket.SetSocketOption(SocketOptionLevel.Tcp, SocketOptionName.TcpKeepAliveInterval, settings.TcpKeepAliveInterval);
                await socket.ConnectAsync(context.DnsEndPoint, cancellationToken).ConfigureAwait(false);
                // ownsSocket hands the socket to the stream, so disposing the connection stream
                // also closes the socket.
                return new NetworkStream(socket, ownsSocket: true);
            }
            catch
            {
                // On any failure, including cancellation during ConnectAsync, the socket is
                // disposed before the exception is rethrown.
                socket.Dispose();
                throw;
            }
        };
    }
}
