/*
 * Read/write timeout setting exposed as a single read-only integer value.
 */
namespace Aras.Net.Configuration
{
	public interface IReadWriteTimeoutSection
	{
		int Value { get; }
	}
}
