/*
 * Supplies keep-alive on or off plus keep-alive time and interval integers.
 */
namespace Aras.Net
{
	public interface ITcpKeepAliveSettingsProvider
	{
		bool KeepAlive { get; }

		int TcpKeepAliveTime { get; }

		int TcpKeepAliveInterval { get; }
	}
}
