/*
 * Top-level request section listing provider entries alongside one TCP keep-alive section.
 */
namespace Aras.Net.Configuration
{
	using System.Collections.Generic;

	public interface IRequestProviderSection
    {
        IEnumerable<IProvider> Providers { get; }

		ITcpKeepAliveSection TcpKeepAlive { get; }
    }
}
