/*
 * TCP keep-alive settings: an on/off flag, a start time and a packet interval.
 */
namespace Aras.Net.Configuration
{
	public interface ITcpKeepAliveSection
	{
		bool Enabled { get; }
		int StartTime { get; }
		int PacketsInterval { get; }
	}
}
